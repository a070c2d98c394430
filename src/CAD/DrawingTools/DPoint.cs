namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 可序列化的三维点（动态块Origin参数值保存为JSON时使用）
    /// </summary>
    public class DPoint
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }
}
