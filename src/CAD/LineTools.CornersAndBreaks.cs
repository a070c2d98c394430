/*
 * Builds the geometry used to route orthogonal lines in the working drawing. It draws quarter arcs
 * that round a sharp corner, places direction arrows at a line end, tests whether a line is
 * horizontal or vertical, and breaks a straight run where it crosses other lines or block
 * references. corner_arc and add_corner_arc share the same four corner codes and differ only in
 * whether the new arc is handed back. get_line_direction supplies the H/V and heading strings that
 * the two breaking routines take as line_direction_ori and line_heading_ori. Both breaking
 * routines collect gap edges along the run, sort them, draw the remaining pieces and then erase
 * the original, each step in its own transaction.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using FSCommon;
using System.Runtime.CompilerServices;

namespace ZenleVio.CAD
{
    public static partial class LineTools
    {
        /// <summary>
        /// 在转角处添加圆弧
        /// </summary>
        /// <param name="pt_corner">转角点</param>
        /// <param name="radius">半径</param>
        /// <param name="type">转角类型 1/2/3/4</param>
        /// <param name="lineType">线类型</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void corner_arc(Point3d pt_corner, double radius, string type, LineType lineType)
        {
            // The three points start at the origin and are moved only by the corner codes "1" to
            // "4". Each code puts the arc centre diagonally radius away from pt_corner in both X
            // and Y, so the arc joins the point radius along one side of the corner to the point
            // radius along the other side.
            Database db = HostApplicationServices.WorkingDatabase;
            Point3d pt_start = Point3d.Origin;
            Point3d pt_center = Point3d.Origin;
            Point3d pt_end = Point3d.Origin;

            if (type == "1")
            {
                // Code 1 puts the centre below-right of the corner. Example: corner (0,10) with
                // radius 0.8 gives start (0.8,10), centre (0.8,9.2) and end (0,9.2). Those are the
                // ends left by a leg rising to the corner and a leg leaving it to the right.
                pt_start = new Point3d(pt_corner.X + radius, pt_corner.Y, 0);
                pt_center = new Point3d(pt_corner.X + radius, pt_corner.Y - radius, 0);
                pt_end = new Point3d(pt_corner.X, pt_corner.Y - radius, 0);
            }
            else if (type == "2")
            {
                // Code 2 puts the centre below-left; the arc runs from radius below the corner to
                // radius left of it.
                pt_start = new Point3d(pt_corner.X, pt_corner.Y - radius, 0);
                pt_center = new Point3d(pt_corner.X - radius, pt_corner.Y - radius, 0);
                pt_end = new Point3d(pt_corner.X - radius, pt_corner.Y, 0);
            }
            else if (type == "3")
            {
                // Code 3 puts the centre above-left; the arc runs from radius left of the corner
                // to radius above it.
                pt_start = new Point3d(pt_corner.X - radius, pt_corner.Y, 0);
                pt_center = new Point3d(pt_corner.X - radius, pt_corner.Y + radius, 0);
                pt_end = new Point3d(pt_corner.X, pt_corner.Y + radius, 0);
            }
            else if (type == "4")
            {
                // Code 4 puts the centre above-right; the arc runs from radius above the corner to
                // radius right of it.
                pt_start = new Point3d(pt_corner.X, pt_corner.Y + radius, 0);
                pt_center = new Point3d(pt_corner.X + radius, pt_corner.Y + radius, 0);
                pt_end = new Point3d(pt_corner.X + radius, pt_corner.Y, 0);
            }

            // Each call opens its own transaction around the model-space insert, separate from any
            // transaction the caller holds.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // The points go to ArcTools.CreateArcSCE in start, centre, end order. The arc
                // takes only the line type's colour index; its linetype is not set here.
                Arc arc = new Arc();
                ArcTools.CreateArcSCE(arc, pt_start, pt_center, pt_end);
                arc.ColorIndex = lineType.ColorIndex;
                LinqToCAD.AddToModelSpace(db, arc);
                trans.Commit();
            }
        }

        /// <summary>
        /// 在转角处添加圆弧并返回该圆弧
        /// </summary>
        /// <param name="pt_corner">转角点</param>
        /// <param name="radius">半径</param>
        /// <param name="type">转角类型 1/2/3/4</param>
        /// <param name="lineType">线类型</param>
        /// <returns>添加的圆弧</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Arc add_corner_arc(Point3d pt_corner, double radius, string type, LineType lineType)
        {
            // Uses the same corner geometry as corner_arc, but keeps the created Arc and returns
            // it, so link_corner can list it next to the two legs.
            Database db = HostApplicationServices.WorkingDatabase;
            Point3d pt_start = Point3d.Origin;
            Point3d pt_center = Point3d.Origin;
            Point3d pt_end = Point3d.Origin;

            if (type == "1")
            {
                pt_start = new Point3d(pt_corner.X + radius, pt_corner.Y, 0);
                pt_center = new Point3d(pt_corner.X + radius, pt_corner.Y - radius, 0);
                pt_end = new Point3d(pt_corner.X, pt_corner.Y - radius, 0);
            }
            else if (type == "2")
            {
                pt_start = new Point3d(pt_corner.X, pt_corner.Y - radius, 0);
                pt_center = new Point3d(pt_corner.X - radius, pt_corner.Y - radius, 0);
                pt_end = new Point3d(pt_corner.X - radius, pt_corner.Y, 0);
            }
            else if (type == "3")
            {
                pt_start = new Point3d(pt_corner.X - radius, pt_corner.Y, 0);
                pt_center = new Point3d(pt_corner.X - radius, pt_corner.Y + radius, 0);
                pt_end = new Point3d(pt_corner.X, pt_corner.Y + radius, 0);
            }
            else if (type == "4")
            {
                pt_start = new Point3d(pt_corner.X, pt_corner.Y + radius, 0);
                pt_center = new Point3d(pt_corner.X + radius, pt_corner.Y + radius, 0);
                pt_end = new Point3d(pt_corner.X + radius, pt_corner.Y, 0);
            }

            // Declared outside the transaction so the reference can still be returned after the
            // transaction is disposed.
            Arc arc;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                arc = new Arc();
                ArcTools.CreateArcSCE(arc, pt_start, pt_center, pt_end);
                arc.ColorIndex = lineType.ColorIndex;
                LinqToCAD.AddToModelSpace(db, arc);
                trans.Commit();
            }
            return arc;
        }

        /// <summary>
        /// 在线的终点插入方向箭头
        /// </summary>
        /// <param name="lastline">最后一根线</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void link_arrow(Line lastline)
        {
            // The arrow goes at the line's end point. Its direction needs exact coordinate
            // equality, unlike the one-unit tolerance in get_line_direction, so a line whose start
            // and end X differ by any amount does not count as vertical here.
            Point3d pt_insert = lastline.EndPoint;
            double start_X = lastline.StartPoint.X;
            double start_Y = lastline.StartPoint.Y;
            double end_X = lastline.EndPoint.X;
            double end_Y = lastline.EndPoint.Y;

            string direction = string.Empty;
            if (start_X == end_X && end_Y < start_Y)
                direction = "DOWN";
            else if (start_X == end_X && end_Y > start_Y)
                direction = "UP";
            else if (start_Y == end_Y && end_X < start_X)
                direction = "LEFT";
            else if (start_Y == end_Y && end_X > start_X)
                direction = "RIGHT";

            Database db = HostApplicationServices.WorkingDatabase;
            ObjectId spaceId = db.CurrentSpaceId;
            string blockName = string.Empty;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Each direction maps to a block name made of arrow_ and the direction in lower
                // case, and that name is what InsertBlockReference receives.
                switch (direction)
                {
                    case "DOWN":
                        blockName = "arrow_down";
                        break;
                    case "UP":
                        blockName = "arrow_up";
                        break;
                    case "LEFT":
                        blockName = "arrow_left";
                        break;
                    case "RIGHT":
                        blockName = "arrow_right";
                        break;
                }
                // Inserted into the database's current space, at the end point with Scale3d(1),
                // rather than explicitly into model space as the arc and line helpers do.
                BlockTools.InsertBlockReference(spaceId, blockName, string.Empty, pt_insert, new Scale3d(1), 0, 1);
                trans.Commit();
            }
        }

        /// <summary>
        /// 获取线的方向
        /// </summary>
        /// <param name="line">线</param>
        /// <param name="dir">具体方向 UP/DOWN/LEFT/RIGHT</param>
        /// <returns>H表示水平；V表示垂直；其他为空</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string get_line_direction(Line line, ref string dir)
        {
            // A one-unit tolerance classifies the line: vertical when it moves less than 1 in X
            // and more than 1 in Y, horizontal in the mirror case. Example: (0,0) to (0.5,20)
            // gives dist_X 0.5 and dist_Y 20, so it returns "V" and sets dir to "UP". A diagonal
            // line, one shorter than 1 on both axes, or one whose difference is exactly 1 returns
            // an empty string and leaves dir as it was.
            Point3d pt_start = line.StartPoint;
            Point3d pt_end = line.EndPoint;
            string direction = string.Empty;

            double dist_X = Math.Abs(pt_end.X - pt_start.X);
            double dist_Y = Math.Abs(pt_end.Y - pt_start.Y);

            if (dist_X < 1 && dist_Y > 1)
            {
                direction = "V";
                // The heading follows the sign of the Y change; equal Y cannot reach here because
                // dist_Y is above 1.
                if (pt_start.Y > pt_end.Y)
                    dir = "DOWN";
                else
                    dir = "UP";
            }
            else if (dist_Y < 1 && dist_X > 1)
            {
                direction = "H";
                if (pt_start.X > pt_end.X)
                    dir = "LEFT";
                else
                    dir = "RIGHT";
            }
            return direction;
        }

        /// <summary>
        /// 线与线交叉处添加跨线弧并打断原线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Line> line_uncrossing_Line(Database db, List<Line> List_line, List<Arc> rtnArclist, Line l_original, Point3d li_point_start, Point3d li_point_end, string line_direction_ori, string line_heading_ori, LineType lineType)
        {
            // Each qualifying crossing gets a hop arc and records two gap edges along the run:
            // left_X/right_X for a horizontal run, bottom_Y/top_Y for a vertical one. Those gaps
            // are later cut out of the run. distance is twice the configured AngleRadius, so 0.8
            // gives 1.6.
            List<Line> lines_rtn = new List<Line>();
            // A null list is replaced only locally, so arcs made in that case are drawn but never
            // reach the caller.
            if (rtnArclist == null) rtnArclist = new List<Arc>();
            List<double> left_X = new List<double>();
            List<double> right_X = new List<double>();
            List<double> top_Y = new List<double>();
            List<double> bottom_Y = new List<double>();
            double distance = ConfigHelper.Config.Settings.LineSettings.AngleRadius * 2;

            for (int i = 0; i < List_line.Count; i++)
            {
                Line line = List_line[i];
                string dir = string.Empty;
                string line_direction = get_line_direction(line, ref dir);
                string block_type = DictTools.GetXrecord_value(line, "BLOCK_TYPE");
                if (line.Id == l_original.Id)
                    continue;
                // Two horizontal lines never hop. Two vertical lines fall through both branches
                // below, so parallel lines add nothing.
                if ("H".Equals(line_direction_ori) && "H".Equals(line_direction))
                    continue;
                if ("V".Equals(line_direction_ori) && "H".Equals(line_direction) && "PictureframeFloorLine".Equals(block_type))
                {
                    // For a vertical run, a matching floor line keeps l_original in the result,
                    // once however many floor lines it crosses.
                    if (!lines_rtn.Contains(l_original))
                        lines_rtn.Add(l_original);
                    continue;
                }

                if ("H".Equals(line_direction_ori) && "V".Equals(line_direction))
                {
                    // If either end of the run lies within the crossing line's X range, the run
                    // ends on that line rather than passing it, and no hop is made. The range
                    // reads from the crossing line's start X to its end X, which for a vertical
                    // line differ by less than 1.
                    bool isEndOnLine = (l_original.StartPoint.X >= line.StartPoint.X && l_original.StartPoint.X <= line.EndPoint.X)
                        || (l_original.EndPoint.X >= line.StartPoint.X && l_original.EndPoint.X <= line.EndPoint.X);
                    if (isEndOnLine)
                        continue;

                    // The hop is a three-point arc over the crossing, from distance right, through
                    // distance above, to distance left, at the run's Y. Example: a crossing at
                    // X=50 on a run at Y=10 with distance 1.6 gives (51.6,10), (50,11.6),
                    // (48.4,10), and gap edges 48.4 and 51.6.
                    Point3d pt_left = new Point3d(line.StartPoint.X - distance, li_point_start.Y, 0);
                    Point3d pt_top = new Point3d(line.StartPoint.X, li_point_start.Y + distance, 0);
                    Point3d pt_right = new Point3d(line.StartPoint.X + distance, li_point_start.Y, 0);
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        Arc arc = new Arc();
                        ArcTools.CreateArc(arc, pt_right, pt_top, pt_left);
                        arc.ColorIndex = lineType.ColorIndex;
                        // The arc goes both into the caller's list and into model space, so the
                        // caller can gather it later even though this method returns only lines.
                        rtnArclist.Add(arc);
                        LinqToCAD.AddToModelSpace(db, arc);
                        trans.Commit();
                    }
                    // Edges are recorded only for hops actually drawn, so empty edge lists later
                    // mean the run needs no cutting.
                    left_X.Add(pt_left.X);
                    right_X.Add(pt_right.X);
                }
                if ("V".Equals(line_direction_ori) && "H".Equals(line_direction))
                {
                    // The same ends-on-line test along Y, for a vertical run meeting a horizontal
                    // line.
                    bool isEndOnLine = (l_original.StartPoint.Y >= line.StartPoint.Y && l_original.StartPoint.Y <= line.EndPoint.Y)
                        || (l_original.EndPoint.Y >= line.StartPoint.Y && l_original.EndPoint.Y <= line.EndPoint.Y);
                    if (isEndOnLine)
                        continue;

                    // For a vertical run the hop bulges to the right: bottom, right and top
                    // points, each distance from the crossing, at the run's X.
                    Point3d pt_bottom = new Point3d(li_point_start.X, line.StartPoint.Y - distance, 0);
                    Point3d pt_right = new Point3d(li_point_start.X + distance, line.StartPoint.Y, 0);
                    Point3d pt_top = new Point3d(li_point_start.X, line.StartPoint.Y + distance, 0);
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        Arc arc = new Arc();
                        ArcTools.CreateArc(arc, pt_bottom, pt_right, pt_top);
                        arc.ColorIndex = lineType.ColorIndex;
                        rtnArclist.Add(arc);
                        LinqToCAD.AddToModelSpace(db, arc);
                        trans.Commit();
                    }
                    top_Y.Add(pt_top.Y);
                    bottom_Y.Add(pt_bottom.Y);
                }
            }

            // If nothing was hopped, the original is not erased. The result may be empty or may
            // only contain l_original from the floor-line check above.
            if (left_X.Count == 0 && right_X.Count == 0 && top_Y.Count == 0 && bottom_Y.Count == 0)
                return lines_rtn;
            // Hopped: the original is erased below, so only its pieces are returned.
            lines_rtn.Remove(l_original);

            // Every hop reaches distance on each side of its crossing, so sorting left_X and
            // right_X separately keeps index i on the same crossing in both lists. The same holds
            // for bottom_Y and top_Y.
            left_X.Sort();
            right_X.Sort();
            top_Y.Sort();
            bottom_Y.Sort();

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                Line line_first = new Line();
                Line line_last = new Line();
                // The outer pieces run from the run's start to the first gap edge met in its
                // heading, and from the last gap edge to its end. Example: a run from (0,10) to
                // (70,10) heading RIGHT, with hops at X=20 and X=50 and distance 1.6, gives
                // (0,10)-(18.4,10) and (51.6,10)-(70,10).
                if (left_X.Count != 0 && right_X.Count != 0 && line_heading_ori == "RIGHT")
                {
                    line_first = new Line(li_point_start, new Point3d(left_X[0], li_point_start.Y, 0));
                    line_last = new Line(new Point3d(right_X[right_X.Count - 1], li_point_start.Y, 0), li_point_end);
                }
                else if (left_X.Count != 0 && right_X.Count != 0 && line_heading_ori == "LEFT")
                {
                    // Heading LEFT meets the edges from high X to low, so the first piece stops at
                    // the largest right edge and the last starts at the smallest left edge.
                    line_first = new Line(li_point_start, new Point3d(right_X[right_X.Count - 1], li_point_start.Y, 0));
                    line_last = new Line(new Point3d(left_X[0], li_point_start.Y, 0), li_point_end);
                }
                // Vertical runs apply the same rule on Y: heading DOWN meets the largest top edge
                // first, heading UP meets the smallest bottom edge first.
                if (top_Y.Count != 0 && bottom_Y.Count != 0 && line_heading_ori == "DOWN")
                {
                    line_first = new Line(li_point_start, new Point3d(li_point_start.X, top_Y[top_Y.Count - 1], 0));
                    line_last = new Line(new Point3d(li_point_start.X, bottom_Y[0], 0), li_point_end);
                }
                else if (top_Y.Count != 0 && bottom_Y.Count != 0 && line_heading_ori == "UP")
                {
                    line_first = new Line(li_point_start, new Point3d(li_point_start.X, bottom_Y[0], 0));
                    line_last = new Line(new Point3d(li_point_start.X, top_Y[top_Y.Count - 1], 0), li_point_end);
                }
                line_first.ColorIndex = lineType.ColorIndex;
                line_last.ColorIndex = lineType.ColorIndex;
                // When no linetype is loaded, only the colour is copied to the pieces.
                if (lineType.LineTypeId != ObjectId.Null)
                {
                    line_first.LinetypeId = lineType.LineTypeId;
                    line_last.LinetypeId = lineType.LineTypeId;
                }
                // The outer pieces go in as one batch and are listed first, so the result order is
                // first piece, last piece, then the inner pieces from low to high coordinate.
                LinqToCAD.AddToModelSpace(db, new Entity[] { line_first, line_last });
                lines_rtn.Add(line_first);
                lines_rtn.Add(line_last);
                trans.Commit();
            }

            //交叉点之间的水平线段
            if (left_X.Count > 1)
            {
                // Inner pieces join the right edge of hop i to the left edge of hop i+1. With hops
                // at X=20 and X=50 and distance 1.6 this gives (21.6,10)-(48.4,10). A single hop
                // yields no inner piece.
                for (int i = 0; i < left_X.Count - 1; i++)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        Line li = new Line(new Point3d(right_X[i], li_point_start.Y, 0), new Point3d(left_X[i + 1], li_point_start.Y, 0));
                        li.ColorIndex = lineType.ColorIndex;
                        if (lineType.LineTypeId != ObjectId.Null)
                            li.LinetypeId = lineType.LineTypeId;
                        LinqToCAD.AddToModelSpace(db, li);
                        lines_rtn.Add(li);
                        trans.Commit();
                    }
                }
            }
            //交叉点之间的垂直线段
            if (top_Y.Count > 1)
            {
                // Vertical inner pieces go from the top edge of hop i to the bottom edge of hop
                // i+1, in ascending Y whatever the heading. Crossings at Y=20 and Y=50 give
                // (x,21.6)-(x,48.4).
                for (int i = 0; i < top_Y.Count - 1; i++)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        Line li = new Line(new Point3d(li_point_start.X, top_Y[i], 0), new Point3d(li_point_start.X, bottom_Y[i + 1], 0));
                        li.ColorIndex = lineType.ColorIndex;
                        if (lineType.LineTypeId != ObjectId.Null)
                            li.LinetypeId = lineType.LineTypeId;
                        LinqToCAD.AddToModelSpace(db, li);
                        lines_rtn.Add(li);
                        trans.Commit();
                    }
                }
            }

            //删除原线
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // The original is erased only on this path, after every piece is in the drawing;
                // the early return above leaves it untouched.
                BlockTools.Erase(l_original.Id);
                trans.Commit();
            }
            return lines_rtn;
        }

        /// <summary>
        /// 线经过图块时在图块处打断原线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Line> line_uncrossing_Device(Database db, List<BlockReference> List_blr, Line l_original, Point3d li_point_start, Point3d li_point_end, string line_direction_ori, string line_heading_ori, LineType lineType)
        {
            // Works like line_uncrossing_Line, except that each gap comes from a block reference's
            // geometric extents and no hop arcs are drawn. The run is simply cut where it passes
            // through a block. distance matters only in the vertical case.
            List<Line> lines_rtn = new List<Line>();
            List<double> left_X = new List<double>();
            List<double> right_X = new List<double>();
            List<double> top_Y = new List<double>();
            List<double> bottom_Y = new List<double>();
            double distance = ConfigHelper.Config.Settings.LineSettings.AngleRadius * 2;

            for (int i = 0; i < List_blr.Count; i++)
            {
                BlockReference blr = List_blr[i];
                string block_type = DictTools.GetXrecord_value(blr, "BLOCK_TYPE");
                if (blr.Id == l_original.Id)
                    continue;

                // The extents are the block's bounding box in world coordinates. Its X span
                // (horizontal run) or Y span (vertical run) becomes the gap.
                Point3d pt_max = blr.GeometricExtents.MaxPoint;
                Point3d pt_min = blr.GeometricExtents.MinPoint;
                if ("H".Equals(line_direction_ori))
                {
                    // A horizontal run is cut exactly at the box's left and right edges.
                    Point3d pt_left = new Point3d(pt_min.X, li_point_start.Y, 0);
                    Point3d pt_right = new Point3d(pt_max.X, li_point_start.Y, 0);
                    // A block that contains either end of the run is where the run starts or
                    // stops, so it is not cut out.
                    bool isEndInBlock = (l_original.StartPoint.X >= pt_min.X && l_original.StartPoint.X <= pt_max.X)
                        || (l_original.EndPoint.X >= pt_min.X && l_original.EndPoint.X <= pt_max.X);
                    if (isEndInBlock)
                        continue;
                    left_X.Add(pt_left.X);
                    right_X.Add(pt_right.X);
                }
                if ("V".Equals(line_direction_ori))
                {
                    // The vertical gap spans from distance below the box to its top edge. Example:
                    // a box from Y=30 to Y=40 with distance 1.6 gives a gap from 28.4 to 40.
                    Point3d pt_bottom = new Point3d(li_point_start.X, pt_min.Y - distance, 0);
                    Point3d pt_top = new Point3d(li_point_start.X, pt_max.Y, 0);
                    bool isEndInBlock = (l_original.StartPoint.Y >= pt_min.Y && l_original.StartPoint.Y <= pt_max.Y)
                        || (l_original.EndPoint.Y >= pt_min.Y && l_original.EndPoint.Y <= pt_max.Y);
                    if (isEndInBlock)
                        continue;
                    top_Y.Add(pt_top.Y);
                    bottom_Y.Add(pt_bottom.Y);
                }
            }

            // Unlike line_uncrossing_Line, finding no qualifying block returns null rather than a
            // list, and the run stays in place; line_uncrossing checks for both.
            if (left_X.Count == 0 && right_X.Count == 0 && top_Y.Count == 0 && bottom_Y.Count == 0)
                return null;

            left_X.Sort();
            right_X.Sort();
            top_Y.Sort();
            bottom_Y.Sort();

            // The outer pieces follow the same heading rules as in line_uncrossing_Line, with box
            // edges as gap edges.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                Line line_first = new Line();
                Line line_last = new Line();
                if (left_X.Count != 0 && right_X.Count != 0 && line_heading_ori == "RIGHT")
                {
                    line_first = new Line(li_point_start, new Point3d(left_X[0], li_point_start.Y, 0));
                    line_last = new Line(new Point3d(right_X[right_X.Count - 1], li_point_start.Y, 0), li_point_end);
                }
                else if (left_X.Count != 0 && right_X.Count != 0 && line_heading_ori == "LEFT")
                {
                    line_first = new Line(li_point_start, new Point3d(right_X[right_X.Count - 1], li_point_start.Y, 0));
                    line_last = new Line(new Point3d(left_X[0], li_point_start.Y, 0), li_point_end);
                }
                if (top_Y.Count != 0 && bottom_Y.Count != 0 && line_heading_ori == "DOWN")
                {
                    line_first = new Line(li_point_start, new Point3d(li_point_start.X, top_Y[top_Y.Count - 1], 0));
                    line_last = new Line(new Point3d(li_point_start.X, bottom_Y[0], 0), li_point_end);
                }
                else if (top_Y.Count != 0 && bottom_Y.Count != 0 && line_heading_ori == "UP")
                {
                    line_first = new Line(li_point_start, new Point3d(li_point_start.X, bottom_Y[0], 0));
                    line_last = new Line(new Point3d(li_point_start.X, top_Y[top_Y.Count - 1], 0), li_point_end);
                }
                line_first.ColorIndex = lineType.ColorIndex;
                line_last.ColorIndex = lineType.ColorIndex;
                if (lineType.LineTypeId != ObjectId.Null)
                {
                    line_first.LinetypeId = lineType.LineTypeId;
                    line_last.LinetypeId = lineType.LineTypeId;
                }
                lines_rtn.Add(line_first);
                lines_rtn.Add(line_last);
                LinqToCAD.AddToModelSpace(db, new Entity[] { line_first, line_last });
                trans.Commit();
            }

            //图块之间的水平线段
            if (left_X.Count > 1)
            {
                // Inner pieces join one block's far edge to the next block's near edge; a single
                // block yields only the two outer pieces.
                for (int i = 0; i < left_X.Count - 1; i++)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        Line li = new Line(new Point3d(right_X[i], li_point_start.Y, 0), new Point3d(left_X[i + 1], li_point_start.Y, 0));
                        li.ColorIndex = lineType.ColorIndex;
                        if (lineType.LineTypeId != ObjectId.Null)
                            li.LinetypeId = lineType.LineTypeId;
                        lines_rtn.Add(li);
                        LinqToCAD.AddToModelSpace(db, li);
                        trans.Commit();
                    }
                }
            }
            //图块之间的垂直线段
            if (top_Y.Count > 1)
            {
                for (int i = 0; i < top_Y.Count - 1; i++)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        Line li = new Line(new Point3d(li_point_start.X, top_Y[i], 0), new Point3d(li_point_start.X, bottom_Y[i + 1], 0));
                        li.ColorIndex = lineType.ColorIndex;
                        if (lineType.LineTypeId != ObjectId.Null)
                            li.LinetypeId = lineType.LineTypeId;
                        lines_rtn.Add(li);
                        LinqToCAD.AddToModelSpace(db, li);
                        trans.Commit();
                    }
                }
            }

            //删除原线
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Erased last, once all pieces exist.
                BlockTools.Erase(l_original.Id);
                trans.Commit();
            }
            return lines_rtn;
        }
    }

}
