namespace ZenleVio.CAD.Export.Common
{
    /// <summary>
    /// 楼层轴线的类型
    /// </summary>
    public enum AxisType
    {
        /// <summary>
        /// 当前楼层（一层）的楼层轴线
        /// </summary>
        CURRENTFLOOR_FLOORLINE = 1
    }
}
