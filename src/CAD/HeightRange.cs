using System.Collections.Generic;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 楼层标高的范围：图中楼层标高标记所占的区域，及区域内定义的楼层号
    /// </summary>
    public class HeightRange
    {
        /// <summary>
        /// Min and Max are opposite corners; nothing here keeps Min at or below Max.
        /// </summary>
        public double MinX { get; set; }

        public double MinY { get; set; }

        public double MaxX { get; set; }

        public double MaxY { get; set; }

        /// <summary>
        /// 区域内楼层标高标记的楼层号
        /// </summary>
        public List<int> FloorNo { get; } = new List<int>();
    }
}
