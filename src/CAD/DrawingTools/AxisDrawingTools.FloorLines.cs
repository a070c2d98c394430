/*
 * Draws a floor elevation into a block table record inside the caller's transaction: axis stubs,
 * one horizontal line per floor level, and a member outline at every grid offset on each floor.
 * Running totals of the width or depth lists give the grid offsets. A rectangular outline and a
 * flanged outline are held as step vectors and traced from a start point into closed polylines.
 * The style picks a column layout, which runs leftward from the base point along the depths, or a
 * wall cage layout, which runs rightward along the widths; any other style draws nothing. Entities
 * are only appended and registered here, so commit or abort is left to the caller.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using FSCommon;

namespace ZenleVio.CAD.DrawingTools
{
    public partial class AxisDrawingTools:MakeDrawingBase
    {

        /// <summary>
        /// NoInlining stops the JIT from inlining this method. Floors are Y offsets from BasePoint.
        /// Each floor gets rectangles when its level is zero or below. Above zero it gets flanged
        /// outlines when isSteel is set, and rectangles otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MakeFloorLines(Transaction trans, BlockTableRecord btr, emEntityStyle style
            , bool isSteel, List<double> Widths, List<double> Depths, List<double> Floors, Point3d BasePoint)
        {
            #region 参数声明
            //-a为钢筋原点到柱钢筋塞偏置距离
            double a = 0;
            //b为柱宽
            double b = 250;
            //c为柱长
            double c = 700;
            //e为剪力墙宽
            double e = 250;
            //f为剪力墙长
            double f = 650;
            //h为剪力钢筋轮廓宽偏置距离
            double h = 30;
            //n为轴线长度
            double n = 3000;
            //根据角度求得的钢筋绘制用的bulge
            double bulge = Math.Tan(22.5 * Math.PI / 180);
            //钢筋偏置距离
            double offsetAmount = 30;
            //轮廓点坐标向量数组
            List<double> xStarts;
            List<double> yStarts;
            // Starts at 0 and adds one running total per width, so it holds Widths.Count + 1
            // entries, one per grid line. For example, widths 6000 and 4500 give 0, 6000 and
            // 10500. An empty Widths list leaves the single entry 0.
            xStarts = new List<double>();
            xStarts.Add(0);
            yStarts = new List<double>();
            yStarts.Add(0);

            foreach (double width in Widths)
            {
                xStarts.Add(xStarts.Last() + width);
            }
            // Same running totals for Depths; only the column branch reads yStarts.
            foreach (double depth in Depths)
            {
                yStarts.Add(yStarts.Last() + depth);
            }
            #endregion
            #region 柱子轮廓绘制向量
            // Traces a b by c rectangle clockwise from its top-left corner: right 250, down 700,
            // left 250, up 700. The last step lands back on the start, so the polyline gets five
            // vertices, and Closed adds a zero-length closing segment.
            List<Vector2d> vs = new List<Vector2d>();
            vs.Add(new Vector2d(b, 0));
            vs.Add(new Vector2d(0, -c));
            vs.Add(new Vector2d(-b, 0));
            vs.Add(new Vector2d(0, c));
            #endregion
            #region 剪力墙轮廓绘制向量
            List<Vector2d> ss = new List<Vector2d>();
            // With the values above, cageLegX = (250 - 30) / 2 - 60 = 50 and cageLegY = (650 - 60)
            // - 60 = 530. The vertical steps then total 30 + 30 + 530 + 30 + 30 = 650, which
            // equals f.
            double cageLegX = (e - h) / 2 - offsetAmount * 2;
            double cageLegY = (f - h * 2) - offsetAmount * 2;
            // Traces a flanged outline from its top-left corner. The top edge is b wide. The
            // outline steps in by 30 to a 530-long inner side at x 140, runs down to the mirrored
            // bottom flange, and comes back up the inner side at x 110. That leaves a web 30 wide,
            // equal to h. The 15 vectors give 16 vertices and sum to (30, -30), so the closing
            // segment back to the start is also a 45-degree step.
            ss.Add(new Vector2d(b, 0));
            ss.Add(new Vector2d(-offsetAmount, -h));
            ss.Add(new Vector2d(-cageLegX, 0));
            ss.Add(new Vector2d(-offsetAmount, -offsetAmount));
            ss.Add(new Vector2d(0, -cageLegY));
            ss.Add(new Vector2d(offsetAmount, -offsetAmount));
            ss.Add(new Vector2d(cageLegX, 0));
            ss.Add(new Vector2d(offsetAmount, -h));
            ss.Add(new Vector2d(-b, 0));
            ss.Add(new Vector2d(offsetAmount, h));
            ss.Add(new Vector2d(cageLegX, 0));
            ss.Add(new Vector2d(offsetAmount, offsetAmount));
            ss.Add(new Vector2d(0, cageLegY));
            ss.Add(new Vector2d(-offsetAmount, offsetAmount));
            ss.Add(new Vector2d(-cageLegX, 0));
            #endregion

            #region KZ轴线及width情况绘制
            // Column layout: grid offsets come from Depths and are placed at decreasing X from the
            // base point.
            if (style == emEntityStyle.Column)
            {
                double len = Depths.Sum();
                Line line1 = new Line();
                // One stub runs n to the right of the base point and the other runs n beyond the
                // far end at X - len. The span between them gets no axis line.
                line1.StartPoint = new Point3d(BasePoint.X + n, BasePoint.Y, 0);
                line1.EndPoint = new Point3d(BasePoint.X, BasePoint.Y, 0);
                line1.ColorIndex = 7;
                btr.AppendEntity(line1);
                trans.AddNewlyCreatedDBObject(line1, true);

                Line line2 = new Line();
                line2.StartPoint = new Point3d(BasePoint.X - len, BasePoint.Y, 0);
                line2.EndPoint = new Point3d(BasePoint.X - len - n, BasePoint.Y, 0);
                line2.ColorIndex = 7;
                btr.AppendEntity(line2);
                trans.AddNewlyCreatedDBObject(line2, true);
                foreach (double floor in Floors)
                {
                    Line line = new Line();
                    // The floor line overhangs the outermost grid offsets by b/2 on each side, so
                    // it covers the half-width of the end outlines.
                    line.StartPoint = new Point3d(BasePoint.X + b / 2, BasePoint.Y + floor, 0);
                    line.EndPoint = new Point3d(BasePoint.X - len - b / 2, BasePoint.Y + floor, 0);
                    line.ColorIndex = 7;
                    btr.AppendEntity(line);
                    trans.AddNewlyCreatedDBObject(line, true);
                    // A level at or below zero always gets rectangles, whatever isSteel says.
                    if (floor <= 0)
                    {
                        // The loop variable is named xStart but walks yStarts. Subtracting it
                        // mirrors the outlines leftward, and the extra -b/2 centres the 250-wide
                        // outline on the grid offset. The top edge sits at floor - a, with a at 0,
                        // so the outline hangs below the floor line.
                        foreach (double xStart in yStarts)
                        {
                            Polyline polyline = new Polyline();
                            Point2d nextPoint = new Point2d(BasePoint.X - xStart - b / 2, BasePoint.Y + floor - a);
                            int index = 0;
                            polyline.AddVertexAt(index, nextPoint, 0, 0, 0);
                            foreach (Vector2d vector in vs)
                            {
                                // Adding the step vector to the current point gives the next
                                // corner. The pre-increment appends each vertex after the previous
                                // one.
                                nextPoint += vector;
                                polyline.AddVertexAt(++index, nextPoint, 0, 0, 0);
                            }
                            polyline.Closed = true;
                            polyline.ColorIndex = 7;
                            btr.AppendEntity(polyline);
                            trans.AddNewlyCreatedDBObject(polyline, true);
                        }
                    }
                    else
                    {
                        if (isSteel)
                        {
                            foreach (double xStart in yStarts)
                            {
                                Polyline polyline = new Polyline();
                                Point2d nextPoint = new Point2d(BasePoint.X - xStart - b / 2, BasePoint.Y + floor - a);
                                int index = 0;
                                polyline.AddVertexAt(index, nextPoint, 0, 0, 0);
                                foreach (Vector2d vector in ss)
                                {
                                    nextPoint += vector;
                                    polyline.AddVertexAt(++index, nextPoint, 0, 0, 0);
                                }
                                polyline.Closed = true;
                                polyline.ColorIndex = 7;
                                // Segment i runs from vertex i to vertex i + 1, so the odd indices
                                // 1 to 15 are the eight 45-degree corner steps of the flanged
                                // outline. The bulge is the tangent of a quarter of the arc angle,
                                // so tan(22.5°) turns each step into a 90-degree arc. The sign
                                // picks the bend direction: positive bends counterclockwise, so
                                // indices 1, 7, 9 and 15 curve opposite to 3, 5, 11 and 13. These
                                // indices only match a 16-vertex outline built from ss.
                                polyline.SetBulgeAt(3, bulge);
                                polyline.SetBulgeAt(5, bulge);
                                polyline.SetBulgeAt(11, bulge);
                                polyline.SetBulgeAt(13, bulge);
                                polyline.SetBulgeAt(1, -bulge);
                                polyline.SetBulgeAt(7, -bulge);
                                polyline.SetBulgeAt(9, -bulge);
                                polyline.SetBulgeAt(15, -bulge);
                                btr.AppendEntity(polyline);
                                trans.AddNewlyCreatedDBObject(polyline, true);
                            }
                        }
                        else
                        {
                            foreach (double xStart in yStarts)
                            {
                                Polyline polyline = new Polyline();
                                Point2d nextPoint = new Point2d(BasePoint.X - xStart - b / 2, BasePoint.Y + floor - a);
                                int index = 0;
                                polyline.AddVertexAt(index, nextPoint, 0, 0, 0);
                                foreach (Vector2d vector in vs)
                                {
                                    nextPoint += vector;
                                    polyline.AddVertexAt(++index, nextPoint, 0, 0, 0);
                                }
                                polyline.Closed = true;
                                polyline.ColorIndex = 7;
                                btr.AppendEntity(polyline);
                                trans.AddNewlyCreatedDBObject(polyline, true);
                            }
                        }
                    }
                }
            }
            #endregion
            #region ZXG轴线及width情况绘制
            else if (style == emEntityStyle.WallSsteelCage)
            {
                // Wall cage layout: the column layout mirrored, using Widths and growing toward
                // positive X.
                double len = Widths.Sum();
                Line line1 = new Line();
                // One stub runs n to the left of the base point and the other runs n beyond X +
                // len. Floor lines again overhang by b/2 at each end.
                line1.StartPoint = new Point3d(BasePoint.X - n, BasePoint.Y, 0);
                line1.EndPoint = new Point3d(BasePoint.X, BasePoint.Y, 0);
                line1.ColorIndex = 7;
                btr.AppendEntity(line1);
                trans.AddNewlyCreatedDBObject(line1, true);

                Line line2 = new Line();
                line2.StartPoint = new Point3d(BasePoint.X + len, BasePoint.Y, 0);
                line2.EndPoint = new Point3d(BasePoint.X + len + n, BasePoint.Y, 0);
                line2.ColorIndex = 7;
                btr.AppendEntity(line2);
                trans.AddNewlyCreatedDBObject(line2, true);



                foreach (double floor in Floors)
                {
                    Line line = new Line();
                    line.StartPoint = new Point3d(BasePoint.X - b / 2, BasePoint.Y + floor, 0);
                    line.EndPoint = new Point3d(BasePoint.X + len + b / 2, BasePoint.Y + floor, 0);
                    line.ColorIndex = 7;
                    btr.AppendEntity(line);
                    trans.AddNewlyCreatedDBObject(line, true);
                    if (floor <= 0)
                    {
                        // A level at zero or below gets rectangles at X + offset - b/2, centred on
                        // each grid offset.
                        foreach (double xStart in xStarts)
                        {
                            Polyline polyline = new Polyline();
                            Point2d nextPoint = new Point2d(BasePoint.X + xStart - b / 2, BasePoint.Y + floor - a);
                            int index = 0;
                            polyline.AddVertexAt(index, nextPoint, 0, 0, 0);
                            foreach (Vector2d vector in vs)
                            {
                                nextPoint += vector;
                                polyline.AddVertexAt(++index, nextPoint, 0, 0, 0);
                            }
                            polyline.Closed = true;
                            polyline.ColorIndex = 7;
                            btr.AppendEntity(polyline);
                            trans.AddNewlyCreatedDBObject(polyline, true);
                        }
                    }
                    else
                    {
                        if (isSteel)
                        {
                            foreach (double xStart in xStarts)
                            {
                                Polyline polyline = new Polyline();
                                // The flanged outline is centred with e/2 here. Because e and b
                                // are both 250, this lands where b/2 would, and the top edge still
                                // spans b.
                                Point2d nextPoint = new Point2d(BasePoint.X + xStart - e / 2, BasePoint.Y + floor - a);
                                int index = 0;
                                polyline.AddVertexAt(index, nextPoint, 0, 0, 0);
                                foreach (Vector2d vector in ss)
                                {
                                    nextPoint += vector;
                                    polyline.AddVertexAt(++index, nextPoint, 0, 0, 0);
                                }
                                polyline.Closed = true;
                                polyline.ColorIndex = 7;
                                polyline.SetBulgeAt(3, bulge);
                                polyline.SetBulgeAt(5, bulge);
                                polyline.SetBulgeAt(11, bulge);
                                polyline.SetBulgeAt(13, bulge);
                                polyline.SetBulgeAt(1, -bulge);
                                polyline.SetBulgeAt(7, -bulge);
                                polyline.SetBulgeAt(9, -bulge);
                                polyline.SetBulgeAt(15, -bulge);
                                btr.AppendEntity(polyline);
                                trans.AddNewlyCreatedDBObject(polyline, true);
                            }
                        }
                        else
                        {

                            // Without isSteel, levels above zero get the same centred rectangles
                            // as levels at or below zero.
                            foreach (double xStart in xStarts)
                            {
                                Polyline polyline = new Polyline();
                                Point2d nextPoint = new Point2d(BasePoint.X + xStart - b / 2, BasePoint.Y + floor - a);
                                int index = 0;
                                polyline.AddVertexAt(index, nextPoint, 0, 0, 0);
                                foreach (Vector2d vector in vs)
                                {
                                    nextPoint += vector;
                                    polyline.AddVertexAt(++index, nextPoint, 0, 0, 0);
                                }
                                polyline.Closed = true;
                                polyline.ColorIndex = 7;
                                btr.AppendEntity(polyline);
                                trans.AddNewlyCreatedDBObject(polyline, true);
                            }
                        }
                    }
                }
            }
            #endregion

        }
    }
}
