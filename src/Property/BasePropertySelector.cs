using System.Drawing.Design;

namespace ZenleVio.Property
{
    public partial class BasePropertySelector : UITypeEditor
    {
        /// <summary>
        /// Every selector, derived ones included, passes itself to Initialize when constructed.
        /// </summary>
        public BasePropertySelector ( ) => Initialize(this);
        #region 执行方法[Protected]、[Unsafe]、[Internal]--Start
        /// <summary>
        /// These return constant results and read no state.
        /// </summary>
        internal static bool AlwaysTrue() => true;
        internal static bool AlwaysFalse() => false;
#endregion
    }
}
