using Autodesk.AutoCAD.Geometry;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 几何计算工具
    /// </summary>
    public static class GeTools
    {
        /// <summary>
        /// 从center指向pt的方向与X轴的夹角（逆时针，0到2π）
        /// </summary>
        public static double AngleFromXAxis(Point3d pt, Point3d center)
        {
            // Z is ignored; a point straight below center gives 3π/2.
            return new Vector2d(pt.X - center.X, pt.Y - center.Y).Angle;
        }
    }
}
