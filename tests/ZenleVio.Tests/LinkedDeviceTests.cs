using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FSCommon;
using Xunit;
using ZenleVio.CAD;
using ZenleVio.CAD.Core;
using ZenleVio.CAD.DrawingTools;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Jobs 39 and 40: devices kept in step with their linked copies (MakeDrawingBase, DeviceDrawingTools), hole tags
    /// with the loads of the embedded parts. Frames and devices are block references carrying the XData the code reads;
    /// links are RefHandle XData.
    /// </summary>
    public class LinkedDeviceTests
    {
        /// <summary>
        /// Job 39: a device moved from the first floor's plan into the second floor's takes its linked copy one floor up
        /// too, and both take the floor of the frame they now sit in (MoveObject, run at the end of MOVE).
        /// </summary>
        [Fact]
        public void Job39_MovedDeviceTakesItsCopyAlongToTheFloorAbove()
        {
            Database db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Level(db, 0);
                ObjectId floor1 = Frame(db, new Point3d(0, 0, 0), "PlaneGraph", "一层", "00904-06", 0);
                ObjectId floor2 = Frame(db, new Point3d(0, 20000, 0), "PlaneGraph", "二层", "00904-07", 4000);
                ObjectId floor3 = Frame(db, new Point3d(0, 40000, 0), "PlaneGraph", "三层", "00904-08", 8000);
                ObjectId device = Device(db, new Point3d(2000, 3000, 0), "DIM", "00904-06");
                ObjectId copy = Device(db, new Point3d(2000, 23000, 0), "DIM", "00904-07");
                Link(device, copy);

                ((BlockReference)tr.GetObject(device, OpenMode.ForWrite)).Position = new Point3d(2500, 23500, 0);
                MakeDrawingBase.MoveObject(tr, new List<ObjectId> { device });

                Assert.Equal(new Point3d(2500, 43500, 0), Position(tr, copy));
                Assert.Equal("00904-08", XDataTools.GetXDataValue(copy, "FloorNo"));
                Assert.Equal("00904-07", XDataTools.GetXDataValue(device, "FloorNo"));
                Assert.Empty(TestHost.Dialogs);
                tr.Commit();
            }
        }

        /// <summary>
        /// Job 39: a device that runs through floors (IsCopyVirtical) has a copy in each floor its height reaches, and
        /// loses the copies of floors it no longer reaches (DeviceDrawingTools.CopyDeviceForFloor, after COPY and on a
        /// height edit).
        /// </summary>
        [Fact]
        public void Job39_DeviceThroughFloorsHasACopyOnEachFloorItReaches()
        {
            Database db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Frame(db, new Point3d(0, 0, 0), "PlaneGraph", "一层", "00904-06", 0);
                Frame(db, new Point3d(0, 20000, 0), "PlaneGraph", "二层", "00904-07", 4000);
                Frame(db, new Point3d(0, 40000, 0), "PlaneGraph", "三层", "00904-08", 8000);
                ObjectId bin = Device(db, new Point3d(2000, 3000, 0), "DIM", "00904-06");
                XDataTools.AddXData(bin, "IsCopyVirtical", "True");
                XDataTools.AddXData(bin, "DeviceHeight", "9000");

                List<DynamicItem> items = null;
                DeviceDrawingTools.CopyDeviceForFloor(tr, PropertyTools.GetProperty(bin, tr), ref items);
                List<ObjectId> copies = RefHandleTools.GetRefHandleIds(bin, false);
                Assert.Equal(new[] { "00904-07", "00904-08" }, copies.Select(c => XDataTools.GetXDataValue(c, "FloorNo")));
                Assert.Equal(new Point3d(2000, 23000, 0), Position(tr, copies[0]));
                Assert.Equal("True", XDataTools.GetXDataValue(copies[1], "IsCopyObj"));

                XDataTools.ModXData(bin, "DeviceHeight", "5000");
                DeviceDrawingTools.CopyDeviceForFloor(tr, PropertyTools.GetProperty(bin, tr), ref items);
                Assert.Equal(new[] { copies[0] }, RefHandleTools.GetRefHandleIds(bin, false));
                Assert.True(copies[1].IsErased);
                tr.Commit();
            }
        }

        /// <summary>
        /// Job 40: a plate opening is labelled with the count and load of the embedded parts it holds; labelling it again
        /// replaces the label (RemoveAndRebuildHoleTag, run when an opening moves).
        /// </summary>
        [Fact]
        public void Job40_OpeningIsLabelledWithItsEmbeddedPartsAndRelabelled()
        {
            Database db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId part = Block(db, tr, "PART", 100, 100);
                ObjectId holeBlock = Block(db, tr, "HOLE", 2000, 1000);
                BlockTableRecord holeRecord = (BlockTableRecord)tr.GetObject(holeBlock, OpenMode.ForWrite);
                foreach (double x in new[] { 300.0, 1500.0 })
                {
                    BlockReference nested = new BlockReference(new Point3d(x, 400, 0), part);
                    ObjectId nestedId = holeRecord.AppendEntity(nested);
                    tr.AddNewlyCreatedDBObject(nested, true);
                    XDataTools.AddXData(nestedId, "埋件荷载", Values("埋件荷载", "1", "ZYM_M20_1", "2.5", "", "0"));
                }
                ObjectId hole = LinqToCAD.AddToModelSpace(db, new BlockReference(new Point3d(5000, 5000, 0), holeBlock));
                XDataTools.AddXData(hole, "DrawingStyle", emEntityStyle.板开洞.ToString());

                MakeDrawingBase.RemoveAndRebuildHoleTag(tr, hole);
                Assert.Equal(@"2-正预埋件M20-1\P2.5T/块,振动：", Labels(tr, db).Single().MText.Contents);
                MakeDrawingBase.RemoveAndRebuildHoleTag(tr, hole, emHoleTagStyle.Hole);

                MLeader label = Labels(tr, db).Single();
                Assert.Equal(@"2-荷载点\P2.5T/块", label.MText.Contents);
                Assert.Contains(hole, RefHandleTools.GetRefHandleIds(label.ObjectId, false));
                Assert.Equal(new[] { hole, label.ObjectId }, GroupTools.GetGroupItem(tr, hole));
                tr.Commit();
            }
        }

        /// <summary>
        /// Job 39, concealed/exposed holes: the hole drawing passes Up and Down, which MoveHoleFrameTarget reads as Shag
        /// and Embed, so an existing counterpart follows its device; a device without GroupName, one without links after
        /// one with links (slip: it took over the earlier device's counterpart), one without links or image row (slip: the
        /// run ended), and an inverted one with no frame of its floor to go by (slip: an error) are passed over without
        /// ending the run.
        /// </summary>
        [Fact]
        public void Job39_HoleDrawingMovesTheCounterpartsInBothDirections()
        {
            Database db = TestHost.NewDrawing().Database;
            AppInstance.localdb = FSCommon.DB.DBHandler.CreateDB();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId upper = Frame(db, new Point3d(0, 0, 0), "Upper", "一层", "00904-06", 0);
                ObjectId under = Frame(db, new Point3d(20000, 0, 0), "Under", "一层", "00904-06", 0);
                Frame(db, new Point3d(0, 40000, 0), "HoleHFrmae", "二层", "00904-06", 4000);
                ObjectId up = Device(db, new Point3d(1000, 1000, 0), "DIM", "00904-06");
                ObjectId upCounterpart = Device(db, new Point3d(99000, 0, 0), "HoleVFrmae", "00904-06");
                ObjectId down = Device(db, new Point3d(21000, 2000, 0), "DIM", "00904-06");
                ObjectId downCounterpart = Device(db, new Point3d(99000, 0, 0), "HoleHFrmae", "00904-06");
                ObjectId nameless = Device(db, new Point3d(22000, 2000, 0), "DIM", "00904-06");
                XDataTools.RemoveXData(nameless, "GroupName");
                ObjectId lone = Device(db, new Point3d(3000, 3000, 0), "DIM", "00904-06");
                ObjectId loneDown = Device(db, new Point3d(23000, 3000, 0), "DIM", "00904-06");
                ObjectId upInverted = Device(db, new Point3d(4000, 4000, 0), "DIM", "00904-06");
                ObjectId upInvertedCounterpart = Device(db, new Point3d(99000, 0, 0), "HoleVFrmae", "00904-06");
                XDataTools.AddXData(upInvertedCounterpart, "IsInvertedEmbed", "True");
                ObjectId downInverted = Device(db, new Point3d(24000, 4000, 0), "DIM", "00904-06");
                XDataTools.AddXData(downInverted, "IsInvertedEmbed", "True");
                XDataTools.AddXData(downInverted, "Floor", "二层");
                Link(up, upCounterpart);
                Link(down, downCounterpart);
                Link(upInverted, upInvertedCounterpart);
                Link(downInverted, Device(db, new Point3d(99000, 0, 0), "HoleHFrmae", "00904-06"));

                HoleDrawingTools.MakeVerticalViewAndHoleView(tr, emEntityType.DrawingAxis, "一层", emHoleDirection.Up, new List<ObjectId> { upInverted, up, lone });
                HoleDrawingTools.MakeVerticalViewAndHoleView(tr, emEntityType.DrawingAxis, "一层", emHoleDirection.Down, new List<ObjectId> { nameless, loneDown, downInverted, down });

                Assert.Equal(new Point3d(21000, 1000, 0), Position(tr, upCounterpart));
                Assert.Equal(new Point3d(1000, 2000, 0), Position(tr, downCounterpart));
                tr.Commit();
            }
        }

        /// <summary>
        /// Job 39 (slip): a device moved in a hole frame whose copy hangs from the floor above (inverted embed) sends the
        /// copy to the plan frame one step lower by design height, the lowest one included (it was never reached).
        /// </summary>
        [Fact]
        public void Job39_UpwardCopyFromHoleFrameReachesTheLowestPlanFrame()
        {
            Database db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Level(db, 9000);
                ObjectId lowest = Frame(db, new Point3d(0, 0, 0), "PlaneGraph", "地下室", "00904-04", -4000);
                ObjectId hole = Frame(db, new Point3d(0, 20000, 0), "HoleGraph", "一层", "00904-06", 0);
                Frame(db, new Point3d(0, 40000, 0), "PlaneGraph", "二层", "00904-07", 4000);
                ObjectId device = Device(db, new Point3d(2000, 23000, 0), "DIM", "00904-06");
                ObjectId copy = Device(db, new Point3d(2000, 43000, 0), "DIM", "00904-07");
                XDataTools.AddXData(copy, "IsInvertedEmbed", "True");
                Link(device, copy);

                MakeDrawingBase.MoveObject(tr, new List<ObjectId> { device });

                Assert.Equal(new Point3d(2000, 3000, 0), Position(tr, copy));
                tr.Commit();
            }
        }

        /// <summary>
        /// Job 39, RefHandle and floor lookups (slips): the style lookup gives Null, not the last object looked at, when no
        /// linked object has the style on that floor; FindFloor finds frames by the Floor name it is given (not FloorNo);
        /// floors are ordered by GisFloorID as numbers (not as text, which put 10 before 2); the link walk follows links at
        /// any depth; a RefHandle ending in ';' is read as in RefHandleTools (not an error).
        /// </summary>
        [Fact]
        public void Job39_LinkAndFloorLookupsAnswerByStyleFloorAndDepth()
        {
            Database db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId a = Device(db, new Point3d(0, 0, 0), "HoleVFrmae", "00904-06");
                ObjectId b = Device(db, new Point3d(0, 0, 0), "HoleHFrmae", "00904-07");
                List<string> handles = new List<string> { a.Handle.Value.ToString(), b.Handle.Value.ToString() };
                Assert.Equal(b, MakeDrawingBase.FindStyleObjForRefHandle(handles, emEntityStyle.HoleHFrmae));
                Assert.True(MakeDrawingBase.FindStyleObjForRefHandle(handles, emEntityStyle.HoleHFrmae, "00904-06").IsNull);
                Assert.True(MakeDrawingBase.FindStyleObjForRefHandle(handles, emEntityStyle.SEHole).IsNull);

                ObjectId first = Frame(db, new Point3d(0, 0, 0), "HoleHFrmae", "一层", "00904-06", 0);
                ObjectId second = Frame(db, new Point3d(0, 20000, 0), "HoleHFrmae", "二层", "00904-07", 4000);
                XDataTools.AddXData(first, "GisFloorID", "1");
                XDataTools.AddXData(second, "GisFloorID", "2");
                Assert.Equal(second, MakeDrawingBase.FindFloor(tr, emEntityStyle.HoleHFrmae, emEntityType.Frame, "二层").ObjectId);
                Assert.Equal(first, MakeDrawingBase.FindFloor(tr, emEntityStyle.HoleHFrmae, emEntityType.Frame, "二层", emFindFloor.PreviousFloor).ObjectId);
                Assert.Null(MakeDrawingBase.FindFloor(tr, emEntityStyle.HoleHFrmae, emEntityType.Frame, "二层", emFindFloor.NextFloor));
                ObjectId tenth = Frame(db, new Point3d(0, 40000, 0), "HoleHFrmae", "十层", "00904-15", 36000);
                XDataTools.AddXData(tenth, "GisFloorID", "10");
                Assert.Equal(tenth, MakeDrawingBase.FindFloor(tr, emEntityStyle.HoleHFrmae, emEntityType.Frame, "二层", emFindFloor.NextFloor).ObjectId);
                Assert.Equal(second, MakeDrawingBase.FindFloor(tr, emEntityStyle.HoleHFrmae, emEntityType.Frame, "十层", emFindFloor.PreviousFloor).ObjectId);
                foreach (ObjectId f in new[] { first, second, tenth }) XDataTools.AddXData(f, "IsExportGis", "1");
                Assert.Equal(new[] { first, second, tenth }, MakeDrawingBase.FindFloors(new List<ObjectId> { tenth, second, first }));

                ObjectId c = Device(db, new Point3d(0, 0, 0), "DIM", "00904-06");
                ObjectId d = Device(db, new Point3d(0, 0, 0), "DIM", "00904-06");
                Link(a, b);
                Link(b, c);
                Link(c, d);
                Assert.Equal(new[] { a, b, c, d }, MakeDrawingBase.GetRefHandleDevice(tr, a, false));

                XDataTools.ModXData(a, "RefHandle", b.Handle.Value + ";");
                Assert.Equal(new[] { b }, MakeDrawingBase.FindDeviceByRefHandle(tr, a, emEntityStyle.HoleHFrmae).Select(br => br.ObjectId));
                Assert.Equal(new[] { b }, MakeDrawingBase.FindDeviceByRefHandle(tr, a, emEntityStyle.HoleHFrmae, emEntityType.Device));
                tr.Commit();
            }
        }

        /// <summary>
        /// Job 39, moves after a grid change: a device left of the first X line still follows the changed depths, and one
        /// below the first Y line the changed widths (slips: either was left where it was).
        /// </summary>
        [Fact]
        public void Job39_GridChangeMovesADeviceOutsideTheFirstLineAlongTheOtherAxis()
        {
            Database db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId left = Device(db, new Point3d(-1000, 7000, 0), "DIM", "00904-06");
                ObjectId below = Device(db, new Point3d(8000, -1000, 0), "DIM", "00904-06");
                List<BlockReference> devices = new[] { left, below }.Select(id => (BlockReference)tr.GetObject(id, OpenMode.ForRead)).ToList();
                HashSet<long> moved = new HashSet<long>();
                MakeDrawingBase.MoveDevicesForGridChanged(tr, devices, null, Point3d.Origin, new List<int> { 6000, 6000 }, new List<int> { 5000 },
                    new List<int> { 7000, 6000 }, new List<int> { 6000 }, ref moved);

                Assert.Equal(new Point3d(-1000, 8000, 0), Position(tr, left));
                Assert.Equal(new Point3d(9000, -1000, 0), Position(tr, below));
                tr.Commit();
            }
        }

        /// <summary>
        /// Job 39, elevation copies: a move in the elevation view passes over a linked device in no frame of the other view
        /// (slip: an error) and one whose frame has no design height (slip: the run ended), and moves the device after them;
        /// an element's floor is taken from its bottom edge, or its top edge when CalcFloorPosition says so (slip: swapped).
        /// </summary>
        [Fact]
        public void Job39_ElevationMovesPassOverDevicesWithoutFrameOrHeightAndFloorsGoByTheEdge()
        {
            Database db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId elevation = Frame(db, new Point3d(0, 0, 0), "ElevationView", "一层", "00904-06", 0);
                Frame(db, new Point3d(0, 20000, 0), "PlaneGraph", "一层", "00904-06", 0);
                XDataTools.RemoveXData(Frame(db, new Point3d(20000, 20000, 0), "PlaneGraph", "二层", "00904-07", 4000), "DesignHeight");
                ObjectId moved = Device(db, new Point3d(1000, 1500, 0), "ElevationView", "00904-06");
                ObjectId linked = Device(db, new Point3d(3000, 21000, 0), "PlaneGraph", "00904-06");
                Link(moved, Device(db, new Point3d(50000, 0, 0), "PlaneGraph", "00904-06"));
                Link(moved, Device(db, new Point3d(21000, 21000, 0), "PlaneGraph", "00904-07"));
                Link(moved, linked);

                MakeDrawingBase.MoveElevationDeviceByElevationView(tr, elevation, emEntityStyle.ElevationView, emEntityStyle.PlaneGraph, new List<ObjectId> { moved });
                MakeDrawingBase.MoveVerticalViewByElevationDevice(tr, elevation, emEntityStyle.ElevationView, emEntityStyle.PlaneGraph, new List<ObjectId> { moved });
                Assert.Equal(new Point3d(1000, 21500, 0), Position(tr, linked));

                BlockReference grid = (BlockReference)tr.GetObject(elevation, OpenMode.ForRead);
                ObjectId element = Device(db, new Point3d(500, 2900, 0), "DIM", "00904-06");
                double offset = 0;
                Assert.Equal(0, MakeDrawingBase.CalcFloorIndexInElevation(tr, (BlockReference)tr.GetObject(element, OpenMode.ForRead), grid, new List<double> { 0, 3000 }, ref offset));
                XDataTools.AddXData(element, "CalcFloorPosition", emCalcFloorPosition.顶部.ToString());
                Assert.Equal(1, MakeDrawingBase.CalcFloorIndexInElevation(tr, (BlockReference)tr.GetObject(element, OpenMode.ForRead), grid, new List<double> { 0, 3000 }, ref offset));
                tr.Commit();
            }
        }

        /// <summary>
        /// Job 39, cascade delete on ERASE: the devices linked to an erased plan object, and the group members of an
        /// elevation copy, are erased only once the user confirms the box; cancelling keeps them (slip: the box asked
        /// Yes/No but only OK was taken as a confirmation, so nothing was ever erased).
        /// </summary>
        [Fact]
        public void Job39_ErasedPlanObjectTakesItsLinkedDevicesOnlyWhenConfirmed()
        {
            Database db = TestHost.NewDrawing().Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId plan = Device(db, new Point3d(0, 0, 0), "DIM", "00904-06");
                ObjectId device = Device(db, new Point3d(0, 20000, 0), "DIM", "00904-07");
                ObjectId elevation = Device(db, new Point3d(50000, 0, 0), emEntityStyle.ELEVATIONAXIS.ToString(), "00904-06");
                ObjectId tag = Device(db, new Point3d(50500, 0, 0), "DIM", "00904-06");
                XDataTools.ModXData(plan, "DrawingType", emEntityType.Plan.ToString());
                Link(plan, device);
                Link(device, elevation);
                GroupTools.AddGroup(tr, "H_1", new List<ObjectId> { elevation, tag });
                List<ObjectId> selected = new List<ObjectId> { plan };

                Assert.False(MakeDrawingBase.RemoveSelDevice(tr, selected));
                Assert.Equal(new[] { "提示" }, TestHost.Dialogs);
                Assert.False(device.IsErased || elevation.IsErased || tag.IsErased);

                // The user presses the box's first button (OK of OK/Cancel, Yes of Yes/No).
                TestHost.Answering = f =>
                {
                    f.Controls.OfType<System.Windows.Forms.Button>().OrderBy(b => b.Left).First().PerformClick();
                    return true;
                };
                try
                {
                    Assert.True(MakeDrawingBase.RemoveSelDevice(tr, selected));
                }
                finally
                {
                    TestHost.Answering = null;
                }
                Assert.True(plan.IsErased && device.IsErased && elevation.IsErased && tag.IsErased);
                tr.Commit();
            }
        }

        /// <summary>A block of a w × h rectangle.</summary>
        private static ObjectId Block(Database db, Transaction tr, string name, double w, double h)
        {
            BlockTable table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
            BlockTableRecord record = new BlockTableRecord { Name = name };
            ObjectId id = table.Add(record);
            tr.AddNewlyCreatedDBObject(record, true);
            Polyline outline = new Polyline();
            outline.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            outline.AddVertexAt(1, new Point2d(w, 0), 0, 0, 0);
            outline.AddVertexAt(2, new Point2d(w, h), 0, 0, 0);
            outline.AddVertexAt(3, new Point2d(0, h), 0, 0, 0);
            outline.Closed = true;
            record.AppendEntity(outline);
            tr.AddNewlyCreatedDBObject(outline, true);
            return id;
        }

        /// <summary>A block reference of a new w × h block, carrying the XData given as key, value pairs.</summary>
        private static ObjectId Insert(Database db, Point3d position, double w, double h, params string[] xdata)
        {
            ObjectId block;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                block = Block(db, tr, "B" + System.Guid.NewGuid().ToString("N"), w, h);
                tr.Commit();
            }
            ObjectId id = LinqToCAD.AddToModelSpace(db, new BlockReference(position, block));
            for (int i = 0; i < xdata.Length; i += 2)
            {
                XDataTools.AddXData(id, xdata[i], xdata[i + 1]);
            }
            return id;
        }

        /// <summary>A 10000 × 8000 floor frame (an axis grid with AxisTag).</summary>
        private static ObjectId Frame(Database db, Point3d position, string style, string floor, string floorNo, double designHeight)
        {
            return Insert(db, position, 10000, 8000, "AxisTag", "1", "DrawingType", emEntityType.Axis.ToString(), "DrawingStyle", style,
                "Floor", floor, "FloorNo", floorNo, "DesignHeight", designHeight.ToString(), "FloorHeight", "4000");
        }

        /// <summary>The level marker that gives the floor elevations, away from the frames.</summary>
        private static void Level(Database db, double designHeight)
        {
            Insert(db, new Point3d(-50000, 0, 0), 100, 100, "AxisTag", "1", "DrawingType", emEntityType.Axis.ToString(),
                "DrawingStyle", emEntityStyle.LEVEL.ToString(), "Floor", "一层", "DesignHeight", designHeight.ToString());
        }

        /// <summary>A 200 × 200 device block of the group G1.</summary>
        private static ObjectId Device(Database db, Point3d position, string style, string floorNo)
        {
            return Insert(db, position, 200, 200, "BlockName", "DEV", "GroupName", "G1", "DrawingType", emEntityType.Device.ToString(),
                "DrawingStyle", style, "FloorNo", floorNo, "OffsetHeight", "0");
        }

        /// <summary>Links two objects both ways.</summary>
        private static void Link(ObjectId a, ObjectId b)
        {
            RefHandleTools.AddRefHandle(a, b);
            RefHandleTools.AddRefHandle(b, a);
        }

        private static TypedValueList Values(string app, params string[] values)
        {
            TypedValueList list = new TypedValueList();
            list.Add(DxfCode.ExtendedDataRegAppName, app);
            foreach (string value in values)
            {
                list.Add(DxfCode.ExtendedDataAsciiString, value);
            }
            return list;
        }

        private static Point3d Position(Transaction tr, ObjectId id)
        {
            return ((BlockReference)tr.GetObject(id, OpenMode.ForRead)).Position;
        }

        /// <summary>The labels (MLeaders) left in model space.</summary>
        private static List<MLeader> Labels(Transaction tr, Database db)
        {
            BlockTable table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            BlockTableRecord space = (BlockTableRecord)tr.GetObject(table[BlockTableRecord.ModelSpace], OpenMode.ForRead);
            return space.Cast<ObjectId>().Where(id => !id.IsErased).Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<MLeader>().ToList();
        }
    }
}
