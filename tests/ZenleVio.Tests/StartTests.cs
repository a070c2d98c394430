using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using FSCommon;
using Xunit;
using ZenleVio.CAD;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenleVio.Tests
{
    /// <summary>
    /// Jobs 1-4: the start, its two commands, the menus and command sending.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Job 1: the host finds the plug-in's start in ZenleVio.dll and runs it in an open drawing: it opens the local
        /// database and hooks the document events, so a drawing opened afterwards gets the standard layers and line
        /// types, until Terminate.
        /// </summary>
        [Fact]
        public void HostFindsTheStartWhichOpensTheLocalDatabaseCreatingItWhenMissing()
        {
            string file = Path.Combine(Utilities.GetDllPath(), "Resources", "Data", "localdb.db");
            File.Delete(file);
            AcApp.DocumentManager.Add("acad.dwt");
            IExtensionApplication start = NewStart();
            start.Initialize();
            try
            {
                Assert.True(File.Exists(file));
                DataRow row = CADUtilities.GetImageRow("D0001");
                Assert.Equal("SB001", row["IMG_NAME"]);
                Database db = TestHost.NewDrawing().Database;
                Assert.True(Has(db, db.LayerTableId, "默认图层"));
                Assert.True(Has(db, db.LinetypeTableId, "DI"));
            }
            finally
            {
                start.Terminate();
            }
            Database after = TestHost.NewDrawing().Database;
            Assert.False(Has(after, after.LayerTableId, "默认图层"));
        }

        /// <summary>
        /// Job 2: zpb inserts the drawing picked in the tool palette where the user drags it; zpc places the compose
        /// picked in the compose palette, its items at their offsets from the dragged point.
        /// </summary>
        [Fact]
        public void ZpbAndZpcPlaceThePickedDrawingAndCompose()
        {
            IExtensionApplication start = NewStart();
            start.Initialize();
            try
            {
                Document doc = TestHost.NewDrawing();
                CADInstance.LastDrawingID = "D0001";
                TestHost.Answer("300,200");
                doc.SendStringToExecute("zpb ", true, false, false);
                Assert.Equal(new[] { new Point3d(300, 200, 0) }, Positions(doc.Database));

                CADInstance.LastCompleteID = "CP001";
                TestHost.Answer("1000,500");
                doc.SendStringToExecute("zpc ", true, false, false);
                Assert.Equal(new[] { new Point3d(300, 200, 0), new Point3d(1000, 500, 0), new Point3d(2500, 500, 0) }, Positions(doc.Database));
            }
            finally
            {
                start.Terminate();
            }
        }

        /// <summary>
        /// Job 3: in AutoCAD the ribbon needs WPF, so LoadMenu reports it not loaded; started in ZWCAD, the start builds the
        /// macros, the FSCAD menu and toolbar from bar.dat into the partial CUI, and the context menu item sends its command.
        /// </summary>
        [Fact]
        public void MenusAreBuiltFromBarDat()
        {
            TestHost.NewDrawing();
            Assert.False(MenuTools.LoadMenu());
            AcApp.SetSystemVariable("PRODUCT", "ZWCAD");
            IExtensionApplication start = NewStart();
            try
            {
                start.Initialize();
                Assert.Equal(new[]
                {
                    "MenuGroup\tMyCustom",
                    "MenuMacro\tID_ZPB\t插入图例\t^C^Czpb \t" + Utilities.GetDllPath() + "Resources\\Images\\zpb.png",
                    "MenuMacro\tID_ZPC\t放置成套组合\t^C^Czpc \t" + Utilities.GetDllPath() + "Resources\\Images\\zpc.png",
                    "PopMenu\tID_MyCustomPop\tFSCAD", "PopMenuItem\tID_ZPB\t插入图例", "PopMenuItem\tID_ZPC\t放置成套组合",
                    "Toolbar\tFSCAD", "ToolbarButton\tID_ZPB\t插入图例", "ToolbarButton\tID_ZPC\t放置成套组合",
                }, File.ReadAllLines(CUITools.CuiFile));

                Document doc = TestHost.NewDrawing();
                CADInstance.LastDrawingID = "D0001";
                TestHost.Answer("300,200");
                AcApp.ObjectContextMenus.Last().MenuItems.Single(i => i.Text == "插入图例").PerformClick();
                Assert.Equal(new[] { new Point3d(300, 200, 0) }, Positions(doc.Database));
            }
            finally
            {
                start.Terminate();
                File.Delete(CUITools.CuiFile);
                AcApp.SetSystemVariable("PRODUCT", "AutoCAD");
                BaseTools.ReadCADVersion();
            }
        }

        /// <summary>
        /// Job 4: commands reach the active document through the late-bound SendCommand, SendStringToExecute and
        /// PostCommand; Load removes the stale MyCustom.cuix and restores the file dialogs.
        /// </summary>
        [Fact]
        public void CommandsAreSentAndPosted()
        {
            Document doc = TestHost.NewDrawing();
            List<string> ended = new List<string>();
            doc.CommandEnded += (s, e) => ended.Add(e.GlobalCommandName);
            Assert.True(CommandTools.SendCommand(doc, "REGEN\n"));
            CommandTools.SendCommand("ZOOM ");
            doc.Editor.PostCommand("PAN ");
            Assert.Equal(new[] { "REGEN", "ZOOM", "PAN" }, ended);
            string cuix = Path.Combine(Utilities.GetDllPath(), "MyCustom.cuix");
            File.WriteAllText(cuix, "");
            CommandTools.Load();
            Assert.False(File.Exists(cuix));
            Assert.Equal((short)1, AcApp.GetSystemVariable("FILEDIA"));
        }

        /// <summary>The plug-in's start, found in ZenleVio.dll as the host finds it.</summary>
        internal static IExtensionApplication NewStart()
        {
            Type[] types;
            try
            {
                types = typeof(ConfigHelper).Assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                // Types that name WPF do not load under Mono; the host skips them.
                types = ex.Types;
            }
            Type startType = types.Single(t => t != null && typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract);
            return (IExtensionApplication)Activator.CreateInstance(startType);
        }

        private static bool Has(Database db, ObjectId tableId, string name)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                return ((SymbolTable)tr.GetObject(tableId, OpenMode.ForRead)).Has(name);
            }
        }

        /// <summary>Positions of the block references in model space, in drawing order.</summary>
        private static List<Point3d> Positions(Database db)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                return space.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>().Select(b => b.Position).ToList();
            }
        }
    }
}
