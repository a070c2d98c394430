/*
 * xUnit tests that build small drawings in a new test document and then check the hole, dividing
 * and bin drawing tools. Each test sets up block definitions, references and XData through the
 * private helpers at the end of the class, calls one or more tool methods inside a transaction,
 * and asserts on positions, dynamic property values, XData, links and groups. Definition creates a
 * block definition or reuses one that already has the name. Place and Insert add references to
 * model space, Mark writes XData pairs, and Set and Dyn write and read dynamic properties. Tests
 * that read the catalogue first rebuild the local database, and Dispose closes it after every
 * test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FSCommon;
using FSCommon.DB;
using Xunit;
using ZenleVio.CAD;
using ZenleVio.CAD.Core;
using ZenleVio.CAD.DrawingTools;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Jobs 40 (HoleDrawingTools.GetHoleDrawingTag), 41 and 42: bins and hoppers, partitions, holes between floors.
    /// </summary>
    public class BinHoleDividingTests : System.IDisposable
    {
        /// <summary>Closes the local database that a bin test opened, as the other tests find it.</summary>
        public void Dispose()
        {
            // xUnit creates a new instance for each test and disposes it afterwards, so this runs
            // after every test, including tests that never opened the local database.
            AppInstance.CloseDatabase();
        }

        /// <summary>Job 40: the embedded parts inside each floor block are counted by type, model, load and vibration.</summary>
        [Fact]
        public void Job40_HoleDrawingTagCountsEmbeddedPartsBySpecification()
        {
            Database db = TestHost.NewDrawing().Database;
            // The embedded part is a 100 x 100 block; the floor below gets width 0 and so has no
            // outline, only the parts added to it next.
            ObjectId part = Definition(db, "EMB", 100, 100);
            ObjectId floor = Definition(db, "FLOOR-1", 0, 0);
            List<ObjectId> parts = new List<ObjectId>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord record = (BlockTableRecord)tr.GetObject(floor, OpenMode.ForWrite);
                // Adds five parts inside the floor definition at x = 0, 500, 1000, 1500 and 2000.
                // The part at i == 3 is made invisible.
                for (int i = 0; i < 5; i++)
                {
                    BlockReference br = new BlockReference(new Point3d(i * 500, 0, 0), part) { Visible = i != 3 };
                    parts.Add(record.AppendEntity(br));
                    tr.AddNewlyCreatedDBObject(br, true);
                }
                tr.Commit();
            }
            // Four load rows go to parts 0 to 3, and part 3 is the hidden one. The expected counts
            // show which parts are counted: rows 0 and 1 give the count of 2, and row 2 gives the
            // count of 1.
            string[][] loads = { new[] { "ZYM_100_200", "5kN" }, new[] { "ZYM_100_200", "5kN" }, new[] { "DYM_50_50", "3kN" }, new[] { "ZYM_100_200", "5kN" } };
            for (int i = 0; i < 4; i++)
            {
                // Each part gets its row as a five-string XData list under the application name
                // used by Load.
                XDataTools.AddXData(parts[i], "埋件荷载", Load("1", loads[i][0], loads[i][1], "低", "0"));
            }
            // Part 4 gets only four values, with no trailing "0". The assertions below expect this
            // part to be left out of the counts.
            XDataTools.AddXData(parts[4], "埋件荷载", Load("1", "ZYM_100_200", "5kN", "低"));
            // The tool is given this reference to the floor, not the floor definition, so the
            // parts are reached through the block the reference points to.
            ObjectId floorRef = Insert(db, floor, Point3d.Origin);

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The lookups below build new key objects, so they rely on EmbeddedTypeModel
                // comparing equal by its four fields. The model text is expected with hyphens, for
                // example "ZYM_100_200" gives "100-200".
                Dictionary<MakeDrawingBase.EmbeddedTypeModel, int> tags = HoleDrawingTools.GetHoleDrawingTag(tr, new List<BlockReference> { (BlockReference)tr.GetObject(floorRef, OpenMode.ForRead) });
                Assert.Equal(2, tags.Count);
                Assert.Equal(2, tags[new MakeDrawingBase.EmbeddedTypeModel { EmbeddedType = "正预埋件", EmbeddedModel = "100-200", Load = "5kN", Vibration = "低" }]);
                Assert.Equal(1, tags[new MakeDrawingBase.EmbeddedTypeModel { EmbeddedType = "倒预埋件", EmbeddedModel = "50-50", Load = "3kN", Vibration = "低" }]);
                tr.Commit();
            }
        }

        /// <summary>
        /// Job 42: a partition line in a frame is copied into every level frame by the frames' offset (heights read from
        /// the levels), and each frame gets the devices its lines cross.
        /// </summary>
        [Fact]
        public void Job42_PartitionsAreCopiedToEveryLevelAndFindTheDevicesTheyCross()
        {
            Database db = TestHost.NewDrawing().Database;
            LineTypeTools.CreateLineType();
            // The source frame sits at the origin; the two level frames share its 10000 x 8000
            // size and sit 20000 and 40000 higher, which is the offset each copy takes.
            ObjectId frame = Place(db, "TK", Point3d.Origin, 10000, 8000, "FrameBoardTag", "");
            ObjectId level1 = Place(db, "LV", new Point3d(0, 20000, 0), 10000, 8000, "AxisTag", "", "DrawingStyle", "LEVEL", "Floor", "一层", "DesignHeight", "0", "TopDesignHeight", "6000");
            ObjectId level2 = Place(db, "LV", new Point3d(0, 40000, 0), 10000, 8000, "AxisTag", "", "DrawingStyle", "LEVEL", "Floor", "二层", "DesignHeight", "3000", "TopDesignHeight", "6000");
            // The device covers x 1900..2100 and y 42000..42200. The line's copy in level 2 runs
            // at y = 2100 + 40000 = 42100 from x 1000 to 4000, so it crosses this device.
            ObjectId device = Place(db, "SB", new Point3d(1900, 42000, 0), 200, 200, "DeviceTag", "");
            // This device covers x 5000..5200 in level 1, past the copy's end at x 4000, so level
            // 1 is expected to find no device.
            Place(db, "SB", new Point3d(5000, 22000, 0), 200, 200, "DeviceTag", "");
            // The dividing line lies inside the frame at the origin, at y 2100.
            ObjectId lineId = LinqToCAD.AddToModelSpace(db, new Line(new Point3d(1000, 2100, 0), new Point3d(4000, 2100, 0)));

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Line line = (Line)tr.GetObject(lineId, OpenMode.ForRead);
                string top = null;
                Dictionary<BlockReference, double> heights = null;
                // top and heights start as null and are filled by the call through ref.
                Dictionary<BlockReference, List<Curve>> copies = DividingDrawingTools.CopyDividing(tr, new List<Curve> { line }, line, ref top, ref heights);

                // "6000" is the TopDesignHeight that both levels carry.
                Assert.Equal("6000", top);
                Assert.Equal(new[] { 0d, 3000d }, heights.OrderBy(h => h.Value).Select(h => h.Value));
                // The source frame is expected among the keys along with both levels. Sorting by
                // handle puts the keys in creation order.
                Assert.Equal(new[] { frame, level1, level2 }, copies.Keys.Select(k => k.ObjectId).OrderBy(id => id.Handle.Value));
                Curve copy = copies.Single(c => c.Key.ObjectId == level2).Value.Single();
                Assert.Equal(new Point3d(1000, 42100, 0), copy.StartPoint);
                Assert.Equal(new Point3d(4000, 42100, 0), copy.EndPoint);

                Dictionary<BlockReference, List<BlockReference>> hit = DividingDrawingTools.FindDeviceByLine(tr, copies);
                Assert.Equal(new[] { device }, hit.Single(h => h.Key.ObjectId == level2).Value.Select(b => b.ObjectId));
                Assert.Empty(hit.Single(h => h.Key.ObjectId == level1).Value);
                tr.Commit();
            }
        }

        /// <summary>
        /// Job 42: a hole marked IsCopyVirtical in the upper frame of one floor moves its linked copy on another floor to
        /// the same place in that floor's upper frame, and the two are linked both ways.
        /// </summary>
        [Fact]
        public void Job42_HoleIsPropagatedToItsCopyOnAnotherFloor()
        {
            Database db = TestHost.NewDrawing().Database;
            // Each of floors 1 and 2 has an Upper and an Under frame. The Upper frames are at
            // (0,0) and (0,20000).
            Place(db, "TK", Point3d.Origin, 10000, 8000, "FrameBoardTag", "", "DrawingStyle", "Upper", "Floor", "一层", "FloorNo", "1");
            Place(db, "TK", new Point3d(20000, 0, 0), 10000, 8000, "FrameBoardTag", "", "DrawingStyle", "Under", "Floor", "一层", "FloorNo", "1");
            Place(db, "TK", new Point3d(0, 20000, 0), 10000, 8000, "FrameBoardTag", "", "DrawingStyle", "Upper", "Floor", "二层", "FloorNo", "2");
            Place(db, "TK", new Point3d(20000, 20000, 0), 10000, 8000, "FrameBoardTag", "", "DrawingStyle", "Under", "Floor", "二层", "FloorNo", "2");
            // The hole on floor 2 starts at (5000,25000) so that the move to the new place can be
            // seen.
            ObjectId copy = Place(db, "HOLE", new Point3d(5000, 25000, 0), 300, 300, "DrawingStyle", "Upper", "FloorNo", "2");
            // RefHandle holds the copy's handle as a decimal string of Handle.Value.
            // IsCopyVirtical is the flag that asks for the hole to be passed on.
            ObjectId hole = Place(db, "HOLE", new Point3d(1000, 1500, 0), 300, 300, "DrawingStyle", "Upper", "FloorNo", "1", "IsCopyVirtical", "True", "RefHandle", copy.Handle.Value.ToString());

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                HoleDrawingTools.MakeVerticalViewAndHoleView(tr, emEntityType.FrameBoard, "一层", emHoleDirection.Up, new List<ObjectId> { hole });
                // The hole sits at (1000,1500) in floor 1's Upper frame at (0,0). The same offset
                // from floor 2's Upper frame at (0,20000) gives (1000,21500).
                Assert.Equal(new Point3d(1000, 21500, 0), ((BlockReference)tr.GetObject(copy, OpenMode.ForRead)).Position);
                tr.Commit();
            }
            // The links are checked after the commit, so they must have been written to the
            // database.
            Assert.Contains(hole, RefHandleTools.GetRefHandleIds(copy, false));
            Assert.Contains(copy, RefHandleTools.GetRefHandleIds(hole, false));
        }

        /// <summary>
        /// Job 41: a bin's hoppers take its size (diameter as the hopper's length in the top view) and position; a hopper
        /// ("cangdou…") passed on its own is not taken for a bin ("cang…"), so the others of its group stay (slip).
        /// </summary>
        [Fact]
        public void Job41_HoppersFollowTheirBinButNotAnotherHopper()
        {
            Database db = TestHost.NewDrawing().Database;
            ObjectId bin, hopper, other;
            Hoppers(db, out bin, out hopper, out other);

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Only the hopper is passed. The other hopper in the group must keep its position
                // and its length of 500.
                BinDrawingTools.ModifyBinDynamicProp(tr, new List<ObjectId> { hopper });
                BlockReference kept = (BlockReference)tr.GetObject(other, OpenMode.ForRead);
                Assert.Equal(new Point3d(9000, 0, 0), kept.Position);
                Assert.Equal(500d, Dyn(kept, "长"));

                // Passing the bin makes both hoppers take the bin's position (3000,3000). The
                // bin's diameter 1800 becomes their length, and the bin's height 4000 becomes
                // their height.
                Assert.True(BinDrawingTools.ModifyBinDynamicProp(tr, new List<ObjectId> { bin }));
                foreach (ObjectId id in new[] { hopper, other })
                {
                    BlockReference moved = (BlockReference)tr.GetObject(id, OpenMode.ForRead);
                    Assert.Equal(new Point3d(3000, 3000, 0), moved.Position);
                    Assert.Equal(1800d, Dyn(moved, "长"));
                    Assert.Equal(4000d, Dyn(moved, "高"));
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Job 41: a circle becomes a round bin ("cang" of the catalogue, all-direction style) placed on its outline and
        /// sized to it, with the fallback height when no frame holds it; the outline is erased. A rectangle becomes a
        /// square bin ("Fcang"). MakeBin places the round bin's elevation in a point-hole frame and its hopper on it.
        /// </summary>
        [Fact]
        public void Job41_OutlinesBecomeBinsAndBinElevations()
        {
            Database db = TestHost.NewDrawing().Database;
            // Bin creation reads the catalogue, so it starts from a rebuilt local database.
            FreshLocalDatabase();
            // A circle with centre (1000,1000) and radius 300 is used as a bin outline.
            ObjectId circle = LinqToCAD.AddToModelSpace(db, new Circle(new Point3d(1000, 1000, 0), Vector3d.ZAxis, 300));
            // The starting value VALVE is overwritten by the call through ref; the next assertion
            // expects ROUND for a circle.
            emBinType type = emBinType.VALVE;
            List<ObjectId> bins;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                bins = BinDrawingTools.TransPolyLine2Bin(tr, new List<ObjectId> { circle }, ref type);
                tr.Commit();
            }

            Assert.Equal(emBinType.ROUND, type);
            ObjectId bin = Assert.Single(bins);
            Assert.True(circle.IsErased);
            Assert.Equal("cang", XDataTools.GetXDataValue(bin, "GroupName"));
            Assert.Equal("ROUND", XDataTools.GetXDataValue(bin, "BinType"));
            // No frame holds the circle, so the DeviceHeight written is "1500", the height used
            // when no frame gives one.
            Assert.Equal("1500", XDataTools.GetXDataValue(bin, "DeviceHeight"));
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockReference br = (BlockReference)tr.GetObject(bin, OpenMode.ForRead);
                // The position is the outline's lower-left corner: 1000 − 300 = 700 on each axis.
                // The diameter is 2 × 300 = 600.
                Assert.Equal(new Point3d(700, 700, 0), br.Position);
                Assert.Equal(600d, Dyn(br, "直径"));
                tr.Commit();
            }

            Polyline outline = new Polyline();
            // The rectangle is 1000 wide and 500 high, and the test expects these as the square
            // bin's 长 and 宽.
            outline.CreateRectangle(new Point3d(3000, 0, 0), new Point3d(4000, 500, 0));
            ObjectId rectangle = LinqToCAD.AddToModelSpace(db, outline);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockReference square = (BlockReference)tr.GetObject(Assert.Single(BinDrawingTools.TransPolyLine2Bin(tr, new List<ObjectId> { rectangle }, ref type)), OpenMode.ForRead);
                // Dyn returns a boxed double, so 1000d and 500d compare equal to the values held
                // in the object array.
                Assert.Equal(new object[] { emBinType.BIG_SMALL, "Fcang", 1000d, 500d }, new[] { type, XDataTools.GetXDataValue(square.ObjectId, "GroupName"), Dyn(square, "长"), Dyn(square, "宽") });
                tr.Commit();
            }

            // The plan frame at the origin contains the round bin at (700,700) and gives a
            // DesignHeight of 3000.
            ObjectId plan = Place(db, "TK", Point3d.Origin, 5000, 5000, "DesignHeight", "3000");
            ObjectId frame = Place(db, "TK", new Point3d(20000, 0, 0), 5000, 5000, "DrawingStyle", "HoleV");
            // The map pairs each plan frame with the bins it holds; frame is the HoleV frame that
            // receives the elevation.
            Assert.True(BinDrawingTools.MakeBin(new Dictionary<ObjectId, List<ObjectId>> { { plan, new List<ObjectId> { bin } } }, frame, new List<ObjectId> { bin }, emBinType.ROUND, emBinType.ROUND));
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                // The HoleV frame has the same DrawingStyle itself, so it is excluded by id.
                BlockReference[] placed = space.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>().Where(b => b.ObjectId != frame && XDataTools.GetXDataValue(b, "DrawingStyle") == "HoleV").ToArray();
                Assert.Equal(new[] { "cang", "cangdou" }, placed.Select(b => XDataTools.GetXDataValue(b, "GroupName")));
                // The expected x, 19300, is the HoleV frame's x of 20000 less the bin's x of 700.
                // The expected y, 3000, equals the plan frame's DesignHeight.
                Assert.All(placed, b => Assert.Equal(new Point3d(19300, 3000, 0), b.Position));
                // The bin and the hopper placed in the elevation must form one group, listed in
                // the same order as found in the space.
                Assert.Equal(placed.Select(b => b.ObjectId), GroupTools.GetGroupItem(tr, placed[0].ObjectId));
                tr.Commit();
            }
            // The tools must finish without raising any dialog.
            Assert.Empty(TestHost.Dialogs);
        }

        /// <summary>
        /// Job 41: the height ("高") of a bin's elevation copy is carried to its bin in plan (through the catalogue's
        /// all-direction row) and written as DeviceHeight on the bin and its copies.
        /// </summary>
        [Fact]
        public void Job41_BinHeightEditedInAnElevationReachesTheBin()
        {
            Database db = TestHost.NewDrawing().Database;
            FreshLocalDatabase();
            // The same block serves both the plan bin and its elevation copy. 直径 and 高 start at
            // 1000 and 3000.
            ObjectId block = Definition(db, "cang_1", 1000, 1000, Prop("直径", 1000d), Prop("高", 3000d));
            ObjectId bin = Insert(db, block, Point3d.Origin);
            ObjectId elevation = Insert(db, block, new Point3d(20000, 0, 0));
            // The two RefHandle values point each reference at the other, which is how the
            // elevation finds its bin.
            Mark(bin, "BlockName", "cang_1", "GroupName", "cang", "BinType", "ROUND", "DeviceHeight", "1500", "RefHandle", elevation.Handle.Value.ToString());
            Mark(elevation, "BlockName", "cang_1", "GroupName", "cang", "BinType", "ROUND", "DrawingStyle", "HoleV", "RefHandle", bin.Handle.Value.ToString());
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Only the elevation's height is changed; the bin still holds 3000 until the
                // update.
                Set(tr, elevation, "高", 4000d);
                Assert.True(BinDrawingTools.UpdateElevationBinStyle(tr, new List<ObjectId> { elevation }));
                Assert.Equal(4000d, Dyn((BlockReference)tr.GetObject(bin, OpenMode.ForRead), "高"));
                tr.Commit();
            }
            // DeviceHeight is written as the text "4000" on both the bin and the elevation,
            // replacing the bin's earlier "1500".
            Assert.Equal("4000", XDataTools.GetXDataValue(bin, "DeviceHeight"));
            Assert.Equal("4000", XDataTools.GetXDataValue(elevation, "DeviceHeight"));
            Assert.Empty(TestHost.Dialogs);
        }

        /// <summary>A bin "cang" (diameter 1800, height 4000) and its two hoppers "cangdou" in one group, all in the top view.</summary>
        private static void Hoppers(Database db, out ObjectId bin, out ObjectId hopper, out ObjectId other)
        {
            // Both blocks carry 高 3000 so that the copy of the bin's 4000 can be seen. The
            // hopper's 长 of 1000 is replaced by 700 and 500 below.
            ObjectId binBlock = Definition(db, "cang_1", 1000, 1000, Prop("直径", 1000d), Prop("高", 3000d));
            ObjectId hopperBlock = Definition(db, "cangdou_1", 1000, 500, Prop("长", 1000d), Prop("高", 3000d));
            bin = Insert(db, binBlock, new Point3d(3000, 3000, 0));
            hopper = Insert(db, hopperBlock, new Point3d(6000, 0, 0));
            other = Insert(db, hopperBlock, new Point3d(9000, 0, 0));
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Set(tr, bin, "直径", 1800d);
                Set(tr, bin, "高", 4000d);
                Set(tr, hopper, "长", 700d);
                Set(tr, other, "长", 500d);
                // All three references share the group "H_1", through which a bin reaches its
                // hoppers.
                GroupTools.AddGroup(tr, "H_1", new List<ObjectId> { bin, hopper, other });
                tr.Commit();
            }
            foreach (ObjectId id in new[] { bin, hopper, other })
            {
                // BlockName is read from each reference, giving cang_1 or cangdou_1.
                Mark(id, "BlockName", BlockTools.BlockName(id), "BinType", "ROUND", "DrawingStyle", "Top");
            }
        }

        private static void FreshLocalDatabase()
        {
            // The local database is closed before its file is deleted. A new one is then created
            // and stored in AppInstance.localdb.
            AppInstance.CloseDatabase();
            File.Delete(Path.Combine(Utilities.GetDllPath(), "Resources", "Data", "localdb.db"));
            AppInstance.localdb = DBHandler.CreateDB();
        }

        private static DynamicBlockReferenceProperty Prop(string name, double value)
        {
            // Builds a property definition with this name and starting value for Definition.
            return new DynamicBlockReferenceProperty(name, value, 40, false, null);
        }

        private static object Dyn(BlockReference br, string name)
        {
            // Single throws when the property is missing or appears more than once. The value
            // comes back as an object, so tests compare it with double literals.
            return br.DynamicBlockReferencePropertyCollection.Cast<DynamicBlockReferenceProperty>().Single(p => p.PropertyName == name).Value;
        }

        private static void Set(Transaction tr, ObjectId id, string name, double value)
        {
            BlockReference br = (BlockReference)tr.GetObject(id, OpenMode.ForWrite);
            // The reference is opened for write in the caller's transaction, so the change lasts
            // only if that transaction commits.
            br.DynamicBlockReferencePropertyCollection.Cast<DynamicBlockReferenceProperty>().Single(p => p.PropertyName == name).Value = value;
        }

        private static TypedValueList Load(params string[] values)
        {
            // The registered application name comes first, followed by one ASCII string entry for
            // each value.
            TypedValueList list = new TypedValueList { new TypedValue((int)DxfCode.ExtendedDataRegAppName, "埋件荷载") };
            list.AddRange(values.Select(v => new TypedValue((int)DxfCode.ExtendedDataAsciiString, v)));
            return list;
        }

        /// <summary>A block definition outlined by a width x height rectangle (none when 0), with these dynamic properties.</summary>
        private static ObjectId Definition(Database db, string name, double width, double height, params DynamicBlockReferenceProperty[] props)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                // An existing definition is returned unchanged, and width, height and props are
                // then ignored. Place puts the size in the name for this reason.
                if (table.Has(name))
                {
                    return table[name];
                }
                BlockTableRecord record = new BlockTableRecord { Name = name };
                record.DynamicPropertyDefinitions.AddRange(props);
                ObjectId id = table.Add(record);
                tr.AddNewlyCreatedDBObject(record, true);
                // A width of 0 leaves the definition empty, as with FLOOR-1.
                if (width > 0)
                {
                    Polyline outline = new Polyline();
                    outline.CreateRectangle(Point3d.Origin, new Point3d(width, height, 0));
                    record.AppendEntity(outline);
                    tr.AddNewlyCreatedDBObject(outline, true);
                }
                tr.Commit();
                return id;
            }
        }

        private static ObjectId Insert(Database db, ObjectId block, Point3d position)
        {
            // The new reference is added to model space, and its id is returned for later XData
            // and lookups.
            return LinqToCAD.AddToModelSpace(db, new BlockReference(position, block));
        }

        /// <summary>A reference of a width x height block placed in model space, with XData key/value pairs.</summary>
        private static ObjectId Place(Database db, string name, Point3d position, double width, double height, params string[] xdata)
        {
            // The definition name carries the size, for example "TK_10000x8000", so blocks that
            // share a name but differ in size get separate definitions.
            ObjectId id = Insert(db, Definition(db, name + "_" + width + "x" + height, width, height), position);
            Mark(id, xdata);
            return id;
        }

        private static void Mark(ObjectId id, params string[] xdata)
        {
            // xdata is read as key/value pairs, so it must hold an even number of strings; with an
            // odd count, xdata[i + 1] runs past the end.
            for (int i = 0; i < xdata.Length; i += 2)
            {
                XDataTools.AddXData(id, xdata[i], xdata[i + 1]);
            }
        }
    }
}
