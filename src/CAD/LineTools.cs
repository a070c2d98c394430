/*
 * Lets the user draw a route segment by segment, then turns it into clean horizontal and vertical
 * lines with optional rounded corners and line hops. DrawLine collects the raw rubber-band
 * segments, ParseDrawLineType classifies the first one, a line type is picked from configuration,
 * and StraightenLines replaces the raw segments with axis-aligned ones. When IsAngle is off and
 * IsCross is on, line_uncrossing then breaks each new line where it meets other lines (with hop
 * arcs) and block references (plain gaps), using the breaking helpers of LineTools. The two
 * link_corner overloads round a single right-angle corner between three points with two shortened
 * legs and a quarter arc.
 */
#region namespace
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using FSCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
#endregion

namespace ZenleVio.CAD
{
    public static partial class LineTools
    {
        #region public static List<Curve> DrawLine(string lineTypeName = null)
        /// <summary>
        /// 绘制线
        /// </summary>
        /// <param name="lineTypeName">线类型</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> DrawLine(string lineTypeName = null)
        {
            // Returns null when the first point prompt is cancelled, when drawing ends before any
            // segment exists, or when the first segment is classed as Location. Otherwise it
            // returns the curves from StraightenLines.
            Editor curEditor = BaseTools.ActiveEditor;
            Database db = BaseTools.CADDB;
            List<Line> lines = new List<Line>();
            #region 获取角度基准
            // ANGBASE is saved here and written back as soon as the drag ends, before any
            // post-processing.
            var angle = Application.GetSystemVariable("ANGBASE");
            #endregion
            PromptPointOptions options = new PromptPointOptions("\n请指定第一点或放弃:");
            PromptPointResult pPtRes = curEditor.GetPoint(options);
            if (pPtRes.Status != PromptStatus.OK) return null;

            Point3d ptEnd = pPtRes.Value;
            #region 实时画线
            // Each pass runs one jig drag from the last end point. The loop exits only through the
            // non-OK drag branch, so any non-OK drag status finishes the route.
            for (; ; )
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    LineJig actionLine = new LineJig(ptEnd, ptEnd);
                    var drag = curEditor.Drag(actionLine);
                    if (drag.Status != PromptStatus.OK)
                    {
                        List<Curve> curves = null;
                        Application.SetSystemVariable("ANGBASE", angle);
                        if (lines.Count > 0)
                        {
                            // The first segment alone decides the straightening pattern for the
                            // whole route; see ParseDrawLineType.
                            emDrawLineType drawLineType = ParseDrawLineType(lines[0]);
                            if (drawLineType != emDrawLineType.Location)
                            {
                                using (Transaction trans2 = db.TransactionManager.StartTransaction())
                                {
                                    LineType lineType = null;
                                    // Without a name the user may be prompted. With a name, an
                                    // unknown name falls back to the first configured type.
                                    if (string.IsNullOrEmpty(lineTypeName))//按需设置线型 
                                        lineType = chooseLineType();
                                    else
                                        lineType = chooseLineType(lineTypeName);
                                    // Any type other than "Normal" needs its linetype loaded. If
                                    // loading gives ObjectId.Null, the whole choice falls back to
                                    // the first configured line type, colour included.
                                    if (lineType.Name != "Normal")
                                    {
                                        lineType.LineTypeId = LineTypeTools.LoadLineType(BaseTools.CADDB, lineType.Name);
                                        if (lineType.LineTypeId == ObjectId.Null) lineType = ConfigHelper.Config.Settings.LineTypes[0];
                                    }
                                    // StraightenLines erases the raw segments, so they must already be
                                    // committed to the database by the drag loop before it runs.
                                    curves = StraightenLines(lines, drawLineType, lineType);
                                    trans2.Commit();
                                }
                            }
                        }
                        // The outer transaction commits even when curves is null; when
                        // straightening was skipped, the raw segments stay in the drawing as
                        // drawn.
                        trans.Commit();
                        return curves;
                    }
                    //将绘制对象添加到数据库
                    Line line = (Line)actionLine.GetEntity();

                    // Raw segments always use the first configured colour; the chosen line type
                    // applies only to the straightened result.
                    line.ColorIndex = ConfigHelper.Config.Settings.LineTypes[0].ColorIndex;
                    BlockTools.AppendEntity(line);
                    lines.Add(line);

                    // The next drag starts where this segment ended, so the raw segments form a
                    // connected chain.
                    ptEnd = line.EndPoint;
                    trans.Commit();
                }
            }
            #endregion
        }
        #endregion


        #region 判断绘制变绘制类型枚举emDrawLineType

        [MethodImpl(MethodImplOptions.NoInlining) ]
        public static emDrawLineType ParseDrawLineType(Line line)
        {
            // Classifies the segment by its slope against each axis with a 1:4 allowance. It is
            // HOneV when its Y change is at most a quarter of its X change. Example: (0,0) to
            // (100,20) gives allowedDrift 25 and drift 20, so HOneV.
            Point3d start = line.StartPoint;
            Point3d end = line.EndPoint;
            //先按水平方向判断
            Point3d axisPoint = new Point3d(end.X, start.Y, 0.0);
            Point3d slopePoint = new Point3d(axisPoint.X, axisPoint.Y + (axisPoint.X - start.X) / 4.0, 0.0);
            double allowedDrift = Math.Abs(slopePoint.Y - axisPoint.Y);
            double drift = Math.Abs(end.Y - axisPoint.Y);
            // A tie counts as a match, so a zero-length segment (0 against 0) is always HOneV.
            if (allowedDrift - drift >= 0.0)
                return emDrawLineType.HOneV;
            //再按垂直方向判断
            axisPoint = new Point3d(start.X, end.Y, 0.0);
            // The vertical test mirrors it: VCurveH when the X change is at most a quarter of the
            // Y change, as for (0,0) to (10,100) with 25 against 10. A segment that fails both
            // tests, such as (0,0) to (100,60), is Location.
            slopePoint = new Point3d(axisPoint.X + (axisPoint.Y - start.Y) / 4.0, axisPoint.Y, 0.0);
            allowedDrift = Math.Abs(slopePoint.X - axisPoint.X);
            drift = Math.Abs(end.X - axisPoint.X);
            if (allowedDrift - drift >= 0.0)
                return emDrawLineType.VCurveH;
            return emDrawLineType.Location;
        }

        #endregion

        #region 提示用户设置菜单
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static LineType chooseLineType()
        {
            // With a single configured type, no prompt is shown. Otherwise a cancelled or
            // non-integer reply gives the first type, and an integer reply is used directly as an
            // index into LineTypes.
            LineType lineType;
            if (ConfigHelper.Config.Settings.LineTypes == null ||
                    ConfigHelper.Config.Settings.LineTypes.Count == 1)
            {
                lineType = ConfigHelper.Config.Settings.LineTypes[0];
            }
            else
            {
                PromptResult prompt = PromptTools.SelectLineType();
                if (prompt.Status != PromptStatus.OK ||
                        !CZStudio.CommonLibrary.GeneralLibrary.DataTypeHelper.IsInt(prompt.StringResult))
                {
                    lineType = ConfigHelper.Config.Settings.LineTypes[0];
                }
                else
                {
                    lineType = ConfigHelper.Config.Settings.LineTypes[int.Parse(prompt.StringResult)];
                }
            }
            return lineType;
        }
        #endregion

        #region 设置线类型
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static LineType chooseLineType(string name)
        {
            // Picks the first configured type whose Name equals name exactly (a case-sensitive
            // match). It falls back to the first type when only one is configured or none matches.
            LineType lineType;
            if (ConfigHelper.Config.Settings.LineTypes == null ||
                    ConfigHelper.Config.Settings.LineTypes.Count == 1 ||
                            ConfigHelper.Config.Settings.LineTypes.Where(lt => lt.Name == name).Count() == 0)
            {
                lineType = ConfigHelper.Config.Settings.LineTypes[0];
            }
            else
            {
                lineType = ConfigHelper.Config.Settings.LineTypes.Where(lt => lt.Name == name).First();
            }
            return lineType;
        }
        #endregion

        /// <summary>
        /// 更换线的颜色和类型
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="curves"></param>
        /// <param name="lineType"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void setCurvesLineType(Transaction trans, List<Curve> curves, LineType lineType)
        {
            //更换颜色和类型
            if (curves != null && curves.Count > 0 && lineType != null)
            {
                // Does nothing for a null or empty list or a null lineType, and changes only Line
                // entities; arcs and other curves keep their look. Each curve must already be open
                // for read so UpgradeOpen can switch it to write, and it is downgraded again
                // afterwards. A "Normal" type changes only the colour.
                foreach (Curve currentObj in curves)
                {
                    if (currentObj is Line)
                    {
                        currentObj.UpgradeOpen();                            
                        currentObj.ColorIndex = lineType.ColorIndex;
                        if (lineType.Name != "Normal") 
                            currentObj.Linetype = lineType.Name;
                        currentObj.DowngradeOpen();
                    }
                }
            }
        }

        /// <summary>
        /// 线处理
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="drawLineType"></param>
        /// <param name="lineType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> StraightenLines(List<Line> lines, emDrawLineType drawLineType, LineType lineType)
        {
            // Replaces the raw drawn segments with a chain of axis-aligned segments that alternate
            // between horizontal and vertical, one new segment per raw segment, then erases the
            // raw ones. Each new segment starts where the previous one ended; horizontal ones keep
            // that corner's Y and vertical ones its X.
            Database db = HostApplicationServices.WorkingDatabase;
            List<Line> tempLineList = new List<Line>();

            // li_last tracks the newest straightened segment, so the final step can reopen it and
            // stretch it to meet the last piece.
            Line li_last = new Line();
            Point3d li_point_start = new Point3d();
            Point3d li_point_end = new Point3d();
            string line_str = String.Empty;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Every iteration adds exactly one straightened segment, whatever branch sets its
                // points.
                for (int i = 0; i < lines.Count; i++)     //变拐角度统一转为横平竖直
                {
                    //方向标志
                    if (drawLineType == emDrawLineType.VCurveH)
                    {
                        // This branch fixes the expected pattern for VCurveH: odd indices are
                        // horizontal and even indices are vertical.
                        if (i % 2 == 1)
                        {
                            line_str = "H";
                        }
                        else if (i % 2 == 0)
                        {
                            line_str = "V";
                        }
                    }
                    else
                    {
                        // For any type other than VCurveH, even indices are horizontal and odd
                        // ones vertical.
                        if (i % 2 == 0)
                        {
                            line_str = "H";
                        }
                        else if (i % 2 == 1)
                        {
                            line_str = "V";
                        }
                    }
                    //拐角
                    if (i == 0)   //绘制第一根线
                    {
                        // The first segment keeps the raw start point. With exactly two raw
                        // segments, its end is aligned with the second segment's end, so the two
                        // new segments meet at a single corner. Example (HOneV): raw (0,0)-(48,3)
                        // and (48,3)-(50,40) become (0,0)-(50,0) and (50,0)-(50,40).
                        li_point_start = lines[i].StartPoint;
                        if (lines.Count == 2)
                        {
                            if (drawLineType == emDrawLineType.VCurveH)
                                li_point_end = new Point3d(li_point_start.X, lines[i + 1].EndPoint.Y, 0);
                            else
                                li_point_end = new Point3d(lines[i + 1].EndPoint.X, li_point_start.Y, 0);
                        }
                        else
                        {
                            // With one raw segment or more than two, the first segment keeps its
                            // own end projected onto its axis; for example raw (0,0)-(48,3)
                            // becomes (0,0)-(48,0).
                            if (drawLineType == emDrawLineType.VCurveH)
                                li_point_end = new Point3d(li_point_start.X, lines[i].EndPoint.Y, 0);
                            else
                                li_point_end = new Point3d(lines[i].EndPoint.X, li_point_start.Y, 0);
                        }
                    }
                    // Middle segments start at the previous corner. A horizontal one ends at the X
                    // of the next raw segment's end; a vertical one ends at the Y of its own raw
                    // end.
                    if (i > 0 && i != lines.Count - 1)    //拐角处理
                    {
                        li_point_start = li_point_end;
                        if (line_str == "H")
                        {
                            li_point_end = new Point3d(lines[i + 1].EndPoint.X, li_point_start.Y, 0);
                        }
                        else if (line_str == "V")
                        {
                            li_point_end = new Point3d(li_point_start.X, lines[i].EndPoint.Y, 0);
                        }
                    }
                    else if (i > 0 && i == lines.Count - 1)
                    {
                        // With two or more raw segments, the last straightened segment ends
                        // exactly on the last raw end point, so the route finishes where the user
                        // stopped.
                        if (line_str == "H")
                        {
                            if (lines.Count != 2)
                            {
                                // A final horizontal piece sits at the raw end's Y, which can move
                                // its start off the previous vertical segment's end. In that case
                                // the previous segment is reopened and its end moved to meet it.
                                // Example: previous end (30,20) and raw end (60,25) give a start
                                // of (30,25), and the vertical segment is stretched to (30,25).
                                li_point_start = new Point3d(li_point_end.X, lines[i].EndPoint.Y, 0);
                                li_point_end = lines[i].EndPoint;
                                if (li_last.EndPoint != li_point_start)
                                {
                                    //修改上条线的终点
                                    Line oLine = trans.GetObject(li_last.Id, OpenMode.ForWrite) as Line;
                                    oLine.EndPoint = li_point_start;
                                }
                            }
                            else
                            {
                                // With only two segments, the last one simply continues from the
                                // first segment's end.
                                li_point_start = li_last.EndPoint;
                                li_point_end = lines[i].EndPoint;
                            }

                        }
                        else if (line_str == "V")
                        {
                            li_point_start = li_point_end;
                            li_point_end = lines[i].EndPoint;
                        }
                    }
                    Line li = new Line(li_point_start, li_point_end);
                    li.ColorIndex = lineType.ColorIndex;
                    if (lineType.LineTypeId != ObjectId.Null)
                        li.LinetypeId = lineType.LineTypeId;
                    // Each new segment goes into model space within its own iteration, so li_last
                    // has an Id if the final step must reopen it.
                    LinqToCAD.AddToModelSpace(db, li);
                    li_last = li;
                    tempLineList.Add(li);
                }
                //删除之前绘制的线
                foreach (Line l_original in lines)
                {
                    // Every raw segment is opened for write and erased once the new chain exists.
                    Line o = trans.GetObject(l_original.Id, OpenMode.ForWrite) as Line;
                    o.Erase();
                }

                List<Curve> curves = null;
                // With IsAngle set, the straight chain is returned as it is and crossings are
                // skipped. Otherwise crossings are handled only when IsCross is set, while this
                // transaction is still open.
                if (ConfigHelper.Config.Settings.LineSettings.IsAngle)
                {
                    //是不是设置成圆角
                    curves = new List<Curve>();
                    foreach (Line li in tempLineList)
                        curves.Add(li);
                    trans.Commit();
                }
                else
                {
                    if(ConfigHelper.Config.Settings.LineSettings.IsCross) 
                        curves= line_uncrossing(trans, tempLineList,lineType);
                    trans.Commit();
                }
                // A null or empty result from either branch falls back to the straightened
                // segments.
                if (curves == null || curves.Count==0)
                {
                    curves = new List<Curve>();
                    curves.AddRange(tempLineList.ConvertAll<Curve>(a => a));
                }
                return curves;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> line_uncrossing(Transaction trans, List<Line> lines_original, LineType lineType)
        {
            // Runs two passes. The first breaks each line where it crosses other lines and adds
            // hop arcs to rtnArclist; the second breaks every resulting line where it crosses
            // block references. The result gathers the pieces made around blocks, then every
            // surviving line from the first pass, then the surviving hop arcs.
            List<Curve> curves_rtn = new List<Curve>();
            List<Arc> rtnArclist = new List<Arc>();
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Point2d center = new Point2d(0, 0);
            double height = 0;
            double width = 0;
            //current viewport screen point to zoom
            ViewTableRecord view = ed.GetCurrentView();
            center = view.CenterPoint;
            height = view.Height;
            width = view.Width;
            List<Line> tempLineList = new List<Line>();
            List<Line> tempLineList_Rtn = new List<Line>();
            Point3d li_point_start = new Point3d();
            Point3d li_point_end = new Point3d();
            string line_direction_ori = string.Empty;
            string line_heading_ori = string.Empty;

            foreach (Line l_original in lines_original)
            {
                // line_heading_ori is shared across iterations and is overwritten only for lines
                // that get_line_direction classes as H or V.
                line_direction_ori = get_line_direction(l_original, ref line_heading_ori);

                // Zooming to the line comes before each window selection, in both passes.
                ViewTableTools.ZoomObject(ed, l_original.Id);

                //line segment determination
                List<Line> l_win_lines = new List<Line>();
                li_point_start = l_original.StartPoint;
                li_point_end = l_original.EndPoint;
                // isNotEnterSel is raised only for the selection call and lowered straight after
                // it.
                EditorTools.isNotEnterSel = true;
                // The crossing window spans from the line's start to its end, which for an
                // axis-aligned line is a thin box along it.
                l_win_lines = LinqToCAD.SelectCrossingWindow<Line>(db, li_point_start, li_point_end);
                EditorTools.isNotEnterSel = false;
                // A line with nothing in its window is kept unchanged.
                if (0 >= l_win_lines.Count)
                {
                    tempLineList.Add(l_original);
                    continue;
                }
                if (l_win_lines.Count > 0)
                {
                    // The result is reassigned for every crossed run. An empty list means no hop
                    // was made, so the run is kept as it is.
                    tempLineList_Rtn = line_uncrossing_Line(db, l_win_lines, rtnArclist, l_original,
                                                    li_point_start, li_point_end,
                                                    line_direction_ori, line_heading_ori, lineType);
                    if (tempLineList_Rtn.Count == 0)
                        tempLineList_Rtn.Add(l_original);
                }

                // Whatever came back, pieces or the original line, goes on to the block pass.
                foreach (Line l in tempLineList_Rtn)
                {
                    tempLineList.Add(l);
                }
            }

            Point3d li_point_start2 = Point3d.Origin;
            Point3d li_point_end2 = Point3d.Origin;

            // The block pass walks tempLineList, which now holds the unchanged lines and the
            // pieces from the line pass. Pieces made here are not checked again against other
            // blocks.
            foreach (Line l_original in tempLineList)
            {

                line_direction_ori = get_line_direction(l_original, ref line_heading_ori);

                ViewTableTools.ZoomObject(ed, l_original.Id);

                List<BlockReference> l_win_blrs = new List<BlockReference>();
                li_point_start = l_original.StartPoint;
                li_point_end = l_original.EndPoint;
                //block segment determination
                EditorTools.isNotEnterSel = true;
                l_win_blrs = LinqToCAD.SelectCrossingWindow<BlockReference>(db, li_point_start, li_point_end);
                EditorTools.isNotEnterSel = false;

                // Lines with no block in their window stay in tempLineList and are gathered by the
                // final collection.
                if (null == l_win_blrs || 0 >= l_win_blrs.Count)
                {
                    continue;
                }
                if (l_win_blrs.Count > 0)
                {
                    List<Line> l_win_blrs_Line = line_uncrossing_Device(db, l_win_blrs, l_original,
                                                    li_point_start, li_point_end,
                                                    line_direction_ori, line_heading_ori, lineType);
                    if (null == l_win_blrs_Line || l_win_blrs_Line.Count == 0)
                        continue;
                    // Pieces made around blocks are added here. The line they replaced is erased,
                    // so the final collection skips it.
                    foreach (Line l in l_win_blrs_Line)
                    {
                        if (!l.IsErased)
                            curves_rtn.Add(l);
                    }
                }
            }
            //恢复界面视口
            view.CenterPoint = center;
            // The view is restored through SetCurrentView before the remaining lines and arcs are
            // gathered.
            view.Height = height;
            view.Width = width;
            ed.SetCurrentView(view);

            //收集未删除的线和弧
            foreach (Line l_original in tempLineList)
            {
                // Keeps first-pass lines that survived the block pass; erased originals are
                // filtered out by IsErased.
                if (!l_original.IsErased)
                    curves_rtn.Add(l_original);
            }

            // Hop arcs are added last, after all lines.
            foreach (Arc l_original in rtnArclist)
            {
                if (!l_original.IsErased)
                    curves_rtn.Add(l_original);
            }
            return curves_rtn;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Entity> link_corner(Point3d pt_start, Point3d pt_second, Point3d pt_end, double radius, LineType lineType, ref int arctype)
        {
            // The leg layout depends on which quadrant pt_end lies in relative to pt_start, and on
            // whether pt_second lies at or above the mid-height of the two. At or above, the route
            // turns at the upper corner; below, at the lower corner. Only the Y of pt_second is
            // used.
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            List<Entity> entities = new List<Entity>();

            // Replaces one sharp corner between pt_start and pt_end with two shortened legs and a
            // quarter arc of the given radius. arctype returns the corner code passed to
            // add_corner_arc, which is 1 to 4.
            Arc arc = new Arc();

            // Example: pt_start (0,0), pt_end (10,10), pt_second (9,1). The mid-height is 5 and 1
            // lies below it, so the corner is (10,0) and the route goes right then up with arc
            // code 3.
            double centerPoint_Y = (pt_start.Y + pt_end.Y) / 2;

            double second_Y = pt_second.Y;

            Line line_1 = new Line();
            Line line_2 = new Line();

            // End up-right of start. Equal X or Y falls into the earliest branch whose comparison
            // allows it, because of the <= tests. The upper choice goes up then right (code 1);
            // the lower choice goes right then up (code 3).
            if (pt_start.X <= pt_end.X && pt_start.Y <= pt_end.Y)
            {
                if (second_Y >= centerPoint_Y)
                {
                    Point3d point_corner = new Point3d(pt_start.X, pt_end.Y, 0);
                    // Each leg stops radius short of the corner, so the arc from add_corner_arc
                    // bridges the gap. Example: corner (0,10) with r=0.8 gives a leg ending at
                    // (0,9.2) and the next leg starting at (0.8,10).
                    line_1 = new Line(pt_start, new Point3d(point_corner.X, point_corner.Y - radius, 0));
                    line_2 = new Line(new Point3d(point_corner.X + radius, point_corner.Y, 0), pt_end);
                    line_1.ColorIndex = lineType.ColorIndex;
                    line_2.ColorIndex = lineType.ColorIndex;
                    if (lineType.LineTypeId != ObjectId.Null) {
                        line_1.LinetypeId = lineType.LineTypeId;
                        line_2.LinetypeId = lineType.LineTypeId;
                    }

                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        // The legs are committed in their own transaction, so their Ids are valid
                        // for the reopen at the end.
                        LinqToCAD.AddToModelSpace(db, new Entity[] { line_1, line_2 });

                        trans.Commit();
                    }

                    // The arc is made only after the legs are committed, and arctype reports the
                    // corner code used.
                    arc = add_corner_arc(point_corner, radius, "1", lineType);
                    arctype = 1;
                }
                else
                {
                    Point3d point_corner = new Point3d(pt_end.X, pt_start.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X - radius, point_corner.Y, 0));
                    line_2 = new Line(new Point3d(point_corner.X, point_corner.Y + radius, 0), pt_end);
                    line_1.ColorIndex = lineType.ColorIndex;
                    line_2.ColorIndex = lineType.ColorIndex;
                    if (lineType.LineTypeId != ObjectId.Null)
                    {
                        line_1.LinetypeId = lineType.LineTypeId;
                        line_2.LinetypeId = lineType.LineTypeId;
                    }

                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        LinqToCAD.AddToModelSpace(db, new Entity[] { line_1, line_2 });

                        trans.Commit();
                    }

                    arc = add_corner_arc(point_corner, radius, "3", lineType);
                    arctype = 3;
                }
            }
            else if (pt_start.X <= pt_end.X && pt_start.Y > pt_end.Y)
            {
                // End lower-right: the upper choice turns at (pt_end.X, pt_start.Y), going right
                // then down (code 2); the lower choice turns at (pt_start.X, pt_end.Y), going down
                // then right (code 4).
                if (second_Y >= centerPoint_Y)
                {
                    Point3d point_corner = new Point3d(pt_end.X, pt_start.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X - radius, point_corner.Y, 0));
                    line_2 = new Line(new Point3d(point_corner.X, point_corner.Y - radius, 0), pt_end);
                    line_1.ColorIndex = lineType.ColorIndex;
                    line_2.ColorIndex = lineType.ColorIndex;

                    if (lineType.LineTypeId != ObjectId.Null)
                    {
                        line_1.LinetypeId = lineType.LineTypeId;
                        line_2.LinetypeId = lineType.LineTypeId;
                    }

                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        LinqToCAD.AddToModelSpace(db, new Entity[] { line_1, line_2 });

                        trans.Commit();
                    }

                    arc = add_corner_arc(point_corner, radius, "2", lineType);
                    arctype = 2;
                }
                else
                {
                    Point3d point_corner = new Point3d(pt_start.X, pt_end.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X, point_corner.Y + radius, 0));
                    line_2 = new Line(new Point3d(point_corner.X + radius, point_corner.Y, 0), pt_end);
                    line_1.ColorIndex = lineType.ColorIndex;
                    line_2.ColorIndex = lineType.ColorIndex;

                    if (lineType.LineTypeId != ObjectId.Null)
                    {
                        line_1.LinetypeId = lineType.LineTypeId;
                        line_2.LinetypeId = lineType.LineTypeId;
                    }

                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        LinqToCAD.AddToModelSpace(db, new Entity[] { line_1, line_2 });

                        trans.Commit();
                    }

                    arc = add_corner_arc(point_corner, radius, "4", lineType);
                    arctype = 4;
                }
            }
            else if (pt_start.X >= pt_end.X && pt_start.Y <= pt_end.Y)
            {
                // End upper-left: the upper choice goes up then left (code 2); the lower choice
                // goes left then up (code 4).
                if (second_Y >= centerPoint_Y)
                {
                    Point3d point_corner = new Point3d(pt_start.X, pt_end.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X, point_corner.Y - radius, 0));
                    line_2 = new Line(new Point3d(point_corner.X - radius, point_corner.Y, 0), pt_end);
                    line_1.ColorIndex = lineType.ColorIndex;
                    line_2.ColorIndex = lineType.ColorIndex;
                    if (lineType.LineTypeId != ObjectId.Null)
                    {
                        line_1.LinetypeId = lineType.LineTypeId;
                        line_2.LinetypeId = lineType.LineTypeId;
                    }

                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        LinqToCAD.AddToModelSpace(db, new Entity[] { line_1, line_2 });

                        trans.Commit();
                    }

                    arc = add_corner_arc(point_corner, radius, "2", lineType);
                    arctype = 2;
                }
                else
                {
                    Point3d point_corner = new Point3d(pt_end.X, pt_start.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X + radius, point_corner.Y, 0));
                    line_2 = new Line(new Point3d(point_corner.X, point_corner.Y + radius, 0), pt_end);
                    line_1.ColorIndex = lineType.ColorIndex;
                    line_2.ColorIndex = lineType.ColorIndex;
                    if (lineType.LineTypeId != ObjectId.Null)
                    {
                        line_1.LinetypeId = lineType.LineTypeId;
                        line_2.LinetypeId = lineType.LineTypeId;
                    }

                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        LinqToCAD.AddToModelSpace(db, new Entity[] { line_1, line_2 });

                        trans.Commit();
                    }

                    arc = add_corner_arc(point_corner, radius, "4", lineType);
                    arctype = 4;
                }
            }
            else if (pt_start.X >= pt_end.X && pt_start.Y > pt_end.Y)
            {
                // End lower-left: the upper choice goes left then down (code 1); the lower choice
                // goes down then left (code 3).
                if (second_Y >= centerPoint_Y)
                {
                    Point3d point_corner = new Point3d(pt_end.X, pt_start.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X + radius, point_corner.Y, 0));
                    line_2 = new Line(new Point3d(point_corner.X, point_corner.Y - radius, 0), pt_end);
                    line_1.ColorIndex = lineType.ColorIndex;
                    line_2.ColorIndex = lineType.ColorIndex;

                    if (lineType.LineTypeId != ObjectId.Null)
                    {
                        line_1.LinetypeId = lineType.LineTypeId;
                        line_2.LinetypeId = lineType.LineTypeId;
                    }

                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        LinqToCAD.AddToModelSpace(db, new Entity[] { line_1, line_2 });

                        trans.Commit();
                    }

                    arc = add_corner_arc(point_corner, radius, "1", lineType);
                    arctype = 1;
                }
                else
                {
                    Point3d point_corner = new Point3d(pt_start.X, pt_end.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X, point_corner.Y + radius, 0));
                    line_2 = new Line(new Point3d(point_corner.X - radius, point_corner.Y, 0), pt_end);
                    line_1.ColorIndex = lineType.ColorIndex;
                    line_2.ColorIndex = lineType.ColorIndex;

                    if (lineType.LineTypeId != ObjectId.Null) { 
                        line_1.LinetypeId = lineType.LineTypeId;
                        line_2.LinetypeId = lineType.LineTypeId;
                    }

                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        LinqToCAD.AddToModelSpace(db, new Entity[] { line_1, line_2 });

                        trans.Commit();
                    }

                    arc = add_corner_arc(point_corner, radius, "3", lineType);
                    arctype = 3;
                }
            }
            else return null;

            // The committed legs are reopened by Id, given the colour and linetype again, and
            // downgraded to read before the commit.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                Line oLine1 = (Line)line_1.Id.GetObject(OpenMode.ForWrite);
                Line oLine2 = (Line)line_2.Id.GetObject(OpenMode.ForWrite);

                oLine1.ColorIndex = lineType.ColorIndex;
                oLine2.ColorIndex = lineType.ColorIndex;

                if (lineType.LineTypeId != ObjectId.Null)
                {
                    oLine1.LinetypeId = lineType.LineTypeId;
                    oLine2.LinetypeId = lineType.LineTypeId;
                }

                oLine1.DowngradeOpen();
                oLine2.DowngradeOpen();

                trans.Commit();
            }

            // Result order is arc, first leg, second leg.
            entities.Add(arc);
            entities.Add(line_1);
            entities.Add(line_2);

            return entities;

        }

        /// <summary>
        /// 添加直角转角弧
        /// </summary>
        /// <param name="lineType">线类型</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void link_corner(LineType lineType)
        {
            // Asks for start, corner and end points, and stops without drawing if any prompt is
            // cancelled. It follows the same quadrant and mid-height rules as the point-based
            // overload, but draws the arc through corner_arc and returns nothing.
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptPointResult pPtRes = ed.GetPoint("请选择起点：");
            if (pPtRes.Status != PromptStatus.OK) return;
            Point3d pt_start = pPtRes.Value;

            pPtRes = ed.GetPoint("请选择拐角点：");
            if (pPtRes.Status != PromptStatus.OK) return;
            Point3d pt_second = pPtRes.Value;

            pPtRes = ed.GetPoint("请选择终点：");
            if (pPtRes.Status != PromptStatus.OK) return;
            Point3d pt_end = pPtRes.Value;

            // A fixed radius here, where the point-based overload takes radius as a parameter.
            double radius = 0.8;
            double centerPoint_Y = (pt_start.Y + pt_end.Y) / 2;
            double second_Y = pt_second.Y;

            Line line_1;
            Line line_2;
            Point3d point_corner;
            string arcType;

            // Same eight layouts and corner codes as the point-based overload; only the Y of the
            // picked corner point is compared with the mid-height of start and end.
            if (pt_start.X <= pt_end.X && pt_start.Y <= pt_end.Y)
            {
                if (second_Y >= centerPoint_Y)
                {
                    point_corner = new Point3d(pt_start.X, pt_end.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X, point_corner.Y - radius, 0));
                    line_2 = new Line(new Point3d(point_corner.X + radius, point_corner.Y, 0), pt_end);
                    arcType = "1";
                }
                else
                {
                    point_corner = new Point3d(pt_end.X, pt_start.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X - radius, point_corner.Y, 0));
                    line_2 = new Line(new Point3d(point_corner.X, point_corner.Y + radius, 0), pt_end);
                    arcType = "3";
                }
            }
            else if (pt_start.X <= pt_end.X && pt_start.Y > pt_end.Y)
            {
                if (second_Y >= centerPoint_Y)
                {
                    point_corner = new Point3d(pt_end.X, pt_start.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X - radius, point_corner.Y, 0));
                    line_2 = new Line(new Point3d(point_corner.X, point_corner.Y - radius, 0), pt_end);
                    arcType = "2";
                }
                else
                {
                    point_corner = new Point3d(pt_start.X, pt_end.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X, point_corner.Y + radius, 0));
                    line_2 = new Line(new Point3d(point_corner.X + radius, point_corner.Y, 0), pt_end);
                    arcType = "4";
                }
            }
            else if (pt_start.X >= pt_end.X && pt_start.Y <= pt_end.Y)
            {
                if (second_Y >= centerPoint_Y)
                {
                    point_corner = new Point3d(pt_start.X, pt_end.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X, point_corner.Y - radius, 0));
                    line_2 = new Line(new Point3d(point_corner.X - radius, point_corner.Y, 0), pt_end);
                    arcType = "2";
                }
                else
                {
                    point_corner = new Point3d(pt_end.X, pt_start.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X + radius, point_corner.Y, 0));
                    line_2 = new Line(new Point3d(point_corner.X, point_corner.Y + radius, 0), pt_end);
                    arcType = "4";
                }
            }
            else if (pt_start.X >= pt_end.X && pt_start.Y > pt_end.Y)
            {
                if (second_Y >= centerPoint_Y)
                {
                    point_corner = new Point3d(pt_end.X, pt_start.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X + radius, point_corner.Y, 0));
                    line_2 = new Line(new Point3d(point_corner.X, point_corner.Y - radius, 0), pt_end);
                    arcType = "1";
                }
                else
                {
                    point_corner = new Point3d(pt_start.X, pt_end.Y, 0);
                    line_1 = new Line(pt_start, new Point3d(point_corner.X, point_corner.Y + radius, 0));
                    line_2 = new Line(new Point3d(point_corner.X - radius, point_corner.Y, 0), pt_end);
                    arcType = "3";
                }
            }
            else return;

            // Colour and linetype are set once for whichever layout was chosen, before the legs
            // enter the drawing.
            line_1.ColorIndex = lineType.ColorIndex;
            line_2.ColorIndex = lineType.ColorIndex;
            if (lineType.LineTypeId != ObjectId.Null)
            {
                line_1.LinetypeId = lineType.LineTypeId;
                line_2.LinetypeId = lineType.LineTypeId;
            }

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                LinqToCAD.AddToModelSpace(db, new Entity[] { line_1, line_2 });

                trans.Commit();
            }

            // The arc fills the radius-sized gaps the two legs leave at point_corner.
            corner_arc(point_corner, radius, arcType, lineType);

            // The legs are reopened by Id and styled again, then downgraded to read before the
            // commit.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                Line oLine1 = (Line)line_1.Id.GetObject(OpenMode.ForWrite);
                Line oLine2 = (Line)line_2.Id.GetObject(OpenMode.ForWrite);

                oLine1.ColorIndex = lineType.ColorIndex;
                oLine2.ColorIndex = lineType.ColorIndex;

                if (lineType.LineTypeId != ObjectId.Null)
                {
                    oLine1.LinetypeId = lineType.LineTypeId;
                    oLine2.LinetypeId = lineType.LineTypeId;
                }

                oLine1.DowngradeOpen();
                oLine2.DowngradeOpen();

                trans.Commit();
            }
        }
    }
}
