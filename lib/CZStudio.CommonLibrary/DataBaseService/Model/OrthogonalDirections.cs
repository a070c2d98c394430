namespace CZStudio.CommonLibrary.DataBaseService.Model
{
    /// <summary>
    /// 正交方向：the four sides of a drawing element (where an axis grid puts its tags).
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
