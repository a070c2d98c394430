using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Runtime.CompilerServices;

namespace ZenleVio.CAD
{
    public static class ArcTools
    {
        #region 公共方法
        /// <summary>
        /// 以起止点创建弧（顺时针）
        /// </summary>
        /// <param name="arc">要创建的弧（顺时针）</param>
        /// <param name="startPoint">起点</param>
        /// <param name="centerPoint">中心点</param>
        /// <param name="endPoint">终点</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateArcSCE(this Arc arc, Point3d startPoint, Point3d centerPoint, Point3d endPoint)
        {
            arc.Center = centerPoint;
            arc.Radius = centerPoint.DistanceTo(startPoint);
            // Angles are taken from the XY components only, so Z offsets of the points are
            // ignored; the radius still uses the full 3D distance to the start point.
            arc.StartAngle = new Vector2d(startPoint.X - centerPoint.X, startPoint.Y - centerPoint.Y).Angle;
            // The end point only sets the end angle; it need not lie at the same radius as the
            // start point.
            arc.EndAngle = new Vector2d(endPoint.X - centerPoint.X, endPoint.Y - centerPoint.Y).Angle;
        }

        /// <summary>
        /// 以起始角度创建弧（顺时针）
        /// </summary>
        /// <param name="arc">要创建的弧（顺时针）</param>
        /// <param name="startPoint">起点</param>
        /// <param name="centerPoint">中心点</param>
        /// <param name="angle">偏移角度</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateArc(this Arc arc, Point3d startPoint, Point3d centerPoint, double angle)
        {
            arc.Center = centerPoint;
            arc.Radius = centerPoint.DistanceTo(startPoint);
            Vector2d startVector = new Vector2d(startPoint.X - centerPoint.X, startPoint.Y - centerPoint.Y);
            arc.StartAngle = startVector.Angle;
            // The sweep is added without normalising, so the end angle can fall outside 0 to 2π.
            arc.EndAngle = startVector.Angle + angle;
        }
        /// <summary>
        /// 以起终点和经过点创建弧
        /// </summary>
        /// <param name="arc">要创建的弧（顺时针）</param>
        /// <param name="startPoint">起点</param>
        /// <param name="pointOnArc">经过点</param>
        /// <param name="endPoint">终点</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateArc(this Arc arc, Point3d startPoint, Point3d pointOnArc, Point3d endPoint)
        {
            // The three points must not be collinear or coincident for a circle to be fitted
            // through them.
            CircularArc3d circularArc3d = new CircularArc3d(startPoint, pointOnArc, endPoint);
            Point3d center = circularArc3d.Center;
            arc.Center = center;
            arc.Radius = circularArc3d.Radius;
            // The arc runs counter-clockwise from its start angle to its end angle, so when the
            // point on the arc lies on the clockwise side the start and end points change places.
            bool clockwise = startPoint.GetVectorTo(pointOnArc).CrossProduct(startPoint.GetVectorTo(endPoint)).Z < 0;
            arc.StartAngle = GeTools.AngleFromXAxis(clockwise ? endPoint : startPoint, center);
            arc.EndAngle = GeTools.AngleFromXAxis(clockwise ? startPoint : endPoint, center);
        }
        #endregion
    }
}
