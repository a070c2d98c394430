/*
 * Builds an axis grid as block definitions inside the caller's transaction and returns the block
 * names. DrawMainAxis first sorts the depths and turns the bay widths into running X positions. It
 * then makes sure a linetype, two text styles, a tick arrow block and a dimension style exist,
 * because the entities built later refer to them by name or id. Next it creates up to three
 * blocks: the axis lines with floor lines and a title; the bay dimensions with numbered bubbles
 * below or above; and the level dimensions with elevation marks to the right or left. Each symbol
 * table is opened for read, upgraded to write only while a record is added, and then downgraded
 * again.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using System.Windows;
using System.Data;
using FSCommon;


namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 绘制轴网工具
    /// </summary>
    public partial class AxisDrawingTools: MakeDrawingBase
    {
        /// <summary>
        /// 绘制轴网
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="widths"></param>
        /// <param name="depths">规定Y坐标从小到大</param>
        /// <param name="isSteel"></param>
        /// <param name="name"></param>
        /// <param name="titleStr"></param>
        /// <param name="wDirection">开间标号方向（Bottom/Top）</param>
        /// <param name="hDirection">进深标号方向（Right/Left）</param>
        /// <returns></returns>
        private static List<string> DrawMainAxis(Transaction transaction, List<int> widths, List<double> depths, bool isSteel, string name, string titleStr, string wDirection, string hDirection)
        {
            // Every table lookup and new block goes into this database through the transaction
            // passed in. Committing that transaction is left to the caller.
            Database targetDatabase = BaseTools.CADDB;

            #region 排序
            // List.Sort works in place, so the caller's list is also ascending afterwards. The
            // code below relies on First() and Last() being the lowest and highest levels. Sorting
            // also puts duplicate depths next to each other, which lets the level-dimension loops
            // skip them.
            depths.Sort();
            #endregion

            #region 处理数据
            // This is the same value as widthPoints.Last(). The right-hand level annotations are
            // offset from it.
            int sumWidths = widths.Sum();
            //2.每个坐标点
            List<int> widthPoints = new List<int>() { 0 };
            // These are running totals, one X per axis line. For example, widths {3600, 4200} give
            // widthPoints {0, 3600, 7800}. There is always one more point than there are widths,
            // and an empty widths list leaves just {0}.
            foreach (var wid in widths)
            {
                widthPoints.Add(widthPoints.Last() + wid);
            }
            #endregion

            // This runs before any entity is created, so the layer setup is already in place when
            // the 轴网_ layer names are assigned below.
            LayerTools.InitialLayer(BaseTools.ActiveDocument);
            #region 初始化线型

            LinetypeTable linetypeTable = (LinetypeTable)targetDatabase.LinetypeTableId.GetObject(
                OpenMode.ForRead);
            // CENTER2 is loaded from acad.lin only when the drawing lacks it. The lines drawn in
            // this method set no linetype of their own, so they take their layer's linetype.
            if (!linetypeTable.Has("CENTER2"))
            {
                targetDatabase.LoadLineTypeFile("CENTER2", "acad.lin");
                //获取ItemLTE
                LinetypeTableRecord item = (LinetypeTableRecord)transaction.GetObject(linetypeTable["CENTER2"], OpenMode.ForWrite);
            }
            #endregion

            #region 初始化标注文字字体 DIM_FONT Simplex+gbcbig COMPLEX complex
            // Both text styles are created with TextSize 0, which leaves the height unfixed. Each
            // DBText's own Height (800, 600 or 350) is therefore the height that shows.
            TextStyleTable textStyleTable = (TextStyleTable)targetDatabase.TextStyleTableId.GetObject(OpenMode.ForRead);

            if (!textStyleTable.Has("DIM_FONT"))
            {
                TextStyleTableRecord newTextStyle = new TextStyleTableRecord();
                newTextStyle.Name = "DIM_FONT";
                newTextStyle.FileName = "simplex.shx";
                newTextStyle.BigFontFileName = "gbcbig.shx";
                newTextStyle.TextSize = 0;
                // An XScale of 0.7 narrows the simplex characters to 70% of their normal width.
                // gbcbig.shx supplies the big-font glyphs for text in this style.
                newTextStyle.XScale = 0.7;

                // The table was opened for read. It is upgraded only around the Add and downgraded
                // straight after, and the same pattern repeats for the block and dimension style
                // tables.
                if (!textStyleTable.IsWriteEnabled) textStyleTable.UpgradeOpen();
                textStyleTable.Add(newTextStyle);
                // A record that has just been added to a table must also be registered with the
                // transaction so that the transaction manages it.
                targetDatabase.TransactionManager.AddNewlyCreatedDBObject(newTextStyle, true);
                textStyleTable.DowngradeOpen();
            }
            if (!textStyleTable.Has("COMPLEX"))
            {
                TextStyleTableRecord newTextStyle = new TextStyleTableRecord();
                newTextStyle.Name = "COMPLEX";
                newTextStyle.FileName = "complex.shx";
                newTextStyle.TextSize = 0;
                newTextStyle.XScale = 1;

                if (!textStyleTable.IsWriteEnabled) textStyleTable.UpgradeOpen();
                textStyleTable.Add(newTextStyle);
                targetDatabase.TransactionManager.AddNewlyCreatedDBObject(newTextStyle, true);
                textStyleTable.DowngradeOpen();
            }

            // The id is read after the creation step, so it is valid whether DIM_FONT already
            // existed or was just made. The dimension style below uses it.
            ObjectId DIM_FONT_ID = textStyleTable["DIM_FONT"];
            #endregion

            #region 初始化标注箭头块
            BlockTable blockTable = (BlockTable)targetDatabase.BlockTableId.GetObject(OpenMode.ForRead);

            // The tick is a unit-sized diagonal from (-0.5,-0.5) to (0.5,0.5), so the dimension's
            // arrow size sets its real size. With Dimasz 100 and Dimscale 1.5 it spans 150 units.
            if (!blockTable.Has("_ArchTick"))
            {
                BlockTableRecord blockTableRecord = new BlockTableRecord();
                blockTableRecord.Name = "_ArchTick";

                Polyline polyLine = new Polyline();
                polyLine.ConstantWidth = 0.15;
                polyLine.AddVertexAt(0, new Point2d(-0.5, -0.5), 0, 0.15, 0.15);
                polyLine.AddVertexAt(1, new Point2d(0.5, 0.5), 0, 0.15, 0.15);
                // ByBlock colour lets each tick take the colour of the dimension that draws it.
                polyLine.Color = Color.FromColorIndex(ColorMethod.ByBlock, 0);
                blockTableRecord.AppendEntity(polyLine);

                if (!blockTable.IsWriteEnabled) blockTable.UpgradeOpen();
                blockTable.Add(blockTableRecord);
                targetDatabase.TransactionManager.AddNewlyCreatedDBObject(blockTableRecord, true);
                blockTable.DowngradeOpen();
            }
            #endregion

            #region 初始化标注样式
            DimStyleTable dimStyleTable = (DimStyleTable)targetDatabase.DimStyleTableId.GetObject(OpenMode.ForRead);

            // DIMN150 is created only when it is missing. A drawing that already has a style with
            // this name keeps its existing settings, so changing the values below does not affect
            // such drawings.
            if (!dimStyleTable.Has("DIMN150"))
            {
                DimStyleTableRecord dimStyleTableRecord = new DimStyleTableRecord();
                dimStyleTableRecord.Name = "DIMN150";
                dimStyleTableRecord.Dimtxsty = DIM_FONT_ID;
                dimStyleTableRecord.Dimclrt = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                dimStyleTableRecord.Dimblk = ((BlockTable)targetDatabase.BlockTableId.GetObject(OpenMode.ForRead))["_ArchTick"];
                // Dimtad 1 puts the text above the dimension line, and Dimtih false keeps text
                // inside the extension lines aligned with the line.
                dimStyleTableRecord.Dimtih = false;
                dimStyleTableRecord.Dimtad = 1;
                dimStyleTableRecord.Dimtxt = 300;
                dimStyleTableRecord.Dimgap = 150;
                dimStyleTableRecord.Dimscale = 1.5;
                dimStyleTableRecord.Dimasz = 100;
                dimStyleTableRecord.Dimexe = 250;
                dimStyleTableRecord.Dimexo = 300;
                // Zero decimal places, so measured lengths show as whole numbers.
                dimStyleTableRecord.Dimdec = 0;

                if (!dimStyleTable.IsWriteEnabled) dimStyleTable.UpgradeOpen();
                dimStyleTable.Add(dimStyleTableRecord);
                targetDatabase.TransactionManager.AddNewlyCreatedDBObject(dimStyleTableRecord, true);
                dimStyleTable.DowngradeOpen();
            }

            ObjectId DIMN150_ID = dimStyleTable["DIMN150"];
            #endregion

            #region 主轴网
            #region 绘制块
            List<string> blockNames = new List<string>();
            //主轴网
            BlockTableRecord mainAxis = new BlockTableRecord();
            // The caller's name is used for the axis block, and the companion blocks add _X and _Y
            // to it. blockNames collects the names in the order the blocks are created.
            mainAxis.Name = name;
            blockNames.Add(mainAxis.Name);

            //绘制房间 绘制线 & 绘制墙   注意块记得赋名称
            MakeFloorLines(transaction, mainAxis, emEntityStyle.Axis,
                isSteel, GetWidths(transaction).Select(x => (double)x).ToList(), GetDepths(transaction).Select(x => (double)x).ToList(), depths, new Point3d(0, 0, 0));

            //竖向轴网 绘制线
            foreach (int w in widthPoints)
            {
                // Each axis line runs from 2700 below the lowest depth up to the highest depth.
                // The bottom bay dimensions start from that same lower Y.
                Line line = new Line();
                line.StartPoint = new Point3d(w, depths.First() - 2700, 0);
                line.EndPoint = new Point3d(w, depths.Last(), 0);
                line.Layer = "轴网_轴线";
                line.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                mainAxis.AppendEntity(line);
            }
            //竖向轴网 文字
            DBText titleDBT = new DBText();
            titleDBT.HorizontalMode = TextHorizontalMode.TextCenter;
            titleDBT.VerticalMode = TextVerticalMode.TextVerticalMid;
            // The title is centred under the grid, 9000 below the lowest depth, whichever
            // wDirection is chosen. widthPoints.Last() / 2 is integer division, so an overall
            // width of 7801 centres at 3900.
            titleDBT.AlignmentPoint = new Point3d(widthPoints.Last() / 2, depths.First() - 9000, 0);
            // A null or empty title leaves TextString at its default.
            if (!string.IsNullOrEmpty(titleStr)) titleDBT.TextString = titleStr;
            CompatibilityTools.SetTextStyle(titleDBT, textStyleTable["COMPLEX"]);
            titleDBT.Height = 800;
            titleDBT.Layer = "轴网_标注";
            // Colour index 1 is fixed here, unlike the ByLayer colour used by every other entity
            // in this method.
            titleDBT.Color = Color.FromColorIndex(ColorMethod.ByColor, 1);
            mainAxis.AppendEntity(titleDBT);
            // The axis block is added to the table and registered with the transaction before the
            // dimension blocks are built.
            if (!blockTable.IsWriteEnabled) blockTable.UpgradeOpen();
            blockTable.Add(mainAxis);
            targetDatabase.TransactionManager.AddNewlyCreatedDBObject(mainAxis, true);
            blockTable.DowngradeOpen();

            #endregion

            #region 横向轴网
            if (wDirection == null || wDirection == "") wDirection = "Bottom";
            // dimX starts out referring to mainAxis. Each direction branch replaces it with a new
            // block named name_X.
            BlockTableRecord dimX = mainAxis;
            if (wDirection == "Bottom")
            {
                dimX = new BlockTableRecord();
                dimX.Name = name + "_X";
                blockNames.Add(dimX.Name);

                // One chain dimension is made per bay between neighbouring axes. With a lowest
                // depth of 0, the extension points sit at Y -2700 (the axis line ends) and the
                // dimension line at -3950.
                for (int i = 0; i < widthPoints.Count - 1; i++)
                {
                    AlignedDimension ad = new AlignedDimension();
                    ad.XLine1Point = new Point3d(widthPoints[i], depths.First() - 2700, 0);
                    ad.XLine2Point = new Point3d(widthPoints[i + 1], depths.First() - 2700, 0);
                    ad.DimLinePoint = new Point3d((ad.XLine1Point.X + ad.XLine2Point.X) / 2, ad.XLine1Point.Y - 1250, 0);
                    ad.DimensionStyle = DIMN150_ID;
                    ad.Layer = "轴网_标注";
                    dimX.AppendEntity(ad);
                }

                // The overall dimension spans the first to the last axis, 2500 below the extension
                // points (Y -5200 for a lowest depth of 0), so it lies outside the chain row.
                AlignedDimension ad1 = new AlignedDimension();
                ad1.XLine1Point = new Point3d(widthPoints.First(), depths.First() - 2700, 0);
                ad1.XLine2Point = new Point3d(widthPoints.Last(), depths.First() - 2700, 0);
                ad1.DimLinePoint = new Point3d((ad1.XLine1Point.X + ad1.XLine2Point.X) / 2, ad1.XLine1Point.Y - 2500, 0);
                ad1.DimensionStyle = DIMN150_ID;
                ad1.Layer = "轴网_标注";
                dimX.AppendEntity(ad1);

                int count = 1;
                foreach (int w in widthPoints)
                {
                    Line line = new Line();
                    // The leader runs from 3150 to 6700 below the lowest depth. The bubble is
                    // centred 7300 below with radius 600, so its top touches the leader end at
                    // 6700.
                    line.StartPoint = new Point3d(w, depths.First() - 3150, 0);
                    line.EndPoint = new Point3d(w, depths.First() - 6700, 0);
                    line.Layer = "轴网_标注";
                    line.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                    dimX.AppendEntity(line);

                    Circle c = new Circle();
                    c.Center = new Point3d(w, depths.First() - 7300, 0);
                    c.Radius = 600;
                    c.Layer = "轴网_标注";
                    c.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                    dimX.AppendEntity(c);

                    DBText countDBL = new DBText();
                    countDBL.HorizontalMode = TextHorizontalMode.TextCenter;
                    countDBL.VerticalMode = TextVerticalMode.TextVerticalMid;
                    countDBL.AlignmentPoint = new Point3d(w, depths.First() - 7300, 0);
                    // Bubbles are numbered 1, 2, 3 … from left to right, following widthPoints.
                    if (!string.IsNullOrEmpty(count.ToString())) countDBL.TextString = count.ToString();
                    count++;
                    CompatibilityTools.SetTextStyle(countDBL, textStyleTable["COMPLEX"]);
                    countDBL.Height = 600;
                    countDBL.Layer = "轴网_标注";
                    countDBL.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                    dimX.AppendEntity(countDBL);
                }
            }
            // This mirrors the Bottom layout above the highest depth. Extension points sit at
            // +1700, the chain row at +2950 and the overall row at +4200. Leaders run from +2150
            // to +5700, and the radius-600 bubbles centred at +6300 touch the leader ends.
            if (wDirection == "Top")
            {
                dimX = new BlockTableRecord();
                dimX.Name = name + "_X";
                blockNames.Add(dimX.Name);

                for (int i = 0; i < widthPoints.Count - 1; i++)
                {
                    AlignedDimension ad2 = new AlignedDimension();
                    ad2.XLine1Point = new Point3d(widthPoints[i], depths.Last() + 1700, 0);
                    ad2.XLine2Point = new Point3d(widthPoints[i + 1], depths.Last() + 1700, 0);
                    ad2.DimLinePoint = new Point3d((ad2.XLine1Point.X + ad2.XLine2Point.X) / 2, ad2.XLine1Point.Y + 1250, 0);
                    ad2.DimensionStyle = DIMN150_ID;
                    ad2.Layer = "轴网_标注";
                    dimX.AppendEntity(ad2);
                }
                AlignedDimension ad3 = new AlignedDimension();
                ad3.XLine1Point = new Point3d(widthPoints.First(), depths.Last() + 1700, 0);
                ad3.XLine2Point = new Point3d(widthPoints.Last(), depths.Last() + 1700, 0);
                ad3.DimLinePoint = new Point3d((ad3.XLine1Point.X + ad3.XLine2Point.X) / 2, ad3.XLine1Point.Y + 2500, 0);
                ad3.DimensionStyle = DIMN150_ID;
                ad3.Layer = "轴网_标注";
                dimX.AppendEntity(ad3);

                int count = 1;
                foreach (int w in widthPoints)
                {
                    Line line = new Line();
                    line.StartPoint = new Point3d(w, depths.Last() + 2150, 0);
                    line.EndPoint = new Point3d(w, depths.Last() + 5700, 0);
                    line.Layer = "轴网_标注";
                    line.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                    dimX.AppendEntity(line);

                    Circle c = new Circle();
                    c.Center = new Point3d(w, depths.Last() + 6300, 0);
                    c.Radius = 600;
                    c.Layer = "轴网_标注";
                    c.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                    dimX.AppendEntity(c);

                    DBText countDBL = new DBText();
                    countDBL.HorizontalMode = TextHorizontalMode.TextCenter;
                    countDBL.VerticalMode = TextVerticalMode.TextVerticalMid;
                    countDBL.AlignmentPoint = new Point3d(w, depths.Last() + 6300, 0);
                    if (!string.IsNullOrEmpty(count.ToString())) countDBL.TextString = count.ToString();
                    count++;
                    CompatibilityTools.SetTextStyle(countDBL, textStyleTable["COMPLEX"]);
                    countDBL.Height = 600;
                    countDBL.Layer = "轴网_标注";
                    countDBL.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                    dimX.AppendEntity(countDBL);
                }
            }

            // dimX is added to the table and registered with the transaction once, after whichever
            // branch filled it.
            if (!blockTable.IsWriteEnabled) blockTable.UpgradeOpen();
            blockTable.Add(dimX);
            targetDatabase.TransactionManager.AddNewlyCreatedDBObject(dimX, true);
            blockTable.DowngradeOpen();
            #endregion

            #region 纵向轴网
            // dimY starts out referring to dimX. Each direction branch replaces it with a new
            // block named name_Y.
            if (hDirection == null || hDirection == "") hDirection = "Right";
            BlockTableRecord dimY = dimX;
            if (hDirection == "Right")
            {
                dimY = new BlockTableRecord();
                dimY.Name = name + "_Y";
                blockNames.Add(dimY.Name);

                for (int i = 0; i < depths.Count - 1; i++)
                {
                    // After sorting, equal depths are adjacent, and each such pair would give a
                    // zero-length dimension. For example, {0, 3000, 3000, 6000} yields two chain
                    // dimensions, 0–3000 and 3000–6000.
                    if (depths[i] == depths[i + 1]) continue;

                    AlignedDimension ad2 = new AlignedDimension();
                    // The extension points sit 400 to the right of the rightmost axis. With
                    // sumWidths 7800 they are at X 8200, and the chain dimension line is at 9450.
                    ad2.XLine1Point = new Point3d(sumWidths + 400, depths[i], 0);
                    ad2.XLine2Point = new Point3d(sumWidths + 400, depths[i + 1], 0);
                    ad2.DimLinePoint = new Point3d(ad2.XLine1Point.X + 1250, (ad2.XLine1Point.Y + ad2.XLine2Point.Y) / 2, 0);
                    ad2.DimensionStyle = DIMN150_ID;
                    ad2.Layer = "轴网_标注";
                    dimY.AppendEntity(ad2);
                }

                AlignedDimension ad3 = new AlignedDimension();
                // The overall dimension is measured from Y 0, not from the lowest depth. For
                // depths {-450, 0, 3000} it reads 3000, and its line sits 2500 to the right of the
                // extension points.
                ad3.XLine1Point = new Point3d(sumWidths + 400, 0, 0);
                ad3.XLine2Point = new Point3d(sumWidths + 400, depths.Last(), 0);
                ad3.DimLinePoint = new Point3d(ad3.XLine1Point.X + 2500, (ad3.XLine1Point.Y + ad3.XLine2Point.Y) / 2, 0);
                ad3.DimensionStyle = DIMN150_ID;
                ad3.Layer = "轴网_标注";
                dimY.AppendEntity(ad3);

                // This fixed ±0,000 mark at Y 0 is drawn whatever the depths contain. A depth of
                // exactly 0 in the loop below draws an identical mark in the same place.
                Line line2 = new Line();
                line2.StartPoint = new Point3d(sumWidths + 2900, 0, 0);
                line2.EndPoint = new Point3d(sumWidths + 3935, 0, 0);
                line2.Layer = "轴网_标注";
                line2.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                dimY.AppendEntity(line2);
                Polyline l = new Polyline();
                // With x0 = sumWidths + 3935, the polyline goes from (x0, 345) down to the apex
                // (x0−345, 0) on the level. It then rises to (x0−690, 345) and runs right to
                // x0+1480. The result is a downward-pointing triangle, 690 wide and 345 high,
                // whose top edge carries the text.
                l.AddVertexAt(0, new Point2d(sumWidths + 3935, 345), 0, 0, 0);
                l.AddVertexAt(1, new Point2d(sumWidths + 3935 - 345, 0), 0, 0, 0);
                l.AddVertexAt(2, new Point2d(sumWidths + 3935 - 690, 345), 0, 0, 0);
                l.AddVertexAt(3, new Point2d(sumWidths + 3935 + 1480, 345), 0, 0, 0);
                l.Layer = "轴网_标注";
                l.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                dimY.AppendEntity(l);
                DBText count1 = new DBText();
                count1.HorizontalMode = TextHorizontalMode.TextLeft;
                // Left-justified text is placed by Position. Its baseline at 445 sits 100 above
                // the triangle's top edge.
                count1.Position = new Point3d(sumWidths + 3935, 445, 0);
                count1.TextString = "±0,000";
                CompatibilityTools.SetTextStyle(count1, textStyleTable["DIM_FONT"]);
                count1.Height = 350;
                count1.Layer = "轴网_标注";
                count1.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                dimY.AppendEntity(count1);

                // Every depth gets one mark, duplicates included. The leader, triangle and text
                // are offset by z exactly as in the fixed mark at 0.
                foreach (var z in depths)
                {
                    Line line = new Line();
                    line.StartPoint = new Point3d(sumWidths + 2900, z, 0);
                    line.EndPoint = new Point3d(sumWidths + 3935, z, 0);
                    line.Layer = "轴网_标注";
                    line.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                    dimY.AppendEntity(line);
                    Polyline l1 = new Polyline();
                    l1.AddVertexAt(0, new Point2d(sumWidths + 3935, z + 345), 0, 0, 0);
                    l1.AddVertexAt(1, new Point2d(sumWidths + 3935 - 345, z), 0, 0, 0);
                    l1.AddVertexAt(2, new Point2d(sumWidths + 3935 - 690, z + 345), 0, 0, 0);
                    l1.AddVertexAt(3, new Point2d(sumWidths + 3935 + 1480, z + 345), 0, 0, 0);
                    l1.Layer = "轴网_标注";
                    l1.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                    dimY.AppendEntity(l1);

                    string count = string.Empty;
                    // 0 shows as ±0,000 and positive values get a leading plus. N0 rounds to whole
                    // numbers with the current culture's group separator. With a comma-grouping
                    // culture, 3000 gives "+3,000", 2999.6 gives "+3,000" and -450 gives "-450".
                    if (z == 0) count = "±0,000";
                    else if (z > 0) count = "+" + z.ToString("N0");
                    else count = z.ToString("N0");

                    DBText countDBT = new DBText();
                    countDBT.HorizontalMode = TextHorizontalMode.TextLeft;
                    countDBT.Position = new Point3d(sumWidths + 3935, z + 445, 0);
                    if (!string.IsNullOrEmpty(count)) countDBT.TextString = count;
                    CompatibilityTools.SetTextStyle(countDBT, textStyleTable["DIM_FONT"]);
                    countDBT.Height = 350;
                    countDBT.Layer = "轴网_标注";
                    countDBT.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                    dimY.AppendEntity(countDBT);
                }

                // In the Right branch dimY is added to the table here. It is registered with the
                // transaction after both branches.
                if (!blockTable.IsWriteEnabled) blockTable.UpgradeOpen();
                blockTable.Add(dimY);
            }
            // This mirrors Right at fixed negative X, independent of the widths. Extension points
            // sit at X -400, the chain row at -1650 and the overall row at -2900. The level
            // leaders run from -2900 to -3935.
            if (hDirection == "Left")
            {
                dimY = new BlockTableRecord();
                dimY.Name = name + "_Y";
                blockNames.Add(dimY.Name);
                for (int i = 0; i < depths.Count - 1; i++)
                {
                    if (depths[i] == depths[i + 1]) continue;

                    AlignedDimension ad2 = new AlignedDimension();
                    ad2.XLine1Point = new Point3d(-400, depths[i], 0);
                    ad2.XLine2Point = new Point3d(-400, depths[i + 1], 0);
                    ad2.DimLinePoint = new Point3d(ad2.XLine1Point.X - 1250, (ad2.XLine1Point.Y + ad2.XLine2Point.Y) / 2, 0);
                    ad2.DimensionStyle = DIMN150_ID;
                    ad2.Layer = "轴网_标注";
                    dimY.AppendEntity(ad2);
                }

                AlignedDimension ad3 = new AlignedDimension();
                ad3.XLine1Point = new Point3d(-400, 0, 0);
                ad3.XLine2Point = new Point3d(-400, depths.Last(), 0);
                ad3.DimLinePoint = new Point3d(ad3.XLine1Point.X - 2500, (ad3.XLine1Point.Y + ad3.XLine2Point.Y) / 2, 0);
                ad3.DimensionStyle = DIMN150_ID;
                ad3.Layer = "轴网_标注";
                dimY.AppendEntity(ad3);

                Line line2 = new Line();
                line2.StartPoint = new Point3d(-2900, 0, 0);
                line2.EndPoint = new Point3d(-3935, 0, 0);
                line2.Layer = "轴网_标注";
                line2.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                dimY.AppendEntity(line2);
                Polyline l = new Polyline();
                l.AddVertexAt(0, new Point2d(-3935, 345), 0, 0, 0);
                l.AddVertexAt(1, new Point2d(-3935 + 345, 0), 0, 0, 0);
                l.AddVertexAt(2, new Point2d(-3935 + 690, 345), 0, 0, 0);
                // The top edge runs left to -3935 - 1480 = -5415, so the triangle and text extend
                // away from the grid.
                l.AddVertexAt(3, new Point2d(-3935 - 1480, 345), 0, 0, 0);
                l.Layer = "轴网_标注";
                l.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                dimY.AppendEntity(l);
                DBText count1 = new DBText();
                // Any justification other than left positions the text by AlignmentPoint. The text
                // therefore ends at X -3935 and stretches leftward over the top edge.
                count1.HorizontalMode = TextHorizontalMode.TextRight;
                count1.AlignmentPoint = new Point3d(-3935, 445, 0);
                count1.TextString = "±0,000";
                CompatibilityTools.SetTextStyle(count1, textStyleTable["DIM_FONT"]);
                count1.Height = 350;
                count1.Layer = "轴网_标注";
                count1.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                dimY.AppendEntity(count1);

                foreach (var z in depths)
                {
                    Line line = new Line();
                    line.StartPoint = new Point3d(-2900, z, 0);
                    line.EndPoint = new Point3d(-3935, z, 0);
                    line.Layer = "轴网_标注";
                    line.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                    dimY.AppendEntity(line);
                    Polyline l1 = new Polyline();
                    l1.AddVertexAt(0, new Point2d(-3935, z + 345), 0, 0, 0);
                    l1.AddVertexAt(1, new Point2d(-3935 + 345, z), 0, 0, 0);
                    l1.AddVertexAt(2, new Point2d(-3935 + 690, z + 345), 0, 0, 0);
                    l1.AddVertexAt(3, new Point2d(-3935 - 1480, z + 345), 0, 0, 0);
                    l1.Layer = "轴网_标注";
                    l1.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                    dimY.AppendEntity(l1);

                    string count = string.Empty;
                    if (z == 0) count = "±0,000";
                    else if (z > 0) count = "+" + z.ToString("N0");
                    else count = z.ToString("N0");

                    DBText countDBT = new DBText();
                    countDBT.HorizontalMode = TextHorizontalMode.TextRight;
                    countDBT.AlignmentPoint = new Point3d(-3935, z + 445, 0);
                    if (!string.IsNullOrEmpty(count)) countDBT.TextString = count;
                    CompatibilityTools.SetTextStyle(countDBT, textStyleTable["DIM_FONT"]);
                    countDBT.Height = 350;
                    countDBT.Layer = "轴网_标注";
                    countDBT.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                    dimY.AppendEntity(countDBT);
                }

                if (!blockTable.IsWriteEnabled) blockTable.UpgradeOpen();
                blockTable.Add(dimY);
            }
            // This step is shared by both branches. It registers dimY, which the Right or Left
            // branch has already added to the table, and then downgrades the table.
            targetDatabase.TransactionManager.AddNewlyCreatedDBObject(dimY, true);
            blockTable.DowngradeOpen();

            #endregion

            #endregion

            // The names come in creation order: the axis block first, then name_X and name_Y when
            // their branches ran. With default directions and name "G", the list is "G", "G_X",
            // "G_Y".
            return blockNames;
        }
    }
}
