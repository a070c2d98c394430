using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FSCommon;
using FSCommon.DB;
using Xunit;
using ZenleVio.CAD;
using ZenleVio.Model;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Jobs 23 and 28-31: the block drawing cache, blocks, drawing files, placing catalogue blocks and dynamic-block
    /// properties.
    /// </summary>
    public class BlockToolsTests
    {
        /// <summary>
        /// Job 23: a library drawing is written from the local database to the cache as "IMG_NAME_version.dwg",
        /// replacing an older version, and that name is the one looked up (not an unversioned "IMG_NAME.dwg").
        /// </summary>
        [Fact]
        public void LibraryDrawingIsCachedUnderItsVersionedName()
        {
            TestHost.NewDrawing();
            AppInstance.localdb = DBHandler.CreateDB();
            string folder = CADUtilities.GetDrawingFolder(emEntityStyle.VirticalView);
            foreach (string file in Directory.GetFiles(folder, "SB001*.dwg"))
            {
                File.Delete(file);
            }
            File.WriteAllText(folder + "SB001.dwg", "stale");
            File.WriteAllText(folder + "SB001_0.dwg", "old version");
            try
            {
                string path = CADUtilities.GetImagePathForLocalFile("SB001", "VirticalView");
                Assert.Equal(folder + "SB001_1.dwg", path);
                Assert.False(File.Exists(folder + "SB001_0.dwg"));
                using (Database drawing = new Database(false, true))
                {
                    drawing.ReadDwgFile(path, FileShare.Read, true, "");
                    using (Transaction tr = drawing.TransactionManager.StartTransaction())
                    {
                        Assert.True(((BlockTable)tr.GetObject(drawing.BlockTableId, OpenMode.ForRead)).Has("SB001"));
                    }
                }
                Assert.Equal("水泵", CADUtilities.GetImageRowForGroupName("SB001", "VirticalView")["CATALOG_NAME"]);
                Assert.Null(CADUtilities.GetImagePathForLocalFile("NOPE", "VirticalView"));
            }
            finally
            {
                File.Delete(folder + "SB001.dwg");
                AppInstance.CloseDatabase();
            }
        }

        /// <summary>
        /// Job 28: a block is listed, looked up, classified, measured, moved, copied, erased, its attributes read and
        /// written, and renamed.
        /// </summary>
        [Fact]
        public void BlockIsFoundMeasuredEditedAndRenamed()
        {
            Database db = TestHost.NewDrawing().Database;
            ObjectId blockId = DefineBlock(db, "B1", new Line(Point3d.Origin, new Point3d(100, 50, 0)), Tag("TEXT"));
            ObjectId id = db.CurrentSpaceId.InsertBlockReference(null, "B1", new Point3d(1000, 1000, 0), new Scale3d(0, 0, 0), 0, 256);

            Assert.Equal(new[] { id }, BlockTools.Blocks.Select(b => b.ObjectId));
            Assert.Equal(blockId, BlockTools.GetBlockTableRecordId("B1"));
            Assert.Equal("B1", id.BlockName());
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Assert.True(id.IsBlock(tr));
                Extents3d ext = id.CalcExtents(tr);
                Assert.Equal(new[] { 1000.0, 1000, 1100, 1050 }, new[] { ext.MinPoint.X, ext.MinPoint.Y, ext.MaxPoint.X, ext.MaxPoint.Y });
                id.Move(Point3d.Origin, new Point3d(10, 0, 0));
                ObjectId copy = id.Copy(Point3d.Origin, new Point3d(0, 500, 0));
                Assert.Equal(new Point3d(1010, 1500, 0), ((BlockReference)tr.GetObject(copy, OpenMode.ForRead)).Position);
                copy.Erase();
                id.UpdateAttributesInBlock(new SortedDictionary<string, string> { { "TEXT", "P-1" } }, tr);
                tr.Commit();
            }
            Assert.Equal(new Point3d(1010, 1000, 0), BlockTools.Blocks.Single().Position);
            Assert.Equal("P-1", id.GetAttributeInBlockReference("text"));
            Assert.Equal("P-1", id.GetAttributesInBlockReference()["TEXT"]);

            BlockTools.ReplaceBlockName("B1", "B2");
            Assert.Equal("B2", id.BlockName());

            // A second reference (default scale, colour 0: the current layer's) and its tags merged with the first's;
            // a rotated, scaled block lying off its origin; an arc placed with a line type is no block.
            ObjectId second = BlockTools.InsertBlockReference(db.CurrentSpaceId, "B2", "X", new Point3d(0, 2000, 0), colorindex: 0);
            Assert.Equal(new[] { "TEXT" }, db.GetAttributesInBlock("B2").Keys);
            DefineBlock(db, "B3", new Line(new Point3d(10, 20, 0), new Point3d(100, 50, 0)));
            ObjectId turned = db.CurrentSpaceId.InsertBlockReference(null, "B3", new Point3d(1000, 0, 0), new Scale3d(2), System.Math.PI / 2, 256);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockReference placed = (BlockReference)tr.GetObject(second, OpenMode.ForRead);
                Assert.Equal(new object[] { 1.0, 7 }, new object[] { placed.ScaleFactors.X, placed.ColorIndex });
                Extents3d ext = turned.CalcExtents(tr);
                Assert.Equal(new[] { 900.0, 20, 960, 200 }, new[] { ext.MinPoint.X, ext.MinPoint.Y, ext.MaxPoint.X, ext.MaxPoint.Y }.Select(v => System.Math.Round(v, 6)));
                ObjectId arc = db.CurrentSpaceId.InsertBlockReference(tr, new Arc { Radius = 10, EndAngle = 1 }, new LineType { Name = "DASHED", ColorIndex = 3 });
                Assert.Equal(3, ((Entity)tr.GetObject(arc, OpenMode.ForRead)).ColorIndex);
                Assert.False(arc.IsBlock(tr));
            }
        }

        /// <summary>
        /// Job 29: a selection is saved as a drawing; another drawing imports its blocks (renamed with the file's
        /// suffix) and the whole drawing as a block, pastes it at a picked point and is saved as a file.
        /// </summary>
        [Fact]
        public void DrawingIsSavedImportedPastedAndSavedAs()
        {
            Database source = TestHost.NewDrawing().Database;
            DefineBlock(source, "PUMP", new Circle(Point3d.Origin, Vector3d.ZAxis, 100));
            ObjectId pump = source.CurrentSpaceId.InsertBlockReference(null, "PUMP", new Point3d(200, 0, 0), new Scale3d(0, 0, 0), 0, 256);
            ObjectId line = LinqToCAD.AddToModelSpace(source, new Line(Point3d.Origin, new Point3d(0, 300, 0)));
            string file = Path.Combine(Path.GetTempPath(), "PUMP_A.dwg");
            string saved = Path.Combine(Path.GetTempPath(), "PASTED.dwg");
            Assert.True(BlockTools.SaveDrawing(new ObjectIdCollection(new[] { pump, line }), Point3d.Origin, file));

            Database db = TestHost.NewDrawing().Database;
            db.ImportBlocksFromDwg(file);
            Assert.True(BlockTools.HasBlock("PUMP_A"));
            Assert.Equal("PLAN", db.ImportFileFromDwg(file, "PLAN"));
            Assert.True(BlockTools.HasBlock("PLAN"));

            TestHost.Answer("500,0");
            Assert.True(db.ImportFileForPaste(file));
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                List<Entity> pasted = db.GetEntsInModelSpace<Entity>();
                Assert.Equal(new Point3d(700, 0, 0), pasted.OfType<BlockReference>().Single().Position);
                Assert.Equal(new Point3d(500, 300, 0), pasted.OfType<Line>().Single().EndPoint);
            }

            BlockTools.SaveAsDwg(db, saved);
            using (Database back = new Database(false, true))
            {
                back.ReadDwgFile(saved, FileShare.Read, true, "");
                Assert.Equal(2, back.GetDbModelSpaceEntities().Count);
            }
        }

        /// <summary>
        /// Job 30: a catalogue block is placed at a given point in a drawing that does not hold it yet (imported from the
        /// library drawing of its group and style), and dragged to the typed point when the point is the origin; placing
        /// with rotation takes the point and then the angle.
        /// </summary>
        [Fact]
        public void CatalogueBlockIsPlacedAtAPointOrByDragging()
        {
            TestHost.NewDrawing();
            AppInstance.localdb = DBHandler.CreateDB();
            try
            {
                BaseAttr attr = PropertyTools.NewAttr("D0001");
                Database db = TestHost.NewDrawing().Database;
                // The document locked for importing the block is unlocked again.
                int locks = 0;
                Autodesk.AutoCAD.ApplicationServices.DocumentLockModeChangedEventHandler count = (s, e) => locks++;
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.DocumentLockModeChanged += count;
                ObjectId atPoint = BlockTools.PutBlock(attr, new Point3d(2000, 1000, 0), new Scale3d(0, 0, 0));
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.DocumentLockModeChanged -= count;
                Assert.Equal(2, locks);
                Assert.Equal(atPoint.Handle.Value, attr.Handle);

                TestHost.Answer("3000,500");
                ObjectId dragged = BlockTools.PutBlock(attr, Point3d.Origin, new Scale3d(0, 0, 0));

                TestHost.Answer("100,100", "90");
                ObjectId turned = BlockTools.PutBlockAndRotate(attr, Point3d.Origin, new Scale3d(0, 0, 0));
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockReference first = (BlockReference)tr.GetObject(atPoint, OpenMode.ForRead);
                    Assert.Equal(new object[] { "SB001_1", new Point3d(2000, 1000, 0), 1.0 }, new object[] { first.Name, first.Position, first.ScaleFactors.X });
                    Assert.Equal(new Point3d(3000, 500, 0), ((BlockReference)tr.GetObject(dragged, OpenMode.ForRead)).Position);
                    BlockReference third = (BlockReference)tr.GetObject(turned, OpenMode.ForRead);
                    Assert.Equal(new Point3d(100, 100, 0), third.Position);
                    Assert.Equal(System.Math.PI / 2, third.Rotation, 6);
                }
                Assert.Equal("CODE", atPoint.GetAttributeInBlockReference("TEXT"));
            }
            finally
            {
                AppInstance.CloseDatabase();
            }
        }

        /// <summary>
        /// Job 31: a bin's dynamic properties are read, written, and carried to another bin through their JSON; the
        /// resized bin still answers its block's own name, not the anonymous "*U" one.
        /// </summary>
        [Fact]
        public void DynamicPropertiesAreReadWrittenAndCarriedThroughJson()
        {
            Database db = TestHost.NewDrawing().Database;
            AppInstance.localdb = DBHandler.CreateDB();
            try
            {
                BaseAttr attr = PropertyTools.NewAttr("D0009");
                ObjectId bin = BlockTools.PutBlock(attr, new Point3d(5000, 0, 0), new Scale3d(0, 0, 0));
                ObjectId other = BlockTools.PutBlock(attr, new Point3d(9000, 0, 0), new Scale3d(0, 0, 0));
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Assert.True(bin.IsDynamic());
                    Assert.Equal("3000", bin.GetDynBlockValue("高"));
                    bin.SetDynBlockValue("直径", 1500);
                    Assert.Equal(1500.0, bin.GetDynPropItemValue("直径"));

                    string json = bin.GetDynPropertiesJson();
                    Assert.Equal(new[] { "高", "直径", "Origin" }, DynamicBlockTools.GetDynPropertiesForJson(json).Select(p => p.Name));
                    other.SetDynamic(json);
                    Assert.Equal("1500", other.GetDynBlockValue("直径"));
                    Assert.StartsWith("*U", ((BlockReference)tr.GetObject(other, OpenMode.ForRead)).Name);
                    tr.Commit();
                }
                Assert.Equal("cang_1", other.BlockName());
            }
            finally
            {
                AppInstance.CloseDatabase();
            }
        }

        /// <summary>
        /// Job 29: importing a drawing's blocks keeps a definition the drawing already has under the suffixed name (the
        /// destination is checked, not the file).
        /// </summary>
        [Fact]
        public void ImportKeepsABlockTheDrawingAlreadyHas()
        {
            Database source = TestHost.NewDrawing().Database;
            DefineBlock(source, "VALVE", new Circle(Point3d.Origin, Vector3d.ZAxis, 10), new Circle(Point3d.Origin, Vector3d.ZAxis, 20));
            string file = Path.Combine(Path.GetTempPath(), "VALVE_2.dwg");
            source.SaveAs(file, DwgVersion.Newest);

            Database db = TestHost.NewDrawing().Database;
            ObjectId own = DefineBlock(db, "VALVE_2", new Line(Point3d.Origin, new Point3d(1, 0, 0)));
            db.ImportBlocksFromDwg(file);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                Assert.Equal(own, table["VALVE_2"]);
                Assert.Single(((BlockTableRecord)tr.GetObject(own, OpenMode.ForRead)).Cast<ObjectId>());
            }
        }

        /// <summary>
        /// Jobs 29 and 30, error paths: a cancelled drag places nothing and a cancelled paste leaves the drawing as it was; a missing
        /// drawing file imports nothing.
        /// </summary>
        [Fact]
        public void CancelledPlacingOrPastingAndMissingFilesChangeNothing()
        {
            Database source = TestHost.NewDrawing().Database;
            LinqToCAD.AddToModelSpace(source, new Line(Point3d.Origin, new Point3d(0, 300, 0)));
            string file = Path.Combine(Path.GetTempPath(), "LINE_1.dwg");
            source.SaveAs(file, DwgVersion.Newest);

            Database db = TestHost.NewDrawing().Database;
            DefineBlock(db, "B1", new Line(Point3d.Origin, new Point3d(100, 50, 0)));
            BaseAttr attr = new BaseAttr { BlockName = "B1" };
            TestHost.Answer("");
            Assert.True(BlockTools.PutBlock(attr, Point3d.Origin, new Scale3d(0, 0, 0)).IsNull);
            TestHost.Answer("");
            Assert.False(db.ImportFileForPaste(file));
            Assert.Equal(0, db.GetDbModelSpaceEntities().Count);

            Assert.Equal(string.Empty, db.ImportBlocksFromDwg(Path.Combine(Path.GetTempPath(), "NONE_1.dwg")));
        }

        /// <summary>A block definition made of the given entities.</summary>
        private static ObjectId DefineBlock(Database db, string name, params Entity[] entities)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                BlockTableRecord record = new BlockTableRecord { Name = name };
                ObjectId id = table.Add(record);
                tr.AddNewlyCreatedDBObject(record, true);
                foreach (Entity entity in entities)
                {
                    record.AppendEntity(entity);
                    tr.AddNewlyCreatedDBObject(entity, true);
                }
                tr.Commit();
                return id;
            }
        }

        /// <summary>An attribute definition with an empty text.</summary>
        private static AttributeDefinition Tag(string tag)
        {
            return new AttributeDefinition { Tag = tag, Position = new Point3d(0, 10, 0), Height = 10 };
        }
    }
}
