/*
 * Builds AutoCAD lightweight polylines. DrawRectangle asks the user for a first point. It hands a
 * four-vertex dashed template to the RecJig drag, appends the dragged result to model space
 * through CreateEntity inside one transaction, and restores ANGBASE afterwards. The CreatePolyline
 * overloads only insert vertices into a polyline the caller already holds. CreateRectangle,
 * CreatePolygon, CreatePolyCircle and CreatePolyArc work out vertex positions and bulges and then
 * feed them in. Apart from DrawRectangle, none of these methods add the polyline to a database.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using FSCommon;
using System;
using System.Linq;

namespace ZenleVio.CAD 
{
    /// <summary>
    /// 多段线工具
    /// </summary>
    public static class PolylineTools
    {
        #region 绘图
        /// <summary>
        /// 绘制矩形
        /// </summary>
        /// <param name="style">CAD所见即所得的打印样式</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Polyline DrawRectangle(emEntityStyle style = emEntityStyle.LeftFloatWindow)
        {
            var db = BaseTools.CADDB;
            var ed = BaseTools.ActiveEditor;
            // ANGBASE is read before any prompt so the finally block can put it back on every exit
            // from the transaction.
            var acAngBaseVar = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ANGBASE");
            PromptPointOptions ptOpts = new PromptPointOptions("\n请指定第一点或放弃:");
            PromptPointResult ptRes = ed.GetPoint(ptOpts);
            // Any status other than OK ends the method before a transaction is opened, and null is
            // returned.
            bool isCancel = ptRes.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK;
            if (isCancel)
                return null;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    Point3d point1 = ptRes.Value;
                    // 几何图形状态
                    var shapeState = new Polyline();
                    // 默认线型"ByLayer",如需其他线型,请预先加载到图形中
                    try 
                    {
                        // Any exception from loading is swallowed so drawing goes on. The Linetype
                        // set below then relies on DASHED already being present in the drawing.
                        db.LoadLineTypeFile("DASHED", "acadiso.lin");
                    }
                    catch { }

                    // Four placeholder vertices at the origin give the jig a fixed vertex count to
                    // reposition while the user drags.
                    for (int i = 0; i < 4; i++)
                        shapeState.AddVertexAt(i, new Point2d(0, 0), 0, 0, 0);
                    shapeState.Closed = true;
                    shapeState.Linetype = "DASHED";

                    // The jig gets the picked corner and the template. The finished entity is read
                    // back from its m_PolyLine rather than from shapeState.
                    var jigger = new RecJig(point1, shapeState);
                    PromptResult pr = ed.Drag(jigger);

                    if (pr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    {
                        var id = trans.CreateEntity(jigger.m_PolyLine);
                        // The new entity is reopened by its id through the same transaction and
                        // handed back as the result.
                        Polyline pline = (Polyline)trans.GetObject(id, OpenMode.ForRead);

                        return pline;
                    }
                    else 
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    // A caught exception is only written to the console, so the caller gets null
                    // exactly as on a cancelled drag.
                    System.Console.WriteLine(ex.Message);
                    return null;
                }
                finally
                {
                    // Commit sits in finally, so it runs after a successful drag, a cancelled drag
                    // and a caught exception alike.
                    trans.Commit();
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("ANGBASE", acAngBaseVar);
                }
            }
        }

        /// <summary>
        /// 事务中创建实体
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ObjectId CreateEntity(this Transaction trans, Entity entity)
        {
            var objId = new ObjectId();

            var db = HostApplicationServices.WorkingDatabase;
            var blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
            // Model space must be opened ForWrite or AppendEntity cannot add the entity.
            var modelSpace = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            
            objId = modelSpace.AppendEntity(entity);
            // Registering the entity with the transaction after appending ties it to that
            // transaction's commit or abort.
            trans.AddNewlyCreatedDBObject(entity, true);
            
            return objId;
        }

        /// <summary>
        /// 以点集的方式创建多段线(2d)
        /// </summary>
        /// <param name="pts"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CreatePolyline(this Polyline pline, Point3dCollection pts)
        {
            // Z is dropped and every segment is straight with zero width. Points are inserted at
            // indices 0 to Count-1, so on a polyline that already has vertices they land ahead of
            // the existing ones.
            for (int i = 0; i < pts.Count; i++)
            {
                pline.AddVertexAt(i, new Point2d(pts[i].X, pts[i].Y), 0, 0, 0);
            }
        }

        /// <summary>
        /// 以点集的方式创建多段线
        /// </summary>
        /// <param name="pts"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CreatePolyline(this Polyline pline, Point2dCollection pts)
        {
            for (int i = 0; i < pts.Count; i++)
                pline.AddVertexAt(i, pts[i], 0, 0, 0);
        }
        
        /// <summary>
        /// 以点集的方式创建多段线
        /// </summary>
        /// <param name="pts"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CreatePolyline(this Polyline pline, params Point2d[] pts) 
        {
            // The params array is wrapped into a collection. Calling with no points adds nothing.
            pline.CreatePolyline(new Point2dCollection(pts));
        }

        /// <summary>
        /// 使用两点绘制矩形
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CreateRectangle(this Polyline pline, Point3d pt1, Point3d pt2)
        {
            double x1, x2, x3, x4;
            double y1, y2, y3, y4;
            // The two points may be any opposite corners. For (5,1) and (2,4), x runs 2 to 5 and y
            // runs 1 to 4, giving (2,1), (2,4), (5,4), (5,1): lower-left, upper-left, upper-right,
            // lower-right.
            y1 = y4 = Math.Min(pt1.Y, pt2.Y);
            y2 = y3 = Math.Max(pt1.Y, pt2.Y);

            x1 = x2 = Math.Min(pt1.X, pt2.X);
            x3 = x4 = Math.Max(pt1.X, pt2.X);

            Point2dCollection pts = new Point2dCollection();
            pts.Add(new Point2d(x1, y1));
            pts.Add(new Point2d(x2, y2));
            pts.Add(new Point2d(x3, y3));
            pts.Add(new Point2d(x4, y4));
            pline.CreatePolyline(pts); 
            // Closing supplies the fourth edge from the last vertex back to the first.
            pline.Closed = true;
        }

        /// <summary>
        /// 圆内接正多边形
        /// </summary>
        /// <param name="centerPoint">圆心坐标</param>
        /// <param name="number">正多边形的边数</param>
        /// <param name="radius">圆的半径</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CreatePolygon(this Polyline pline, Point2d centerPoint, int number, double radius)
        {
            Point2dCollection pts = new Point2dCollection(number);//容器
            // For number 4, radius 1 and centre (0,0), the step is π/2, giving about (1,0), (0,1),
            // (-1,0), (0,-1). The first vertex always lies on the centre's +X side. With number 0
            // the step is infinite and the loop adds nothing.
            double angle = 2 * Math.PI / number;
            //圆内接正多边形
            for (int i = 0; i < number; i++)
            {
                Point2d pt = new Point2d(centerPoint.X + (radius * Math.Cos(i * angle)), centerPoint.Y + (radius * Math.Sin(i * angle)));
                pts.Add(pt);
            }
            pline.CreatePolyline(pts);
            pline.Closed = true;
        }

        /// <summary>
        /// 绘制多义圆
        /// </summary>
        /// <param name="centerPoint">圆心坐标</param>
        /// <param name="radius">圆的半径</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CreatePolyCircle(this Polyline pline, Point2d centerPoint, double radius)
        {
            // Bulge 1 is tan(π/4), which makes each segment a semicircle. The first arc runs from
            // the right point to the left one and the second returns; p3 repeats p1.
            Point2d p1 = new Point2d(centerPoint.X + radius, centerPoint.Y);
            Point2d p2 = new Point2d(centerPoint.X - radius, centerPoint.Y);
            Point2d p3 = new Point2d(centerPoint.X + radius, centerPoint.Y);
            pline.AddVertexAt(0, p1, 1, 0, 0);
            pline.AddVertexAt(1, p2, 1, 0, 0);
            pline.AddVertexAt(2, p3, 1, 0, 0);
            pline.Closed = true;
        }

        /// <summary>
        /// 绘制多段弧
        /// </summary>
        /// <param name="centerPoint">圆心点</param>
        /// <param name="radius">弧半径</param>
        /// <param name="startAngle">弧开始角度</param>
        /// <param name="endAngle">弧结束角度</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CreatePolyArc(this Polyline pline, Point2d centerPoint, double radius, double startAngle, double endAngle)
        {
            // Angles are in radians. The bulge tan(Δ/4) sets the arc's sweep: start 0 and end π/2
            // give tan(π/8) ≈ 0.414, a counterclockwise quarter arc from (cx+r, cy) to (cx, cy+r).
            // An end angle below the start angle gives a negative bulge, so the arc runs
            // clockwise.
            Point2d p1 = new Point2d(centerPoint.X + (radius * Math.Cos(startAngle)), centerPoint.Y + (radius * Math.Sin(startAngle)));
            Point2d p2 = new Point2d(centerPoint.X + (radius * Math.Cos(endAngle)), centerPoint.Y + (radius * Math.Sin(endAngle)));
            pline.AddVertexAt(0, p1, Math.Tan((endAngle - startAngle) / 4), 0, 0);
            // The end vertex has bulge 0 and the polyline is left open, so only the single arc is
            // drawn.
            pline.AddVertexAt(1, p2, 0, 0, 0);

        }
        #endregion
    }
}
