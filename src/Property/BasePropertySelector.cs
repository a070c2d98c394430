/*
 * A property-grid type editor whose constructor calls an optional partial initialization hook; two
 * internal helpers return the constants true and false.
 */
using System.Drawing.Design;

namespace ZenleVio.Property
{
    public partial class BasePropertySelector : UITypeEditor
    {
        /// <summary>
        /// Passes the instance under construction, so the hook sees it before any derived class
        /// constructor body runs.
        /// </summary>
        public BasePropertySelector ( ) => Initialize(this);

        /// <summary>
        /// 选择器构造时的初始化，由本类的其它部分实现；没有实现时调用被省略
        /// </summary>
        static partial void Initialize(BasePropertySelector selector);
        #region 执行方法[Protected]、[Unsafe]、[Internal]--Start
        internal static bool AlwaysTrue() => true;
        internal static bool AlwaysFalse() => false;
#endregion
    }
}
