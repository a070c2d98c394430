/*
 * Runs the layer, line-type, Xrecord, attribute and route-drawing helpers against drawings made by
 * TestHost, and checks the results by reading the database back inside a transaction. Most tests
 * start from a fresh drawing. Tests that change shared state, such as the configured line types or
 * AppInstance.localdb, restore it in a finally block so later tests see the usual setup. Tests
 * that drive an interactive command queue every answer the command will ask for with
 * TestHost.Answer before calling it. AddSquareBlock supplies block definitions whose size the
 * geometry checks rely on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FSCommon;
using FSCommon.DB;
using Xunit;
using ZenleVio.CAD;
using ZenleVio.CAD.Core;
using ZenleVio.Model;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Jobs 24-27 and 34: layers, line types, Xrecords, attribute models kept on entities, and straightened lines.
    /// </summary>
    public class LineLayerDictTests
    {
        /// <summary>Job 24: a new drawing gets the standard layers with 默认图层 current; a layer is created, modified, switched off, made current, and deleted.</summary>
        [Fact]
        public void StandardLayersAndOneLayerCreatedModifiedSwitchedOffMadeCurrentAndDeleted()
        {
            Document doc = TestHost.NewDrawing();
            Database db = doc.Database;
            // InitialLayer has to run before anything is checked, because the count and the
            // current-layer checks below assume the standard layers already exist and 默认图层 is
            // current.
            doc.InitialLayer();
            LayerTools.CreateLayer(doc, "管线", 2, "DASHED", 0);
            // The layer is created with one colour and line type and then changed, so the checks
            // for colour index 5 and CENTER2 pass only if ModifyLayer rewrote the existing record.
            LayerTools.ModifyLayer("管线", 5, "CENTER2");
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Assert.All(LayerTools.LayerNames, name => Assert.True(LayerTools.IsHaveLayer(name)));
                // The expected count is the standard names plus exactly two more layers, so a
                // duplicate made by InitialLayer or CreateLayer fails here.
                Assert.Equal(LayerTools.LayerNames.Count + 2, db.GetAllLayerObjectIds().Count);
                Assert.Equal("默认图层", ((LayerTableRecord)tr.GetObject(db.Clayer, OpenMode.ForRead)).Name);
                // Single fails if the name is missing or appears twice.
                LayerTableRecord pipe = db.GetAllLayers().Single(l => l.Name == "管线");
                Assert.Equal(5, pipe.Color.ColorIndex);
                Assert.Equal("CENTER2", ((LinetypeTableRecord)tr.GetObject(pipe.LinetypeObjectId, OpenMode.ForRead)).Name);

                // The layer is made current and then current is handed back to 默认图层 before the
                // delete, because DeleteLayer refuses the current layer, as the next test shows.
                Assert.True(db.SetLayerOff("管线", true));
                Assert.True(pipe.IsOff);
                Assert.True(db.SetCurrentLayer("管线"));
                Assert.True(db.SetCurrentLayer("默认图层"));
                Assert.True(db.DeleteLayer("管线"));
                Assert.False(((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead)).Has("管线"));
                tr.Commit();
            }
        }

        /// <summary>Job 24: layer 0, Defpoints, the current layer, a layer in use and a missing layer are not deleted; the current one is not set twice.</summary>
        [Fact]
        public void LayersThatMustStayAreNotDeleted()
        {
            Database db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Defpoints is added explicitly so the refusal to delete it is tested against a
                // layer that exists.
                db.AddLayer("Defpoints");
                db.AddLayer("DIM");
                db.AddLayer("AP");
                // A line placed on AP makes that layer in use, which is the reason DeleteLayer
                // must refuse it.
                LinqToCAD.AddToModelSpace(db, new Line(Point3d.Origin, new Point3d(1, 0, 0)) { Layer = "AP" });
                Assert.True(db.SetCurrentLayer("DIM"));
                // A second SetCurrentLayer to the layer that is already current returns false, and
                // so does a layer that does not exist.
                Assert.False(db.SetCurrentLayer("DIM"));
                Assert.False(db.SetCurrentLayer("NoSuchLayer"));
                // Each name is refused for its own reason: layer 0 and Defpoints by name, DIM
                // because it is current, AP because an entity uses it, and NoSuchLayer because it
                // is absent.
                Assert.All(new[] { "0", "Defpoints", "DIM", "AP", "NoSuchLayer" }, name => Assert.False(db.DeleteLayer(name)));
                // This confirms that the refusal left AP in the table and did not erase it with a
                // false result.
                Assert.True(((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead)).Has("AP"));
                tr.Commit();
            }
        }

        /// <summary>Job 24: the layer of an item follows its kind, style and flags, in the order the flags are tested (LayerTools.GetLayer).</summary>
        [Fact]
        public void ItemLayerFollowsItsKindAndFlags()
        {
            // A null attribute falls back to 默认图层, and an axis tag goes to DIM whatever its
            // fields.
            Assert.Equal("默认图层", LayerTools.GetLayer(null, null));
            Assert.Equal("DIM", LayerTools.GetLayer(new AxisTagAttr(), null));
            Assert.Equal("soltarel", LayerTools.GetLayer(new AxisAttr { DrawingStyle = emEntityStyle.AXIS }, null));
            // The hole style wins even though IsSelf and IsReserve are also set, so the style is
            // tested before the reserve flags that would otherwise give 预留图层.
            Assert.Equal("buyer", LayerTools.GetLayer(new EntityAttr { DrawingStyle = emEntityStyle.hole, IsSelf = true, IsReserve = true }, null));
            Assert.Equal("DYM", LayerTools.GetLayer(new EntityAttr { DrawingStyle = emEntityStyle.show, DrawingType = emEntityType.CustomerOriginalFile, IsInvertedEmbed = true }, null));
            // With no style set, IsReserve together with IsSelf gives 预留图层 even when a current
            // layer name is passed as the second argument.
            Assert.Equal("预留图层", LayerTools.GetLayer(new EntityAttr { IsReserve = true, IsSelf = true }, "默认图层"));
            // A bare attribute lands on 已选配图层, so it is the combination of IsNeedConfig with a
            // MaterialNo that selects 未选配图层.
            Assert.Equal("未选配图层", LayerTools.GetLayer(new EntityAttr { IsNeedConfig = true, MaterialNo = "M1" }, null));
            Assert.Equal("已选配图层", LayerTools.GetLayer(new EntityAttr(), null));
        }

        /// <summary>Job 25: the TEXT line type of bar.dat is built, DASHED comes from acadiso.lin, and a known one becomes current.</summary>
        [Fact]
        public void LineTypesComeFromConfigAndLinFileAndOneBecomesCurrent()
        {
            Database db = TestHost.NewDrawing().Database;
            LineTypeTools.CreateLineType();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LinetypeTable table = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);
                // CreateLineType must not leave a record named Normal in the table.
                Assert.False(table.Has("Normal"));
                LinetypeTableRecord di = (LinetypeTableRecord)tr.GetObject(table["DI"], OpenMode.ForRead);
                // In the dash list a positive length is drawn and a negative one is a gap, so DI
                // draws 250, then leaves gaps of 100 and 125, repeating every 475 units.
                Assert.Equal(new[] { 250.0, -100, -125 }, Enumerable.Range(0, di.NumDashes).Select(di.DashLengthAt));
                // The text element is attached to the first gap, at dash index 1.
                Assert.Equal("DI", di.TextAt(1));

                ObjectId dashed = db.LoadLineType("DASHED");
                Assert.Equal("DASHED", ((LinetypeTableRecord)tr.GetObject(dashed, OpenMode.ForRead)).Name);
                db.SetCurrentLineType("DI");
                // An unknown name is ignored, and the check that follows shows Celtype still holds
                // DI.
                db.SetCurrentLineType("NoSuchType");
                Assert.Equal(table["DI"], db.Celtype);
                tr.Commit();
            }
        }

        /// <summary>Job 25: a TEXT line type that cannot be built in full (its text style is missing) is not kept half-built.</summary>
        [Fact]
        public void LineTypeThatFailsToBuildIsNotKept()
        {
            Database db = TestHost.NewDrawing().Database;
            // The entry names a text style that the drawing lacks, which is what makes its TEXT
            // element impossible to build.
            LineType broken = new LineType { Name = "NOSTYLE", Type = "TEXT", NumDashes = 2, DashLength = new List<double> { 250, -100 }, ShapeOffset = new List<double> { 0, 0 }, FontName = "NoSuchStyle", Text = "N" };
            // The shared configuration list is changed for this run only, and the finally block
            // removes the entry even if CreateLineType throws, so other tests never see it.
            ConfigHelper.Config.Settings.LineTypes.Add(broken);
            try
            {
                LineTypeTools.CreateLineType();
            }
            finally
            {
                ConfigHelper.Config.Settings.LineTypes.Remove(broken);
            }
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LinetypeTable table = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);
                // No half-built record is left behind for the broken entry.
                Assert.False(table.Has("NOSTYLE"));
                // DI, built by the same call, is still present, so the failed entry does not undo
                // the line types built before it.
                Assert.True(table.Has("DI"));
            }
        }

        /// <summary>
        /// Job 26: text values kept as Xrecords in an entity's extension dictionary, in a named dictionary (as ProjectTools
        /// saves the project info, twice) and in a named group (as the axis grid keeps its bays); a second write replaces.
        /// </summary>
        [Fact]
        public void XrecordsAreWrittenReplacedAndReadInExtensionAndNamedDictionaries()
        {
            Database db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId lineId = LinqToCAD.AddToModelSpace(db, new Line(Point3d.Origin, new Point3d(10, 0, 0)));
                lineId.EditXrecord("BLOCK_TYPE", "Pipe");
                // The second write to BLOCK_TYPE replaces the first value, so the dictionary read
                // below holds only PictureframeFloorLine.
                lineId.EditXrecord("BLOCK_TYPE", "PictureframeFloorLine");
                DictTools.edit_xrecord_single(lineId, "Widths", "[100,200]");
                // The extension dictionary is read only after the writes, since EditXrecord is
                // what gives the line its dictionary.
                ObjectId extDict = ((Entity)tr.GetObject(lineId, OpenMode.ForRead)).ExtensionDictionary;
                Assert.Equal(new Dictionary<string, string> { { "BLOCK_TYPE", "PictureframeFloorLine" }, { "Widths", "[100,200]" } }, DictTools.GetXrecord(lineId));
                Assert.Equal("PictureframeFloorLine", DictTools.GetXrecordByKey_value(extDict, "BLOCK_TYPE"));
                // A missing key reads as null, and so does a null dictionary id, rather than
                // throwing.
                Assert.Null(DictTools.GetXrecordByKey_value(extDict, "Depths"));
                Assert.Null(DictTools.GetXrecordByKey_value(ObjectId.Null, "Widths"));

                ObjectId infoId = db.AddNamedDictionary("Projectinfo");
                // Adding a dictionary whose name already exists returns ObjectId.Null, so a caller
                // has to keep the id from the first call.
                Assert.True(db.AddNamedDictionary("Projectinfo").IsNull);
                DBDictionary info = (DBDictionary)tr.GetObject(infoId, OpenMode.ForRead);
                // This overload writes into a dictionary already opened in the caller's
                // transaction, and the second call replaces the value.
                DictTools.edit_xrecord_single(tr, info, "PROJECT_NAME", "一期");
                DictTools.edit_xrecord_single(tr, info, "PROJECT_NAME", "二期");
                Assert.Equal("二期", db.GetNamedDictionary_value("Projectinfo", "PROJECT_NAME"));

                // Reading from a group that has not been written yet gives null, not an empty
                // list.
                Assert.Null(NamedDictTools.GetValues("GridInfo", "GridWidths"));
                NamedDictTools.AddOrUpdateValues("GridInfo", "GridWidths", new TypedValueList { new TypedValue((int)DxfCode.Int32, 3000) });
                NamedDictTools.AddOrUpdateValues("GridInfo", "GridWidths", new TypedValueList { new TypedValue((int)DxfCode.Int32, 6000) });
                // Single proves the second write replaced the stored list instead of appending to
                // it.
                Assert.Equal(6000, NamedDictTools.GetValues("GridInfo", "GridWidths").Single().Value);
                Assert.Null(NamedDictTools.GetValues("GridInfo", "GridDepths"));
                tr.Commit();
            }
        }

        /// <summary>
        /// Job 27: a device attribute built from the catalogue row of the local database (its block imported from the row's
        /// drawing) is kept on an entity as XData, its configuration as an Xrecord, and read back with the entity's extents
        /// and handle (ConfigData: one key for both).
        /// </summary>
        [Fact]
        public void DeviceAttributeFromCatalogueRowIsKeptOnAnEntityAndReadBack()
        {
            Database db = TestHost.NewDrawing().Database;
            // NewAttr looks up catalogue rows in AppInstance.localdb, so a database is created
            // here and closed in the finally block.
            AppInstance.localdb = DBHandler.CreateDB();
            try
            {
                // A drawing number with no row in the catalogue gives null.
                Assert.Null(PropertyTools.NewAttr("NoSuchDrawing"));
                EntityAttr device = (EntityAttr)PropertyTools.NewAttr("D0001");
                Assert.Equal("SB001_1", device.BlockName);
                // Building the attribute also imports its block into the drawing.
                Assert.True(BlockTools.HasBlock("SB001_1"));
                Assert.Equal(emEntityType.DEVICE, device.DrawingType);
                Assert.Equal(emEntityStyle.VirticalView, device.DrawingStyle);
                Assert.Equal(emCodePos.Top, device.CodePos);
                Assert.True(device.IsCopyVirtical);
                Assert.Equal("PP001", device.PricePolicyNo);
                device.ConfigData = "{\"A\":1}";
                device.IsConfig = true;
                device.OffsetHeight = 1.5;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ObjectId id = LinqToCAD.AddToModelSpace(db, new Line(new Point3d(5, 7, 0), new Point3d(20, 9, 0)));
                    id.AddUpdateProperty(device);
                    device.DeviceName = "离心水泵";
                    // The attribute is written a second time after DeviceName changes, and the
                    // read-back must show the new name, so the write updates in place.
                    id.AddUpdateProperty(device);

                    EntityAttr back = (EntityAttr)id.GetProperty(tr);
                    // MinX and MinY read back as 5 and 7, the lower-left corner of the extents of
                    // a line from (5,7) to (20,9), and Handle equals the entity's own handle.
                    Assert.Equal(new object[] { "SB001_1", device.ID, "离心水泵", true, 1.5, emCodePos.Top, emEntityType.DEVICE, emEntityStyle.VirticalView, "{\"A\":1}", 5.0, 7.0, id.Handle.Value },
                        new object[] { back.BlockName, back.ID, back.DeviceName, back.IsConfig, back.OffsetHeight, back.CodePos, back.DrawingType, back.DrawingStyle, back.ConfigData, back.MinX, back.MinY, back.Handle });
                    tr.Commit();
                }
            }
            finally
            {
                AppInstance.CloseDatabase();
            }
        }

        /// <summary>Job 27: an axis attribute keeps its bays in Xrecords, and an axis tag is read back as an axis tag (the AXISTAG case).</summary>
        [Fact]
        public void AxisAndAxisTagAttributesAreReadBackAsTheirOwnKinds()
        {
            Database db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId axisId = LinqToCAD.AddToModelSpace(db, new Line(Point3d.Origin, new Point3d(9000, 0, 0)));
                ObjectId tagId = LinqToCAD.AddToModelSpace(db, new Line(Point3d.Origin, new Point3d(0, 500, 0)));
                // The read-back checks map the third argument to Name, the first flag to IsSteel,
                // 400 to ColWidth and "R" to WDirection; the two int lists become Widths and
                // Depths.
                axisId.AddUpdateProperty(PropertyTools.NewAxisAttr(emEntityStyle.AXIS, "轴网_1", "A", new List<int> { 3000, 6000 }, new List<int> { 4500 }, true, 400, "R", "U"));
                AxisTagAttr tag = PropertyTools.NewAxisTagAttr(emEntityStyle.AXIS, "轴号");
                tag.AxisTagTag = "1";
                tagId.AddUpdateProperty(tag);

                AxisAttr axis = (AxisAttr)axisId.GetProperty(tr);
                Assert.Equal(new object[] { "A", true, 400.0, "R" }, new object[] { axis.Name, axis.IsSteel, axis.ColWidth, axis.WDirection });
                Assert.Equal(new[] { 3000, 6000 }, axis.Widths);
                Assert.Equal(new[] { 4500 }, axis.Depths);
                // IsType fails if the tag comes back as a more general attribute type.
                Assert.Equal("1", Assert.IsType<AxisTagAttr>(tagId.GetProperty(tr)).AxisTagTag);
                tr.Commit();
            }
        }

        /// <summary>
        /// Job 34: a route drawn with the jig is straightened into a horizontal and a vertical run in the chosen line type;
        /// the horizontal run hops a line it crosses, the vertical one (which crosses nothing) keeps a gap at a block.
        /// Three segments give an upright middle run (slip: the last run started at the raw end X, slanting it).
        /// A vertical run passes two floor lines unhopped and hops another line; only live pieces come back, each once.
        /// </summary>
        [Fact]
        public void DrawnRouteIsStraightenedWithAHopAtACrossingAndAGapAtABlock()
        {
            Database db = TestHost.NewDrawing().Database;
            LineTypeTools.CreateLineType();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // This vertical line crosses the horizontal run at x 5000.
                LinqToCAD.AddToModelSpace(db, new Line(new Point3d(5000, -2000, 0), new Point3d(5000, 2000, 0)));
                // With a half size of 100, the PUMP block covers x 9700 to 9900 and y 3900 to 4100
                // around its insertion point.
                LinqToCAD.AddToModelSpace(db, new BlockReference(new Point3d(9800, 4000, 0), AddSquareBlock(db, tr, "PUMP", 100)));
                tr.Commit();
            }
            // Three picks, an empty answer that ends picking, and a final answer that chooses the
            // line type.
            TestHost.Answer("0,0", "10000,500", "9800,8000", "", "1");

            List<Curve> curves = LineTools.DrawLine();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Assert.All(curves, c => Assert.Equal(3, c.ColorIndex));
                // The runs are traced as follows: the horizontal run stays at the first pick's y 0
                // and ends at the third pick's x 9800; the crossing at 5000 leaves a gap from 4900
                // to 5100; the vertical run stops at 3800, 100 below the block's bottom, and
                // resumes at its top, 4100. Sorting makes the check independent of output order.
                Assert.Equal(new[] { "0,0-4900,0", "5100,0-9800,0", "9800,0-9800,3800", "9800,4100-9800,8000" },
                    curves.OfType<Line>().Select(l => $"{l.StartPoint.X},{l.StartPoint.Y}-{l.EndPoint.X},{l.EndPoint.Y}").OrderBy(s => s, StringComparer.Ordinal));
                Arc hop = Assert.IsType<Arc>(Assert.Single(curves, c => c is Arc));
                // The hop is an arc of radius 100 centred on the crossing, which is exactly as
                // wide as the gap in the run.
                Assert.Equal(new Point3d(5000, 0, 0), hop.Center);
                Assert.Equal(100, hop.Radius, 6);
                tr.Commit();
            }

            TestHost.NewDrawing();
            // Here each corner takes x from the pick that ended the horizontal run and y from the
            // next horizontal pick, giving corners (500,0) and (500,410), so the middle run is
            // upright at x 500.
            TestHost.Answer("0,0", "500,20", "520,400", "1000,410", "", "1");
            Assert.Equal(new[] { "0,0-500,0", "500,0-500,410", "500,410-1000,410" },
                LineTools.DrawLine().OfType<Line>().Select(l => $"{l.StartPoint.X},{l.StartPoint.Y}-{l.EndPoint.X},{l.EndPoint.Y}"));

            db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (double y in new[] { 1000.0, 2000 })
                {
                    // These two lines carry the PictureframeFloorLine Xrecord, which is what lets
                    // the vertical run pass them without a hop.
                    LinqToCAD.AddToModelSpace(db, new Line(new Point3d(0, y, 0), new Point3d(2000, y, 0))).EditXrecord("BLOCK_TYPE", "PictureframeFloorLine");
                }
                // This plain line at y 3000 is hopped, leaving a gap from 2900 to 3100 in the
                // vertical run.
                LinqToCAD.AddToModelSpace(db, new Line(new Point3d(0, 3000, 0), new Point3d(2000, 3000, 0)));
                // The block spans y 4900 to 5100, so the run stops at 4800 and resumes at 5100,
                // the same pattern as at the PUMP block above.
                LinqToCAD.AddToModelSpace(db, new BlockReference(new Point3d(500, 5000, 0), AddSquareBlock(db, tr, "PUMP", 100)));
                tr.Commit();
            }
            TestHost.Answer("0,0", "400,20", "500,6000", "", "1");
            curves = LineTools.DrawLine();
            // Pieces erased while the hops and gaps were cut must not be among the curves
            // returned.
            Assert.All(curves, c => Assert.False(c.IsErased));
            Assert.Equal(new[] { "0,0-500,0", "500,0-500,2900", "500,3100-500,4800", "500,5100-500,6000" },
                curves.OfType<Line>().Select(l => $"{l.StartPoint.X},{l.StartPoint.Y}-{l.EndPoint.X},{l.EndPoint.Y}").OrderBy(s => s, StringComparer.Ordinal));
        }

        /// <summary>Job 34: three picked points give two shortened legs and a quarter arc; an arrow block is placed at a line's end.</summary>
        [Fact]
        public void PickedCornerIsRoundedAndAnArrowMarksALineEnd()
        {
            Database db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                AddSquareBlock(db, tr, "arrow_up", 10);
                tr.Commit();
            }
            // The corner pick is (0,1000) between a vertical leg and a horizontal one.
            TestHost.Answer("0,0", "0,1000", "1000,1000");
            LineTools.link_corner(ConfigHelper.Config.Settings.LineTypes[0]);
            LineTools.link_arrow(new Line(new Point3d(1000, 1000, 0), new Point3d(1000, 2000, 0)));

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                List<Entity> ents = space.Cast<ObjectId>().Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToList();
                // Each leg is shortened by 0.8 at the corner, and the arc of radius 0.8 centred at
                // (0.8, 999.2) is tangent to both legs.
                Assert.Equal(new[] { "0,0-0,999.2", "0.8,1000-1000,1000" },
                    ents.OfType<Line>().Select(l => $"{l.StartPoint.X},{l.StartPoint.Y}-{l.EndPoint.X},{l.EndPoint.Y}"));
                Arc corner = ents.OfType<Arc>().Single();
                Assert.Equal(new Point3d(0.8, 999.2, 0), corner.Center);
                Assert.Equal(0.8, corner.Radius, 6);
                BlockReference arrow = ents.OfType<BlockReference>().Single();
                Assert.Equal("arrow_up", arrow.Name);
                // The arrow is inserted at the line's end point, (1000,2000).
                Assert.Equal(new Point3d(1000, 2000, 0), arrow.Position);
                tr.Commit();
            }
        }

        /// <summary>A block of one closed square around its base point.</summary>
        private static ObjectId AddSquareBlock(Database db, Transaction tr, string name, double half)
        {
            // The block table is opened for write so the new record can be added.
            BlockTable table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
            BlockTableRecord block = new BlockTableRecord { Name = name };
            ObjectId id = table.Add(block);
            tr.AddNewlyCreatedDBObject(block, true);
            Polyline square = new Polyline();
            // The square is centred on the block's origin, so a reference covers half units on
            // every side of its position; the route tests derive their gap ends from this.
            square.AddVertexAt(0, new Point2d(-half, -half), 0, 0, 0);
            square.AddVertexAt(1, new Point2d(half, -half), 0, 0, 0);
            square.AddVertexAt(2, new Point2d(half, half), 0, 0, 0);
            square.AddVertexAt(3, new Point2d(-half, half), 0, 0, 0);
            // Closing the polyline adds the fourth edge without repeating the first vertex.
            square.Closed = true;
            block.AppendEntity(square);
            tr.AddNewlyCreatedDBObject(square, true);
            return id;
        }
    }
}
