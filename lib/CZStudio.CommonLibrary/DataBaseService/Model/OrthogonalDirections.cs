namespace CZStudio.CommonLibrary.DataBaseService.Model
{
    /// <summary>
    /// 正交方向（轴网标注所在的一侧）
    /// </summary>
    public enum OrthogonalDirections
    {
        /// <summary>上</summary>
        Top,
        /// <summary>下</summary>
        Bottom,
        /// <summary>左</summary>
        Left,
        /// <summary>右</summary>
        Right
    }
}
