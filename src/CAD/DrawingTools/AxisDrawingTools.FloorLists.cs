using System.Collections.Generic;

namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 图纸轴网的建立、更新
    /// </summary>
    public partial class AxisDrawingTools : MakeDrawingBase
    {
        /// <summary>
        /// 旧塔楼的楼层数据
        /// </summary>
        public static List<double> OldFloor = null;
        /// <summary>
        /// 新塔楼的楼层数据
        /// </summary>
        public static List<double> NewFloor = null;

        /// <summary>
        /// Constructing an instance leaves the static OldFloor and NewFloor lists untouched; they
        /// stay null until assigned and are shared by all instances.
        /// </summary>
        public AxisDrawingTools()
        {
        }
    }
}
