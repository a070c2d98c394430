/*
 * Builds an AutoCAD axis grid as three new block definitions inside the caller's transaction and
 * returns their names. The grid block holds the axis lines and, depending on the layout type, a
 * column outline at every intersection. The X block holds the bay dimensions and numbered axis
 * bubbles along one horizontal edge, and the Y block does the same with letters along one vertical
 * edge. Bay sizes come from saved axis data, the caller's lists or the FrmGrid dialog, and are
 * written back to the "GridInfo" named dictionary. Missing text styles, the tick block and the
 * DIMN150 dimension style are created before any geometry that refers to them.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using ZenleVio.CAD.Core;
using ZenleVio.Model;
using ZenleVio.Property;
using FSConfig;
using FSCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 轴线绘制
    /// </summary>
    public partial class AxisDrawingTools : MakeDrawingBase
    {
        /// <summary>
        /// 轴线绘图-自动生成
        /// 生成成功则返回块名列表 0.轴网块名 1.X轴块名 2.Y轴块名
        /// </summary>
        /// <param name="trans">CAD数据库事务</param>
        /// <param name="blockName">块名</param>
        /// <param name="pillarWidth">柱子宽度</param>
        /// <param name="isOtherAxis">是否是另外的轴线（不保存开间进深的数据）</param>
        /// <param name="floorType">布置类型</param>
        /// <param name="isNewAxis">是否自动生成</param>
        /// <param name="isEdit">是否编辑</param>
        /// <param name="oldWidths">旧的开间数据</param>
        /// <param name="oldDepths">旧的进深数据</param>
        /// <param name="newGridWidths">生成的开间数据</param>
        /// <param name="newGridDepths">生成的进深数据</param>
        /// <param name="W_TagDirection">开间标号方向</param>
        /// <param name="D_TagDirection">进深标号方向</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> MakeAxis(Transaction trans, string blockName, ref double pillarWidth, ref bool isSteelStructure,
            bool isOtherAxis, emFloorType floorType, bool isNewAxis, bool isEdit, ref List<int> oldWidths, ref List<int> oldDepths,
            ref List<int> newGridWidths, ref List<int> newGridDepths, ref string W_TagDirection, ref string D_TagDirection)
        {
            // Defaults for the first axis number and first axis letter; only the dialog path
            // replaces them, so a run without the dialog always numbers from 1 and A.
            int sWcodeStart = 1;
            char sHcodeStart = 'A';

            //轴网的类型变更开间进深的布置位置
            if (floorType == emFloorType.轴网)
            {
                // floorType is passed by value, so this remap only affects this call. Because 柱定位
                // differs from 柱中心定位, a 轴网 layout still gets column outlines further down.
                floorType = emFloorType.柱定位;
            }

            // These defaults reach the caller through ref and decide which branches draw the X and
            // Y tags below.
            if (string.IsNullOrEmpty(W_TagDirection)) W_TagDirection = "Bottom";
            if (string.IsNullOrEmpty(D_TagDirection)) D_TagDirection = "Left";

            var guid16 = Utilities.GuidTo16String().ToUpper();

            // An empty name gets the configured prefix plus the upper-cased string from
            // Utilities.GuidTo16String. The X and Y block names are always derived from the final
            // grid name.
            if (string.IsNullOrEmpty(blockName)) blockName = ConfigHelper.Config.Settings.AxisSettings.blockname + guid16;
            var blockNameX = blockName + "_X";
            var blockNameY = blockName + "_Y";

            //初始化
            var doc = BaseTools.ActiveDocument; //模型图形
            var ed = BaseTools.ActiveEditor;//模型编辑器
            var db = BaseTools.CADDB;//CAD数据库

            #region 获取开间进深数据

            var widths = new List<int>();
            var depths = new List<int>();
            // Saved widths and depths are read only when axis data exists and this is not an extra
            // axis. Finding them forces isNewAxis to false, so the dialog then opens only when
            // isEdit is set.
            var axisDataId = GetAxisData(trans);
            if (axisDataId != ObjectId.Null)
            {
                if (!isOtherAxis)
                {
                    var axis = (AxisAttr)PropertyTools.GetProperty(axisDataId, trans);
                    if (axis.Widths != null) widths = axis.Widths;
                    if (axis.Depths != null) depths = axis.Depths;
                    isNewAxis = false;
                }
            }

            // The saved values are appended to whatever oldWidths already holds. A list the caller
            // passes in non-empty therefore grows, and oldWidths stays as passed (possibly null)
            // when nothing is saved.
            if (widths != null && widths.Count > 0)
            {
                if (oldWidths == null) oldWidths = new List<int>();
                var oldW = new int[widths.Count];
                Array.Copy(widths.ToArray(), oldW, widths.Count);
                oldWidths.AddRange(oldW);
            }

            if (depths != null && depths.Count > 0)
            {
                if (oldDepths == null) oldDepths = new List<int>();
                var oldD = new int[depths.Count];
                Array.Copy(depths.ToArray(), oldD, depths.Count);
                oldDepths.AddRange(oldD);
            }

            #endregion 获取开间进深数据

            #region 编辑开间进深

            // The dialog starts from the saved bays, or from empty lists when there is no saved
            // data or isOtherAxis is set. On OK its values replace the ref outputs and the local
            // numbering starts.
            if (isNewAxis || isEdit)
            {
                var frmGrid = new FrmGrid(widths, depths, pillarWidth, isSteelStructure, W_TagDirection, D_TagDirection);
                var dResult = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(frmGrid);
                // The results are plain fields of the form and stay readable once it is disposed.
                frmGrid.Dispose();
                // A cancelled dialog returns null before anything is written to the drawing or the
                // dictionary. Callers must check for null, although oldWidths and oldDepths may
                // already have been appended to.
                if (dResult != DialogResult.OK)
                    return null;
                newGridWidths = frmGrid.GridWidths.ToList();
                newGridDepths = frmGrid.GridDepths.ToList();
                pillarWidth = frmGrid.PillarWidth;
                isSteelStructure = frmGrid.IsSteel;
                sWcodeStart = frmGrid.wcode_start;
                sHcodeStart = frmGrid.hcode_start;
                W_TagDirection = frmGrid.W_TagDirection;
                D_TagDirection = frmGrid.D_TagDirection;
            }
            else
            {
                // Without the dialog, the caller's lists are kept only when both are supplied;
                // otherwise both fall back to the saved lists, which are empty when no axis data
                // was read.
                if (newGridWidths == null || newGridDepths == null)
                {
                    newGridWidths = widths;
                    newGridDepths = depths;
                }
            }

            #endregion 编辑开间进深

            #region 保存开间进深

            // Each bay is stored as one Int32 typed value in list order, so the order of the saved
            // values matches the order of the bays.
            var pWidths = new TypedValueList();
            foreach (var gridWidth in newGridWidths)
            {
                pWidths.Add(DxfCode.Int32, gridWidth);
            }
            // An extra axis never overwrites the shared GridInfo entries, even though its lists
            // are still converted.
            if (!isOtherAxis) NamedDictTools.AddOrUpdateValues("GridInfo", "GridWidths", pWidths);

            var pDepths = new TypedValueList();
            foreach (var gridDepth in newGridDepths)
            {
                pDepths.Add(DxfCode.Int32, gridDepth);
            }
            if (!isOtherAxis) NamedDictTools.AddOrUpdateValues("GridInfo", "GridDepths", pDepths);

            #endregion 保存开间进深

            #region 添加线型及文字样式

            // The layers, the CENTER2 line type and the text styles must exist before entities
            // that name them are added to the blocks.
            LayerTools.InitialLayer(BaseTools.ActiveDocument);
            LineTypeTools.AddLineType(BaseTools.CADDB, "CENTER2");
            LineTypeTools.LoadLineType(BaseTools.CADDB, "CENTER2");

            // The table is opened for read and upgraded only when a record has to be added. It is
            // downgraded again after each add, which is why each add checks IsWriteEnabled first.
            var textStyleTable = (TextStyleTable)db.TextStyleTableId.GetObject(OpenMode.ForRead);
            if (!textStyleTable.Has("DIM_FONT"))
            {
                // A TextSize of 0 leaves the height to each text or dimension, and an XScale of
                // 0.7 narrows the characters. An existing DIM_FONT style is left as it is.
                var ts = new TextStyleTableRecord
                {
                    Name = "DIM_FONT",
                    FileName = "simplex.shx",
                    BigFontFileName = "gbcbig.shx",
                    TextSize = 0,
                    XScale = 0.7
                };
                if (!textStyleTable.IsWriteEnabled) textStyleTable.UpgradeOpen();
                textStyleTable.Add(ts);
                db.TransactionManager.AddNewlyCreatedDBObject(ts, true);
                textStyleTable.DowngradeOpen();
            }
            if (!textStyleTable.Has("COMPLEX"))
            {
                var ts = new TextStyleTableRecord
                {
                    Name = "COMPLEX",
                    FileName = "complex.shx",
                    TextSize = 0,
                    XScale = 1
                };
                if (!textStyleTable.IsWriteEnabled) textStyleTable.UpgradeOpen();
                textStyleTable.Add(ts);
                db.TransactionManager.AddNewlyCreatedDBObject(ts, true);
                textStyleTable.DowngradeOpen();
            }

            #endregion 添加线型及文字样式

            #region 创建标注样式

            // DIM_FONT is guaranteed to exist at this point because of the block above. Its id
            // becomes the dimension text style.
            var textStyleID = textStyleTable["DIM_FONT"];

            var blockTable = (BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead);
            // The _ArchTick block is a single diagonal stroke from (-0.5,-0.5) to (0.5,0.5) with a
            // width of 0.15. DIMN150 uses it as the arrowhead, so it must be created before the
            // style.
            if (!blockTable.Has("_ArchTick"))
            {
                var symTableRec = new BlockTableRecord
                {
                    Name = "_ArchTick"
                };
                var tick = new Polyline();
                tick.ConstantWidth = 0.15;
                tick.AddVertexAt(0, new Point2d(-0.5, -0.5), 0, 0.15, 0.15);
                tick.AddVertexAt(1, new Point2d(0.5, 0.5), 0, 0.15, 0.15);
                tick.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                symTableRec.AppendEntity(tick);
                if (!blockTable.IsWriteEnabled) blockTable.UpgradeOpen();
                blockTable.Add(symTableRec);
                db.TransactionManager.AddNewlyCreatedDBObject(symTableRec, true);
                blockTable.DowngradeOpen();
            }

            var dimStyleTable = (DimStyleTable)db.DimStyleTableId.GetObject(OpenMode.ForRead);
            // The style is created only when missing. If a drawing already has a DIMN150, its own
            // settings win over these values. DIMSCALE 1.5 multiplies the size settings, so a text
            // height of 300 draws at 450 units.
            if (!dimStyleTable.Has("DIMN150"))
            {
                var dimTableRec = new DimStyleTableRecord
                {
                    Name = "DIMN150",
                    Dimtxsty = textStyleID,
                    Dimclrt = Color.FromColorIndex(ColorMethod.ByLayer, 256),
                    Dimblk = ((BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead))["_ArchTick"],
                    Dimtih = false,
                    Dimtad = 1,
                    Dimtxt = 300,
                    Dimgap = 150,
                    Dimscale = 1.5,
                    Dimasz = 100,
                    Dimexe = 250,
                    Dimexo = 300,
                    Dimdec = 0
                };

                if (!dimStyleTable.IsWriteEnabled) dimStyleTable.UpgradeOpen();
                dimStyleTable.Add(dimTableRec);
                db.TransactionManager.AddNewlyCreatedDBObject(dimTableRec, true);
                dimStyleTable.DowngradeOpen();
            }

            // Every dimension in the X and Y blocks uses this style id.
            var dimID = dimStyleTable["DIMN150"];

            #endregion 创建标注样式

            #region 创建轴线网格

            // The axis positions are running sums that start at 0. For example, widths [3600,
            // 4200] give X = {0, 3600, 7800}, so there is one more axis than there are bays. Empty
            // input leaves a single axis at 0.
            var X = new List<int> { 0 };
            var Y = new List<int> { 0 };

            foreach (var grid in newGridWidths)
            {
                X.Add(X.Last() + grid);
            }
            foreach (var grid in newGridDepths)
            {
                Y.Add(Y.Last() + grid);
            }

            #region 创建网格

            BlockTableRecord symTableRecG = null;

            #region 轴线数据

            // The totals equal X.Last() and Y.Last(). They make each axis line overshoot the grid
            // by 1200 at both ends.
            int width = newGridWidths.Sum();
            int depth = newGridDepths.Sum();

            // The grid block is named exactly blockName, and the two tag blocks use the "_X" and
            // "_Y" suffixes.
            symTableRecG = new BlockTableRecord
            {
                Name = blockName
            };

            //X方向网格线
            foreach (int xx in X)
            {
                // The line at a given x runs from y = -1200 to y = depth + 1200. With depths
                // summing to 6000 it spans -1200 to 7200.
                var line = new Line
                {
                    StartPoint = new Point3d(xx, -1200, 0),
                    EndPoint = new Point3d(xx, depth + 1200, 0),
                    Layer = "轴网_轴线",
                    Color = Color.FromColorIndex(ColorMethod.ByLayer, 256)
                };
                symTableRecG.AppendEntity(line);
            }

            //Y方向网格线
            foreach (int yy in Y)
            {
                var line = new Line
                {
                    StartPoint = new Point3d(-1200, yy, 0),
                    EndPoint = new Point3d(width + 1200, yy, 0),
                    Layer = "轴网_轴线",
                    Color = Color.FromColorIndex(ColorMethod.ByLayer, 256)
                };
                symTableRecG.AppendEntity(line);
            }
            #endregion 轴线数据

            #region 布置柱子

            // A 柱中心定位 layout gets axis lines only. Every other layout gets one outline at each X/Y
            // intersection.
            if (floorType != emFloorType.柱中心定位)
            {
                // yz is the half column width: 400 gives a square from -200 to +200 around each
                // intersection.
                var yz = pillarWidth / 2;

                //钢结构预埋板位置
                if (isSteelStructure)
                {
                    var flangeHalfHeight = 30.0;//钢柱法兰半高
                    var plateFlangeGap = 30.0;//预埋板与钢柱法兰间距
                    // A bulge is the tangent of a quarter of the arc's included angle, so tan(π/8)
                    // draws a 90° arc. The negative values used later reverse the arc's direction.
                    var bulge = Math.Tan(Math.PI / 8);
                    var topSquareSize = 400.0; //顶部正方长宽度
                    // The plate is the column width plus 400, centred on the intersection. A width
                    // of 400 gives plateHalfSide = 400, which is an 800 × 800 square.
                    var plateHalfSide = (pillarWidth + topSquareSize) / 2;

                    // A 墙体中心 steel layout gets only the plate squares and no flange outline.
                    if (floorType == emFloorType.墙体中心)
                    {
                        foreach (int yy in Y)//四边位置线
                        {
                            foreach (int xx in X)
                            {
                                var polyline = new Polyline();
                                //绘制四边形
                                polyline.AddVertexAt(0, new Point2d(xx - plateHalfSide, yy + plateHalfSide), 0, 0, 0);
                                polyline.AddVertexAt(1, new Point2d(xx + plateHalfSide, yy + plateHalfSide), 0, 0, 0);
                                polyline.AddVertexAt(2, new Point2d(xx + plateHalfSide, yy - plateHalfSide), 0, 0, 0);
                                polyline.AddVertexAt(3, new Point2d(xx - plateHalfSide, yy - plateHalfSide), 0, 0, 0);
                                polyline.Closed = true;
                                polyline.ColorIndex = 255;
                                symTableRecG.AppendEntity(polyline);
                            }
                        }
                    }
                    else
                    {
                        // 柱外侧布置 draws the plates and then the flanges below. Any other steel
                        // layout type draws only the flanges.
                        if (floorType == emFloorType.柱外侧布置)
                        {
                            foreach (int yy in Y)//四边位置线
                            {
                                foreach (int xx in X)
                                {
                                    var polyline = new Polyline();
                                    //绘制四边形
                                    polyline.AddVertexAt(0, new Point2d(xx - plateHalfSide, yy + plateHalfSide), 0, 0, 0);
                                    polyline.AddVertexAt(1, new Point2d(xx + plateHalfSide, yy + plateHalfSide), 0, 0, 0);
                                    polyline.AddVertexAt(2, new Point2d(xx + plateHalfSide, yy - plateHalfSide), 0, 0, 0);
                                    polyline.AddVertexAt(3, new Point2d(xx - plateHalfSide, yy - plateHalfSide), 0, 0, 0);
                                    polyline.Closed = true;
                                    polyline.ColorIndex = 255;
                                    symTableRecG.AppendEntity(polyline);
                                }
                            }
                        }

                        #region 绘制钢柱法兰

                        // These are relative steps from the column's top-left corner: 15 steps
                        // give vertices 0 to 15. Traced with width 400 at (0,0), vertex 0 is
                        // (-200,200), vertex 1 is (200,200), vertex 8 is (200,-200) and vertex 9
                        // is (-200,-200).
                        var VertexPoint = new List<Vector2d>();
                        // These are the flange leg lengths. For a column width of 400 they give
                        // flangeLegX = (400-30)/2 - 60 = 125 and flangeLegY = 400 - 60 - 60 = 280.
                        var flangeLegX = (pillarWidth - flangeHalfHeight) / 2 - plateFlangeGap * 2;
                        var flangeLegY = pillarWidth - flangeHalfHeight * 2 - plateFlangeGap * 2;

                        VertexPoint.Add(new Vector2d(pillarWidth, 0));
                        VertexPoint.Add(new Vector2d(-plateFlangeGap, -flangeHalfHeight));
                        VertexPoint.Add(new Vector2d(-flangeLegX, 0));
                        VertexPoint.Add(new Vector2d(-plateFlangeGap, -plateFlangeGap));
                        VertexPoint.Add(new Vector2d(0, -flangeLegY));
                        VertexPoint.Add(new Vector2d(plateFlangeGap, -plateFlangeGap));
                        VertexPoint.Add(new Vector2d(flangeLegX, 0));
                        VertexPoint.Add(new Vector2d(plateFlangeGap, -flangeHalfHeight));
                        VertexPoint.Add(new Vector2d(-pillarWidth, 0));
                        VertexPoint.Add(new Vector2d(plateFlangeGap, flangeHalfHeight));
                        VertexPoint.Add(new Vector2d(flangeLegX, 0));
                        VertexPoint.Add(new Vector2d(plateFlangeGap, plateFlangeGap));
                        VertexPoint.Add(new Vector2d(0, flangeLegY));
                        VertexPoint.Add(new Vector2d(-plateFlangeGap, plateFlangeGap));
                        VertexPoint.Add(new Vector2d(-flangeLegX, 0));

                        // The same step list is replayed at every intersection. Only the start
                        // point moves, so every flange outline has the same shape.
                        foreach (int yy in Y)//四边位置线
                        {
                            foreach (int xx in X)
                            {
                                Polyline pPLine = new Polyline();

                                var point = new Point2d(xx - yz, yy + yz);
                                var i = 0;
                                pPLine.AddVertexAt(i, point, 0, 0, 0);

                                foreach (var v in VertexPoint)
                                {
                                    i = i + 1;
                                    point = point + v;
                                    pPLine.AddVertexAt(i, point, 0, 0, 0);
                                }

                                pPLine.Closed = true;
                                pPLine.ColorIndex = 255;

                                //设置凸度值
                                pPLine.SetBulgeAt(3, bulge);
                                pPLine.SetBulgeAt(5, bulge);
                                pPLine.SetBulgeAt(11, bulge);
                                pPLine.SetBulgeAt(13, bulge);
                                pPLine.SetBulgeAt(1, -bulge);
                                pPLine.SetBulgeAt(7, -bulge);
                                pPLine.SetBulgeAt(9, -bulge);
                                pPLine.SetBulgeAt(15, -bulge);

                                symTableRecG.AppendEntity(pPLine);
                            }
                        }

                        #endregion 绘制钢柱法兰
                    }
                }
                else
                {
                    // Non-steel columns are plain squares of the column width. Vertices run
                    // clockwise from the top-left corner.
                    foreach (int yy in Y)//四边位置线
                    {
                        foreach (int xx in X)
                        {
                            var polyline = new Polyline();
                            //绘制四边形
                            polyline.AddVertexAt(0, new Point2d(xx - yz, yy + yz), 0, 0, 0);
                            polyline.AddVertexAt(1, new Point2d(xx + yz, yy + yz), 0, 0, 0);
                            polyline.AddVertexAt(2, new Point2d(xx + yz, yy - yz), 0, 0, 0);
                            polyline.AddVertexAt(3, new Point2d(xx - yz, yy - yz), 0, 0, 0);
                            polyline.Closed = true;
                            polyline.ColorIndex = 255;
                            symTableRecG.AppendEntity(polyline);
                        }
                    }
                }
            }

            #endregion 布置柱子

            // The grid block is added only after all its entities are appended.
            // AddNewlyCreatedDBObject ties it to the transaction, so it is kept or discarded with
            // that transaction.
            if (!blockTable.IsWriteEnabled) blockTable.UpgradeOpen();
            blockTable.Add(symTableRecG);
            db.TransactionManager.AddNewlyCreatedDBObject(symTableRecG, true);
            blockTable.DowngradeOpen();

            //轴号
            var symTableRecX = new BlockTableRecord
            {
                Name = blockNameX
            };

            #region X方向轴号
            // Only "Bottom" and "Top" draw anything. Any other value leaves this block empty, but
            // it is still added to the table below.
            if (W_TagDirection == "Bottom")
            {
                #region 添加标注

                // One dimension is drawn per bay between neighbouring axes. The extension points
                // sit at the axis line ends (y = -1200), and the dimension line sits 1250 lower at
                // y = -2450.
                for (int xi = 0; xi < X.Count - 1; xi++)
                {
                    AlignedDimension Dim = new AlignedDimension
                    {
                        XLine1Point = new Point3d(X[xi], -1200, 0),
                        XLine2Point = new Point3d(X[xi + 1], -1200, 0)
                    };
                    Dim.DimLinePoint = new Point3d((Dim.XLine1Point.X + Dim.XLine2Point.X) / 2, Dim.XLine1Point.Y - 1250, 0);
                    Dim.DimensionStyle = dimID;
                    Dim.Layer = "轴网_标注";
                    symTableRecX.AppendEntity(Dim);
                }
                {
                    // The overall dimension spans the first to the last axis at y = -3700, clear
                    // of the per-bay row. With a single axis it measures zero.
                    AlignedDimension Dim = new AlignedDimension
                    {
                        XLine1Point = new Point3d(X.First(), -1200, 0),
                        XLine2Point = new Point3d(X.Last(), -1200, 0)
                    };
                    Dim.DimLinePoint = new Point3d((Dim.XLine1Point.X + Dim.XLine2Point.X) / 2, Dim.XLine1Point.Y - 2500, 0);
                    Dim.DimensionStyle = dimID;
                    Dim.Layer = "轴网_标注";
                    symTableRecX.AppendEntity(Dim);
                }
                #endregion 添加标注

                #region 添加轴号

                {
                    // Numbers count up from sWcodeStart, one per axis, left to right. Three axes
                    // with the default start give 1, 2 and 3.
                    int Val = sWcodeStart;
                    foreach (int xx in X)
                    {
                        // The leader stops at -5200, and the circle centred at -5800 with radius
                        // 600 has its top exactly there, so the leader meets the bubble.
                        Line line = new Line
                        {
                            StartPoint = new Point3d(xx, -1650, 0),
                            EndPoint = new Point3d(xx, -5200, 0),
                            Layer = "轴网_标注",
                            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256)
                        };
                        symTableRecX.AppendEntity(line);

                        Circle circ = new Circle
                        {
                            Center = new Point3d(xx, -5800, 0),
                            Radius = 600,
                            Layer = "轴网_标注",
                            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256)
                        };
                        symTableRecX.AppendEntity(circ);

                        // Text centred and middle-aligned at the circle centre sits inside the
                        // bubble. The 600 text height equals the radius.
                        DBText acText = new DBText
                        {
                            HorizontalMode = TextHorizontalMode.TextCenter,
                            VerticalMode = TextVerticalMode.TextVerticalMid,
                            AlignmentPoint = new Point3d(xx, -5800, 0)
                        };
                        if (!string.IsNullOrEmpty(Val.ToString())) acText.TextString = Val.ToString();
                        Val = Val + 1;
                        // COMPLEX was ensured earlier in this method, so the indexer finds it.
                        CompatibilityTools.SetTextStyle(acText, textStyleTable["COMPLEX"]);
                        acText.Height = 600;
                        acText.Layer = "轴网_标注";
                        acText.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                        symTableRecX.AppendEntity(acText);
                    }
                }

                #endregion 添加轴号
            }
            else if (W_TagDirection == "Top")
            {
                #region 添加标注

                // This mirrors the bottom layout above the grid. Each offset is measured up from
                // Y.Last() instead of down from 0.
                for (int xi = 0; xi < X.Count - 1; xi++)
                {
                    AlignedDimension Dim = new AlignedDimension
                    {
                        XLine1Point = new Point3d(X[xi], Y.Last() + 1200, 0),
                        XLine2Point = new Point3d(X[xi + 1], Y.Last() + 1200, 0)
                    };
                    Dim.DimLinePoint = new Point3d((Dim.XLine1Point.X + Dim.XLine2Point.X) / 2, Dim.XLine1Point.Y + 1250, 0);
                    Dim.DimensionStyle = dimID;
                    Dim.Layer = "轴网_标注";
                    symTableRecX.AppendEntity(Dim);
                }
                {
                    AlignedDimension Dim = new AlignedDimension
                    {
                        XLine1Point = new Point3d(X.First(), Y.Last() + 1200, 0),
                        XLine2Point = new Point3d(X.Last(), Y.Last() + 1200, 0)
                    };
                    Dim.DimLinePoint = new Point3d((Dim.XLine1Point.X + Dim.XLine2Point.X) / 2, Dim.XLine1Point.Y + 2500, 0);
                    Dim.DimensionStyle = dimID;
                    Dim.Layer = "轴网_标注";
                    symTableRecX.AppendEntity(Dim);
                }
                #endregion 添加标注

                #region 添加轴号

                {
                    // The numbering is the same as in the bottom case, so the chosen side does not
                    // change which number an axis gets.
                    int Val = sWcodeStart;
                    foreach (int xx in X)
                    {
                        Line line = new Line
                        {
                            StartPoint = new Point3d(xx, Y.Last() + 1650, 0),
                            EndPoint = new Point3d(xx, Y.Last() + 5200, 0),
                            Layer = "轴网_标注",
                            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256)
                        };
                        symTableRecX.AppendEntity(line);

                        Circle circ = new Circle
                        {
                            Center = new Point3d(xx, Y.Last() + 5800, 0),
                            Radius = 600,
                            Layer = "轴网_标注",
                            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256)
                        };
                        symTableRecX.AppendEntity(circ);

                        DBText acText = new DBText
                        {
                            HorizontalMode = TextHorizontalMode.TextCenter,
                            VerticalMode = TextVerticalMode.TextVerticalMid,
                            AlignmentPoint = new Point3d(xx, Y.Last() + 5800, 0)
                        };
                        if (!string.IsNullOrEmpty(Val.ToString())) acText.TextString = Val.ToString();
                        Val = Val + 1;
                        CompatibilityTools.SetTextStyle(acText, textStyleTable["COMPLEX"]);
                        acText.Height = 600;
                        acText.Layer = "轴网_标注";
                        acText.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                        symTableRecX.AppendEntity(acText);
                    }
                }
                #endregion 添加轴号
            }
            #endregion X方向轴号

            // The X block is registered in the same transaction, with the same upgrade, add and
            // downgrade steps as the grid block.
            if (!blockTable.IsWriteEnabled) blockTable.UpgradeOpen();
            blockTable.Add(symTableRecX);
            db.TransactionManager.AddNewlyCreatedDBObject(symTableRecX, true);
            blockTable.DowngradeOpen();

            //轴号Y
            var symTableRecY = new BlockTableRecord
            {
                Name = blockNameY
            };

            #region Y方向轴号

            // Only "Left" and "Right" draw anything. Any other value leaves this block empty, but
            // it is still added below.
            if (D_TagDirection == "Left")
            {
                #region 添加标注

                // Per-bay vertical dimensions sit at x = -1200 - 1250 = -2450, and the overall
                // dimension sits at x = -3700.
                for (int yi = 0; yi < Y.Count - 1; yi++)
                {
                    AlignedDimension Dim = new AlignedDimension
                    {
                        XLine1Point = new Point3d(-1200, Y[yi], 0),
                        XLine2Point = new Point3d(-1200, Y[yi + 1], 0)
                    };
                    Dim.DimLinePoint = new Point3d(Dim.XLine1Point.X - 1250, (Dim.XLine1Point.Y + Dim.XLine2Point.Y) / 2, 0);
                    Dim.DimensionStyle = dimID;
                    Dim.Layer = "轴网_标注";
                    symTableRecY.AppendEntity(Dim);
                }
                {
                AlignedDimension Dim = new AlignedDimension
                {
                    XLine1Point = new Point3d(-1200, Y.First(), 0),
                    XLine2Point = new Point3d(-1200, Y.Last(), 0)
                };
                Dim.DimLinePoint = new Point3d(Dim.XLine1Point.X - 2500, (Dim.XLine1Point.Y + Dim.XLine2Point.Y) / 2, 0);
                Dim.DimensionStyle = dimID;
                Dim.Layer = "轴网_标注";
                symTableRecY.AppendEntity(Dim);
                }
                #endregion 添加标注

                #region 添加轴号

                {
                    // Letters advance by char code from sHcodeStart, one per horizontal axis,
                    // bottom to top. Three axes with the default start give A, B and C.
                    char hCode = sHcodeStart;
                    foreach (int yy in Y)
                    {
                        // The leader runs from x = -1650 to x = -5200, where it meets the bubble
                        // centred at x = -5800 with radius 600.
                        Line line = new Line
                        {
                            StartPoint = new Point3d(-1650, yy, 0),
                            EndPoint = new Point3d(-5200, yy, 0),
                            Layer = "轴网_标注",
                            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256)
                        };
                        symTableRecY.AppendEntity(line);

                        Circle circ = new Circle
                        {
                            Center = new Point3d(-5800, yy, 0),
                            Radius = 600,
                            Layer = "轴网_标注",
                            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256)
                        };
                        symTableRecY.AppendEntity(circ);

                        DBText acText = new DBText
                        {
                            HorizontalMode = TextHorizontalMode.TextCenter,
                            VerticalMode = TextVerticalMode.TextVerticalMid,
                            AlignmentPoint = new Point3d(-5800, yy, 0)
                        };
                        if (!string.IsNullOrEmpty(hCode.ToString())) acText.TextString = hCode.ToString();
                        hCode++;
                        CompatibilityTools.SetTextStyle(acText, textStyleTable["COMPLEX"]);
                        acText.Height = 600;
                        acText.Layer = "轴网_标注";
                        acText.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                        symTableRecY.AppendEntity(acText);
                    }
                }

                #endregion 添加轴号
            }
            else if (D_TagDirection == "Right")
            {
                #region 添加标注

                // This mirrors the left layout on the right side. Each offset is measured from
                // X.Last() + 1200, so the per-bay dimensions sit at X.Last() + 2450.
                for (int yi = 0; yi < Y.Count - 1; yi++)
                {
                    AlignedDimension Dim = new AlignedDimension
                    {
                        XLine1Point = new Point3d(X.Last() + 1200, Y[yi], 0),
                        XLine2Point = new Point3d(X.Last() + 1200, Y[yi + 1], 0)
                    };
                    Dim.DimLinePoint = new Point3d(Dim.XLine1Point.X + 1250, (Dim.XLine1Point.Y + Dim.XLine2Point.Y) / 2, 0);
                    Dim.DimensionStyle = dimID;
                    Dim.Layer = "轴网_标注";
                    symTableRecY.AppendEntity(Dim);
                }
                {
                AlignedDimension Dim = new AlignedDimension
                {
                    XLine1Point = new Point3d(X.Last() + 1200, Y.First(), 0),
                    XLine2Point = new Point3d(X.Last() + 1200, Y.Last(), 0)
                };
                Dim.DimLinePoint = new Point3d(Dim.XLine1Point.X + 2500, (Dim.XLine1Point.Y + Dim.XLine2Point.Y) / 2, 0);
                Dim.DimensionStyle = dimID;
                Dim.Layer = "轴网_标注";
                symTableRecY.AppendEntity(Dim);
                }
                #endregion 添加标注

                #region 添加轴号

                {
                    // The lettering matches the left case, and the bubbles are centred at X.Last()
                    // + 5800.
                    char hCode = sHcodeStart;
                    foreach (int yy in Y)
                    {
                        Line line = new Line
                        {
                            StartPoint = new Point3d(X.Last() + 1650, yy, 0),
                            EndPoint = new Point3d(X.Last() + 5200, yy, 0),
                            Layer = "轴网_标注",
                            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256)
                        };
                        symTableRecY.AppendEntity(line);

                        Circle circ = new Circle
                        {
                            Center = new Point3d(X.Last() + 5800, yy, 0),
                            Radius = 600,
                            Layer = "轴网_标注",
                            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256)
                        };
                        symTableRecY.AppendEntity(circ);

                        DBText acText = new DBText
                        {
                            HorizontalMode = TextHorizontalMode.TextCenter,
                            VerticalMode = TextVerticalMode.TextVerticalMid,
                            AlignmentPoint = new Point3d(X.Last() + 5800, yy, 0)
                        };
                        if (!string.IsNullOrEmpty(hCode.ToString())) acText.TextString = hCode.ToString();
                        hCode++;
                        CompatibilityTools.SetTextStyle(acText, textStyleTable["COMPLEX"]);
                        acText.Height = 600;
                        acText.Layer = "轴网_标注";
                        acText.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                        symTableRecY.AppendEntity(acText);
                    }
                }

                #endregion 添加轴号
            }
            #endregion Y方向轴号

            // The Y block is added last, so all three block records exist in the transaction
            // before the names are returned.
            if (!blockTable.IsWriteEnabled) blockTable.UpgradeOpen();
            blockTable.Add(symTableRecY);
            db.TransactionManager.AddNewlyCreatedDBObject(symTableRecY, true);
            blockTable.DowngradeOpen();

            #endregion 创建网格

            #endregion 创建轴线网格

            // The order is fixed: index 0 is the grid block, 1 the X tag block and 2 the Y tag
            // block.
            var ret = new List<string>();
            ret.Add(blockName);
            ret.Add(blockNameX);
            ret.Add(blockNameY);
            return ret;
        }
    }
}
