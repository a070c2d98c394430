using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using FSCommon;
using Xunit;
using ZenleVio.CAD;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Jobs 5-9: the plug-in's document, command, database and selection events in the stand-in host.
    /// </summary>
    public class EventsTests
    {
        /// <summary>
        /// Job 5: a drawing opened before the start is hooked at its first lock (its selections are tracked); closing a
        /// drawing leaves the Handle bookkeeping of the others on (slip: it stayed off); quitting marks the exit.
        /// </summary>
        [Fact]
        public void LifecycleHooksFollowTheDocuments()
        {
            Document before = TestHost.NewDrawing();
            ObjectId line = AddEntity(before.Database, null);
            IExtensionApplication start = StartTests.NewStart();
            start.Initialize();
            try
            {
                before.LockDocument().Dispose();
                Select(before, line);
                Assert.Equal(new[] { line }, CADInstance.LastSelIds);

                Document doc = TestHost.NewDrawing();
                ObjectId src = AddEntity(doc.Database, null, "Handle", "1");
                before.CloseAndDiscard();
                ObjectId copy = AddEntity(doc.Database, Clone(src));
                Assert.Equal(copy.Handle.Value.ToString(), XDataTools.GetXDataValue(copy, "Handle"));

                AcApp.Quit();
                Assert.True(AppInstance.IsExit);
            }
            finally
            {
                AppInstance.IsExit = false;
                start.Terminate();
            }
        }

        /// <summary>
        /// Job 6: the user's MOVE brings a device to its code label's stored offset (CurCodePos); after COPY the copy takes
        /// the floor of the frame it was copied into (slip: a COPY that ended normally skipped this); ERASE of a plan view
        /// erases the device it links to once the user confirms.
        /// </summary>
        [Fact]
        public void LinkedBlocksFollowMoveCopyAndErase()
        {
            IExtensionApplication start = StartTests.NewStart();
            start.Initialize();
            try
            {
                Document doc = TestHost.NewDrawing();
                Database db = doc.Database;
                ObjectId block = AddBlock(db, "B", 10);
                ObjectId device = AddEntity(db, new BlockReference(new Point3d(90, 55, 0), block));
                ObjectId label = AddEntity(db, new BlockReference(new Point3d(100, 50, 0), block),
                    "CodeTag", "C1", "RefHandle", device.Handle.Value.ToString(), "CurCodePos", "-10,5,0");
                TestHost.Answer(label.Handle.Value.ToString("X"), "100,50", "200,100");
                doc.SendStringToExecute("MOVE ", true, false, false);
                Assert.Equal(new Point3d(200, 100, 0), Position(label));
                Assert.Equal(new Point3d(190, 105, 0), Position(device));

                ObjectId frame = AddBlock(db, "F", 1000);
                AddEntity(db, new BlockReference(Point3d.Origin, frame), "AxisTag", "1", "FloorNo", "00904-06");
                AddEntity(db, new BlockReference(new Point3d(2000, 0, 0), frame), "AxisTag", "1", "FloorNo", "00904-07");
                ObjectId pump = AddEntity(db, new BlockReference(new Point3d(100, 100, 0), block),
                    "BlockName", "B", "DrawingStyle", "Device", "FloorNo", "00904-06");
                XDataTools.AddXData(pump, "Handle", pump.Handle.Value.ToString());
                TestHost.Answer(pump.Handle.Value.ToString("X"), "0,0", "2000,0");
                doc.SendStringToExecute("COPY ", true, false, false);
                ObjectId copy = BlockTools.GetDbModelSpaceEntities(db).Cast<ObjectId>().Last();
                Assert.Equal(new Point3d(2100, 100, 0), Position(copy));
                Assert.Equal("00904-07", XDataTools.GetXDataValue(copy, "FloorNo"));

                ObjectId plan = AddEntity(db, new BlockReference(new Point3d(0, 500, 0), block), "DrawingType", "Plan", "RefHandle", device.Handle.Value.ToString());
                // the user confirms erasing the linked devices
                TestHost.Answering = f =>
                {
                    f.DialogResult = DialogResult.OK;
                    return true;
                };
                TestHost.Answer(plan.Handle.Value.ToString("X"));
                doc.SendStringToExecute("ERASE ", true, false, false);
                Assert.True(plan.IsErased);
                Assert.True(device.IsErased);
            }
            finally
            {
                TestHost.Answering = null;
                start.Terminate();
            }
        }

        /// <summary>
        /// Job 7: a copy appended with its source's Handle gets its own and loses the source's RefHandle, also after a
        /// save (which pauses the bookkeeping while it runs); an object whose Handle went stale is mended when it is next
        /// modified (edits of XData alone are left alone).
        /// </summary>
        [Fact]
        public void HandleFollowsTheObjectOnAppendAndModify()
        {
            IExtensionApplication start = StartTests.NewStart();
            start.Initialize();
            try
            {
                Document doc = TestHost.NewDrawing();
                Database db = doc.Database;
                ObjectId srcId = AddEntity(db, null, "RefHandle", "123");
                XDataTools.AddXData(srcId, "Handle", srcId.Handle.Value.ToString());
                doc.SendStringToExecute("QSAVE ", true, false, false);
                ObjectId copyId = AddEntity(db, Clone(srcId));
                Assert.Equal(copyId.Handle.Value.ToString(), XDataTools.GetXDataValue(copyId, "Handle"));
                Assert.Equal("", XDataTools.GetXDataValue(copyId, "RefHandle"));
                Assert.Equal("123", XDataTools.GetXDataValue(srcId, "RefHandle"));

                XDataTools.ModXData(srcId, "Handle", 1);
                Assert.Equal("1", XDataTools.GetXDataValue(srcId, "Handle"));
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ((Line)tr.GetObject(srcId, OpenMode.ForWrite)).EndPoint = new Point3d(5, 5, 0);
                    tr.Commit();
                }
                Assert.Equal(srcId.Handle.Value.ToString(), XDataTools.GetXDataValue(srcId, "Handle"));
                Assert.Equal("", XDataTools.GetXDataValue(srcId, "RefHandle"));
            }
            finally
            {
                start.Terminate();
            }
        }

        /// <summary>
        /// Job 8: a single pick is tracked and highlights the blocks linked to it; a cancelled selection clears the
        /// highlight and keeps the pick; a selection of several is tracked with no highlight. The user's SELECT is
        /// shown in the object-properties palette (slip: it asked for a palette never made); an empty one clears it.
        /// </summary>
        [Fact]
        public void PickIsTrackedAndItsLinkedBlocksHighlighted()
        {
            IExtensionApplication start = StartTests.NewStart();
            start.Initialize();
            try
            {
                Document doc = TestHost.NewDrawing();
                ObjectId block = AddBlock(doc.Database, "B", 10);
                ObjectId linked = AddEntity(doc.Database, new BlockReference(new Point3d(50, 0, 0), block));
                ObjectId picked = AddEntity(doc.Database, new BlockReference(Point3d.Origin, block), "RefHandle", linked.Handle.Value.ToString(), "BlockName", "B");
                Select(doc, picked);
                Assert.Equal(new[] { picked }, CADInstance.LastSelIds);
                Assert.True(IsHighlighted(linked));
                Assert.False(IsHighlighted(picked));
                TestHost.Answer("");
                doc.Editor.GetSelection();
                Assert.False(IsHighlighted(linked));
                Assert.Equal(new[] { picked }, CADInstance.LastSelIds);
                Select(doc, linked, picked);
                Assert.Equal(new[] { linked, picked }, CADInstance.LastSelIds);
                Assert.False(IsHighlighted(linked));

                EntityPalette palette = (EntityPalette)PaletteTools.GetPalette(emPaletteType.CAD).PaletteObj;
                TestHost.Answer(picked.Handle.Value.ToString("X"));
                doc.SendStringToExecute("SELECT ", true, false, false);
                Assert.Equal(picked, palette.CurrentObject);
                doc.Editor.SetImpliedSelection(new ObjectId[0]);
                Assert.Equal(ObjectId.Null, palette.CurrentObject);
            }
            finally
            {
                start.Terminate();
            }
        }

        /// <summary>
        /// Job 9: a modified drawing with a file name is saved in place, an unmodified one is not; text takes a style.
        /// </summary>
        [Fact]
        public void ModifiedDrawingIsSavedAndTextTakesTheStyle()
        {
            Document doc = TestHost.NewDrawing();
            string file = Path.GetFullPath(doc.Name);
            Assert.False(CompatibilityTools.SaveDocument(doc));
            AcApp.SetSystemVariable("DBMOD", (short)1);
            AcApp.SetSystemVariable("DWGTITLED", (short)1);
            try
            {
                Assert.True(CompatibilityTools.SaveDocument(doc));
                Assert.True(File.Exists(file));
            }
            finally
            {
                AcApp.SetSystemVariable("DBMOD", (short)0);
                AcApp.SetSystemVariable("DWGTITLED", (short)0);
                File.Delete(file);
            }
            MText text = new MText();
            CompatibilityTools.SetTextStyle(text, doc.Database.Textstyle);
            Assert.Equal(doc.Database.Textstyle, text.TextStyleId);
        }

        /// <summary>The user selects the objects at the prompt.</summary>
        private static void Select(Document doc, params ObjectId[] ids)
        {
            TestHost.Answer(string.Join(" ", ids.Select(id => id.Handle.Value.ToString("X"))));
            doc.Editor.GetSelection();
        }

        /// <summary>A block definition holding one line from the origin to (size,size).</summary>
        private static ObjectId AddBlock(Database db, string name, double size)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = new BlockTableRecord { Name = name };
                ObjectId id = ((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite)).Add(btr);
                tr.AddNewlyCreatedDBObject(btr, true);
                Line line = new Line(Point3d.Origin, new Point3d(size, size, 0));
                btr.AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>Appends the entity (a new line when null) to model space and gives it the XData key/value pairs.</summary>
        private static ObjectId AddEntity(Database db, Entity ent, params string[] xdata)
        {
            ObjectId id;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ent = ent ?? new Line(Point3d.Origin, new Point3d(10, 0, 0));
                id = ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(ent);
                tr.AddNewlyCreatedDBObject(ent, true);
                tr.Commit();
            }
            for (int i = 0; i < xdata.Length; i += 2)
            {
                XDataTools.AddXData(id, xdata[i], xdata[i + 1]);
            }
            return id;
        }

        private static Entity Clone(ObjectId id)
        {
            using (Transaction tr = id.Database.TransactionManager.StartTransaction())
            {
                return (Entity)tr.GetObject(id, OpenMode.ForRead).Clone();
            }
        }

        private static Point3d Position(ObjectId id)
        {
            using (Transaction tr = id.Database.TransactionManager.StartTransaction())
            {
                return ((BlockReference)tr.GetObject(id, OpenMode.ForRead)).Position;
            }
        }

        /// <summary>The stand-in keeps an entity's highlight in an internal flag.</summary>
        private static bool IsHighlighted(ObjectId id)
        {
            using (Transaction tr = id.Database.TransactionManager.StartTransaction())
            {
                object ent = tr.GetObject(id, OpenMode.ForRead);
                return (bool)typeof(Entity).GetProperty("IsHighlighted", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ent);
            }
        }
    }
}
