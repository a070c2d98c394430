using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using FSCommon;
using FSConfig.Config;
using WebApi;
using Xunit;
using ZenleVio.CAD;
using ZenleVio.Model;
using ZenleVio.Model.DB;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Jobs 10-14: the palettes that the start shows, driven as their user drives them.
    /// </summary>
    public class PaletteTests : IDisposable
    {
        private readonly IExtensionApplication start = StartTests.NewStart();
        private readonly Document doc;

        public PaletteTests()
        {
            doc = TestHost.NewDrawing();
            start.Initialize();
        }

        public void Dispose()
        {
            CADInstance.LastSelIds = null;
            start.Terminate();
        }

        /// <summary>
        /// Job 10: the start shows the Tool, CAD and Compose palettes as tabs of one palette set; one is activated,
        /// queried, closed and shown again; Terminate closes them. The calls also hold before any palette is shown, and
        /// with the palettes shown in another order.
        /// </summary>
        [Fact]
        public void PalettesAreShownActivatedQueriedAndClosed()
        {
            emPaletteType[] types = { emPaletteType.Tool, emPaletteType.CAD, emPaletteType.Compose };
            Assert.Equal(new[] { "工具栏", "对象属性", "成套组合" }, PaletteTools.ps.Select(p => p.Name));
            Assert.True(types.All(PaletteTools.PaletteIsShow));
            Assert.IsType<EntityPalette>(PaletteTools.GetPalette(emPaletteType.CAD).PaletteObj);

            Control compose = PaletteTools.GetPalette(emPaletteType.Compose).PaletteObj;
            PaletteTools.ActivePalette(emPaletteType.Compose);
            Assert.Same(compose.Parent, ((TabControl)compose.Parent.Parent).SelectedTab);

            PaletteTools.ClosePalette(emPaletteType.Compose);
            Assert.False(types.Any(PaletteTools.PaletteIsShow));
            PaletteTools.ShowPalette(emPaletteType.Compose);
            Assert.True(types.All(PaletteTools.PaletteIsShow));

            start.Terminate();
            Assert.False(types.Any(PaletteTools.PaletteIsShow));
            start.Initialize();

            // A set where nothing was shown yet (slip: each call threw), then shown Compose first: Tool is activated on
            // its own tab (slips: through the unshown CAD panel, by a fixed index).
            PaletteSet shared = PaletteTools.ps;
            Dictionary<emPaletteType, PalettePanel> panels = PaletteTools.palettes;
            PaletteTools.ps = new PaletteSet("TOOLS", Guid.NewGuid());
            PaletteTools.palettes = null;
            try
            {
                Assert.False(PaletteTools.PaletteIsShow(emPaletteType.Tool));
                Assert.Null(PaletteTools.GetPalette(emPaletteType.Tool));
                PaletteTools.ActivePalette(emPaletteType.Tool);
                PaletteTools.ClosePalette(emPaletteType.Tool);
                PaletteTools.ShowPalette(emPaletteType.Compose);
                PaletteTools.ShowPalette(emPaletteType.Tool);
                PaletteTools.ActivePalette(emPaletteType.Tool);
                Control tool = PaletteTools.GetPalette(emPaletteType.Tool).PaletteObj;
                Assert.Same(tool.Parent, ((TabControl)tool.Parent.Parent).SelectedTab);
            }
            finally
            {
                PaletteTools.ps.Visible = false;
                PaletteTools.palettes?.Values.ToList().ForEach(p => p.PaletteObj.Dispose());
                PaletteTools.ps = shared;
                PaletteTools.palettes = panels;
            }
        }

        /// <summary>
        /// Job 11: the drawing library in tree style (saved to bar.dat) lists a catalogue's plan views, and a click on
        /// one inserts it where the user drags it (slips: the click read the node's Tag, and the lazy load called
        /// LoadNodeDrawings); a keyword search (a blank matches anything, a quote is kept in the text), the recent
        /// drawings of the list style, the catalogue and style filters, the font size (slip: no size was checked at
        /// first; a dash group without a Tag stopped RefreshFont) and deleting a drawing.
        /// </summary>
        [Fact]
        public void DrawingLibraryIsBrowsedSearchedFilteredAndInserts()
        {
            ToolPalette tool = (ToolPalette)PaletteTools.GetPalette(emPaletteType.Tool).PaletteObj;
            PaletteTools.ActivePalette(emPaletteType.Tool);
            ToolStripComboBox mode = Get<ToolStripComboBox>(tool, "cbMode");
            TreeView tree = Get<TreeView>(tool, "treeData");
            ListView list = Get<ListView>(tool, "lvImage");
            try
            {
                mode.SelectedIndex = 0;
                mode.SelectedIndex = 1;
                Assert.Contains("\"SelImgMode\": 1", File.ReadAllText(Path.Combine(Utilities.GetDllPath(), "Resources", "Config", "bar.dat")));
                Assert.Equal(new[] { "设备", "图框" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                TreeNode pumps = tree.Nodes[0].Nodes["C002"];
                tree.SelectedNode = pumps;
                Call(tool, "treeData_NodeMouseClick", tree, new TreeNodeMouseClickEventArgs(pumps, MouseButtons.Left, 1, 0, 0));
                Assert.Equal(new[] { "D0001" }, pumps.Nodes.Cast<TreeNode>().Select(n => n.Name));

                tree.ExpandAll();
                Rectangle at = pumps.Nodes[0].Bounds;
                TestHost.Answer("300,200");
                Call(tool, "treeData_MouseDown", tree, new MouseEventArgs(MouseButtons.Left, 1, at.X + 2, at.Y + 2, 0));
                Assert.Equal(new[] { new Point3d(300, 200, 0) }, Blocks(doc.Database).Select(b => b.Position));
                Get<ToolStripDropDownButton>(tool, "btnFont").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "12").PerformClick();
                Assert.Equal(12, tree.Font.Size);
                Assert.Equal(12, Get<TreeView>(PaletteTools.GetPalette(emPaletteType.Compose).PaletteObj, "treeData").Font.Size);
                DashComboBox dash = Get<DashComboBox>(tool, "CmbDash");
                ToolStripMenuItem group = new ToolStripMenuItem("组", null, new ToolStripMenuItem("子项"));
                dash.DropDownItems.Add(group);
                tool.RefreshFont();
                dash.DropDownItems.Remove(group);
                Assert.Equal(dash.Font, group.DropDownItems[0].Font);

                ToolStripTextBox key = Get<ToolStripTextBox>(tool, "tbKey");
                key.Text = "室内 箱";
                Call(tool, "tbKey_KeyDown", key, new KeyEventArgs(Keys.Return));
                Assert.Equal(new[] { "D0004" }, Tags(list));

                mode.SelectedIndex = 0;
                Assert.Contains("D0013", Tags(list));
                ToolStripMenuItem equipment = (ToolStripMenuItem)Get<ToolStripDropDownButton>(tool, "tsMenuCatalog").DropDownItems[0];
                equipment.DropDownItems.Cast<ToolStripItem>().Single(i => "C003".Equals(i.Tag)).PerformClick();
                Assert.Equal(new[] { "D0004" }, Tags(list));
                Get<ToolStripMenuItem>(tool, "miTypeNone").PerformClick();
                Assert.Equal(new[] { "D0004", "D0005", "D0006", "D0007", "D0008" }, Tags(list).OrderBy(t => t));

                int added = 0;
                AppInstance.localdb.Execute("INSERT INTO BASE_DRAWING (DRAWING_ID, CATALOG_ID, DRAWING_VERSION, ISCURVER, DRAW_STYLE, DRAW_TYPE, IMG_NAME, TITLE, STATUS) VALUES ('DTEST', 'C005', 1, 'Y', 'None', 'FrameBoard', 'TKTEST', '待删除''图框', '0')", ref added);
                key.Text = "删除'";
                Call(tool, "tbKey_KeyDown", key, new KeyEventArgs(Keys.Return));
                list.Items[0].Selected = true;
                Get<ToolStripMenuItem>(tool, "menuDelete").PerformClick();
                Assert.Empty(list.Items);
                Assert.Null(CADUtilities.GetImageRow("DTEST"));
            }
            finally
            {
                mode.SelectedIndex = 0;
                PaletteTools.PaletteFont = null;
            }
        }

        /// <summary>
        /// Job 12: the object-properties palette shows the selected devices; an edit in its grid is saved and carried to
        /// the other device (slip: the grid's change event was not handled); Clear raises the selection change with
        /// index -1, also when nothing is shown (slip: it threw).
        /// </summary>
        [Fact]
        public void PropertiesAreShownAndAnEditPropagates()
        {
            ObjectId a = PlacePump(new Point3d(100, 0, 0));
            ObjectId b = PlacePump(new Point3d(3000, 0, 0));
            EntityPalette palette = (EntityPalette)PaletteTools.GetPalette(emPaletteType.CAD).PaletteObj;
            PaletteTools.ActivePalette(emPaletteType.CAD);
            palette.RefreshData(new List<ObjectId> { a, b });
            Assert.Equal(2, Get<ToolStripComboBox>(palette, "cbIDs").Items.Count);
            Assert.Equal(a, palette.CurrentObject);

            PropertyGrid grid = Get<PropertyGrid>(palette, "propertyGrid1");
            EntityAttr shown = (EntityAttr)grid.SelectedObject;
            Assert.Equal("水泵", shown.CatalogName);
            shown.Remark = "出口加装软接";
            typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new PropertyValueChangedEventArgs(GridItem(grid, "Remark"), null) });
            Assert.Equal("出口加装软接", ((EntityAttr)Read(a)).Remark);
            Assert.Equal("出口加装软接", ((EntityAttr)Read(b)).Remark);

            palette.Clear();
            palette.Clear();
            Assert.Equal(ObjectId.Null, palette.CurrentObject);
        }

        /// <summary>
        /// Job 13: the configuration tab of the object-properties palette restores the device's saved configuration (the
        /// larger motor); 确认 saves it with its power, remark and prices (slips: nothing listened to 确认; the configuration
        /// sat on the basic tab), and gives it to the selected device of the same product.
        /// </summary>
        [Fact]
        public void ConfigurationIsRestoredSavedAndCopiedToTheSameProduct()
        {
            ObjectId a = PlacePump(new Point3d(100, 0, 0));
            ObjectId b = PlacePump(new Point3d(3000, 0, 0));
            EntityAttr attr = (EntityAttr)Read(a);
            ProductConfig saved = new ProductConfig { ConfigItems = new DataTable("ConfigItems") };
            saved.ConfigItems.Columns.Add("CONFIGDATA_ID");
            saved.ConfigItems.Columns.Add("CONFIGDATA_MAT_ID");
            saved.ConfigItems.Rows.Add("PC001", "PCM002");
            attr.ConfigData = saved.ToJson();
            attr.SubjectsNo = "S001";
            attr.IsNeedConfig = true;
            PropertyTools.AddUpdateProperty(a, attr);
            EntityPalette palette = (EntityPalette)PaletteTools.GetPalette(emPaletteType.CAD).PaletteObj;
            PaletteTools.ActivePalette(emPaletteType.CAD);
            palette.RefreshData(new List<ObjectId> { a, b });
            CADInstance.LastSelIds = new List<ObjectId> { a, b };
            TabControl tabs = Get<TabControl>(palette, "tabControl1");
            tabs.SelectedIndex = 1;
            ZenleVio.UserCtrl.ProdConfig config = Get<ZenleVio.UserCtrl.ProdConfig>(palette, "prodConfig1");
            Assert.Same(tabs.SelectedTab, config.Parent);
            config.Controls.OfType<ToolStrip>().Single().Items[0].PerformClick();
            tabs.SelectedIndex = 0;

            foreach (EntityAttr result in new[] { Read(a), Read(b) })
            {
                Assert.True(result.IsConfig);
                Assert.Equal(11, result.Power);
                Assert.Equal("加大电机", result.CfgRemark);
                Assert.Equal("PCM002", ProductConfig.ToObject(result.ConfigData).ConfigItems.Rows[0]["CONFIGDATA_MAT_ID"]);
                Assert.NotNull(PriceConfig.ToObject(result.ConfigInfo));
            }
        }

        /// <summary>
        /// Job 14: the compose palette lists the compose groups and, on a click, their composes (slip: its style
        /// filter started empty and found none); a click on a compose places it (zpc). A selection of a block, a text
        /// and a line becomes a compose (slip: every item was taken for a block), which is saved and dragged into
        /// the drawing; a compose of an empty selection is saved and places nothing (slip: it threw).
        /// </summary>
        [Fact]
        public void ComposesAreBrowsedPlacedParsedSavedAndDragged()
        {
            ComposePalette palette = (ComposePalette)PaletteTools.GetPalette(emPaletteType.Compose).PaletteObj;
            PaletteTools.ActivePalette(emPaletteType.Compose);
            Get<ToolStripButton>(palette, "btnRefresh").PerformClick();
            TreeView tree = Get<TreeView>(palette, "treeData");
            TreeNode group = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "泵房");
            tree.SelectedNode = group;
            Call(palette, "treeData_NodeMouseClick", tree, new TreeNodeMouseClickEventArgs(group, MouseButtons.Left, 1, 0, 0));
            Assert.Equal(new[] { "双泵组合" }, group.Nodes.Cast<TreeNode>().Select(n => n.Text));

            typeof(ComposePalette).GetField("m_beforeClickTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(palette, DateTime.MinValue);
            Rectangle at = group.Nodes[0].Bounds;
            TestHost.Answer("1000,500");
            Call(palette, "treeData_MouseUp", tree, new MouseEventArgs(MouseButtons.Left, 1, at.X + 2, at.Y + 2, 0));
            Assert.Equal(new[] { new Point3d(1000, 500, 0), new Point3d(2500, 500, 0) }, Blocks(doc.Database).Select(r => r.Position));

            Database db = doc.Database;
            List<ObjectId> ids = new List<ObjectId> { PlacePump(new Point3d(100, 0, 0)) };
            ids.Add(LinqToCAD.AddToModelSpace(db, new DBText { TextString = "1#泵", Position = new Point3d(100, 300, 0) }));
            ids.Add(LinqToCAD.AddToModelSpace(db, new Line(new Point3d(0, 0, 0), new Point3d(500, 0, 0))));
            PropertyTools.AddUpdateProperty(ids[1], "BlockName", "TEXT");
            PropertyTools.AddUpdateProperty(ids[2], "BlockName", "LINE");
            dsbase_compose compose, empty;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                compose = ComposeTools.ParseCompose(tr, ids, new Point3d(100, 0, 0));
                empty = ComposeTools.ParseCompose(tr, new List<ObjectId>(), Point3d.Origin);
            }
            Assert.Equal(new[] { "BlockReference", "DBText", "Line" }, compose.items.Select(i => i.img_type));
            Assert.Equal("D0001", compose.items[0].drawing_id);
            Assert.Equal("1#泵", compose.items[1].text_str);
            Assert.Equal(300, compose.items[1].offset_y);

            WebApiServer server = new WebApiServer();
            server.Start(new Uri(AppInstance.SaveDataUrl).GetLeftPart(UriPartial.Authority));
            try
            {
                Assert.True(ComposeTools.SaveCompose(compose));
                Assert.True(ComposeTools.SaveCompose(empty));
            }
            finally
            {
                server.Stop();
            }
            int before = Blocks(db).Count;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Assert.Equal(Point3d.Origin, ComposeTools.MoveJigEnts(tr, empty.compose_id));
                TestHost.Answer("5000,0");
                Assert.Equal(new Point3d(5000, 0, 0), ComposeTools.MoveJigEnts(tr, compose.compose_id));
                tr.Commit();
            }
            Assert.Equal(new Point3d(5000, 0, 0), Blocks(db)[before].Position);
        }

        /// <summary>A pump of the catalogue placed as zpb places it, with its properties and its product.</summary>
        private static ObjectId PlacePump(Point3d at)
        {
            EntityAttr attr = (EntityAttr)PropertyTools.NewAttr("D0001");
            attr.ProductID = "P0001";
            attr.MaterialNo = "MAT-0001";
            ObjectId id = BlockTools.PutBlock(attr, at, new Scale3d(0, 0, 0), 0);
            PropertyTools.AddUpdateProperty(id, attr);
            return id;
        }

        private BaseAttr Read(ObjectId id)
        {
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                return PropertyTools.GetProperty(id, tr);
            }
        }

        private static List<BlockReference> Blocks(Database db)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                return space.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>().ToList();
            }
        }

        private static IEnumerable<string> Tags(ListView list)
        {
            return list.Items.Cast<ListViewItem>().Select(i => (string)i.Tag).ToList();
        }

        /// <summary>The grid's row of the property.</summary>
        private static GridItem GridItem(PropertyGrid grid, string property)
        {
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            Func<GridItem, IEnumerable<GridItem>> all = null;
            all = item => new[] { item }.Concat(item.GridItems.Cast<GridItem>().SelectMany(all));
            return all(root).First(i => i.PropertyDescriptor != null && i.PropertyDescriptor.Name == property);
        }

        private static T Get<T>(object obj, string field)
        {
            return (T)obj.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        private static void Call(object obj, string method, params object[] args)
        {
            obj.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, args);
        }

    }
}
