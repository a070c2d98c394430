using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using FSCommon;
using FSCommon.DB;
using Xunit;
using ZenleVio.CAD;
using ZenleVio.Model;
using ZenleVio.Property;
using ZenleVio.UserCtrl;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Jobs 15, 16 and 17: the property-grid pickers, the axis-grid bay editor and the toolbox, on the sample
    /// database. A picker's modal dialog is driven once it is up; the other forms are shown and driven by their user.
    /// </summary>
    public class PropertyPickerTests : IDisposable
    {
        private readonly Database db;

        public PropertyPickerTests()
        {
            db = TestHost.NewDrawing().Database;
            AppInstance.localdb = DBHandler.CreateDB();
        }

        public void Dispose()
        {
            CADInstance.LastSelIds = null;
            AppInstance.CloseDatabase();
        }

        /// <summary>
        /// Job 15: the model picker of a device's property grid, by the catalogue's search policy: from the catalogue
        /// (FrmProduct; slip: its headers named the wrong columns), the materials or the configured models; the pick is
        /// saved on the device and given to the other selected devices of its catalogue, past a text in the selection
        /// (slip: it threw there), and not given back to the device itself (slip: that cleared its configuration). The
        /// cost-subject, dictionary and long-text pickers write the pick onto the record.
        /// </summary>
        [Fact]
        public void PickersWriteThePickOntoTheDevices()
        {
            ObjectId picked = AddDevice(new EntityAttr { DrawingType = emEntityType.Equipment, CatalogNo = "001001", SearchPolicyNo = "00269-01" });
            ObjectId text = AddDevice(new TextAttr { DrawingType = emEntityType.TEXT, CatalogNo = "001001" });
            ObjectId other = AddDevice(new EntityAttr { DrawingType = emEntityType.Equipment, CatalogNo = "001001" });
            ObjectId elsewhere = AddDevice(new EntityAttr { DrawingType = emEntityType.Equipment, CatalogNo = "001002" });
            CADInstance.LastSelIds = new List<ObjectId> { picked, text, other, elsewhere };
            EntityAttr attr = (EntityAttr)Read(picked);
            attr.ConfigData = "old";
            OnNextDialog<FrmProduct>(form =>
            {
                // the pumps of the catalogue menu
                ToolStripMenuItem equipment = (ToolStripMenuItem)Get<ToolStripDropDownButton>(form, "tsMenuCatalog").DropDownItems[0];
                equipment.DropDownItems.Cast<ToolStripItem>().Single(i => "C002".Equals(i.Tag)).PerformClick();
                ListView list = Get<ListView>(form, "listView1");
                Assert.Equal(new[] { "产品编码", "产品描述", "产品型号" }, list.Columns.Cast<ColumnHeader>().Select(c => c.Text));
                Assert.Equal(new[] { "MAT-0001", "离心水泵", "IS80-65-160" }, list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text));
                list.Items[0].Selected = true;
                Call(form, "listView1_Click");
                Get<Button>(form, "btnOK").PerformClick();
            });
            Assert.Equal("IS80-65-160", Edit(new PropertyProductSelector(), attr, "DeviceModel"));
            Assert.Equal("", attr.ConfigData);
            foreach (ObjectId id in new[] { picked, other })
            {
                EntityAttr saved = (EntityAttr)Read(id);
                Assert.Equal(new object[] { "P0001", "MAT-0001", "IS80-65-160", "S001", "水泵", 7.5 }, new object[] { saved.ProductID, saved.MaterialNo, saved.DeviceModel, saved.SubjectsNo, saved.SubjectsName, saved.Power });
            }
            Assert.Equal("", ((EntityAttr)Read(elsewhere)).DeviceModel ?? "");
            // the same model picked again: the edited device keeps its configuration
            attr.ConfigData = "cfg";
            OnNextDialog<FrmProduct>(form =>
            {
                Get<ListView>(form, "listView1").Items[0].Selected = true;
                Call(form, "listView1_Click");
                Get<Button>(form, "btnOK").PerformClick();
            });
            Assert.Equal("IS80-65-160", Edit(new PropertyProductSelector(), attr, "DeviceModel"));
            Assert.Equal("cfg", ((EntityAttr)Read(picked)).ConfigData);
            Assert.Empty(TestHost.Dialogs);

            attr.SearchPolicyNo = "00269-03";
            OnNextDialog<FrmPopupConfig>(form => Get<Button>(form, "btnOK").PerformClick());
            Assert.Equal("IS80-65-160", Edit(new PropertyProductSelector(), attr, "DeviceModel"));
            Assert.Equal(new object[] { "M0001", "MAT-0001", 7.5 }, new object[] { attr.ProductID, attr.MaterialNo, attr.Power });

            attr.SearchPolicyNo = "00269-02";
            OnNextDialog<FrmCustomSelectData>(form =>
            {
                DataGridView grid = Get<DataGridView>(form, "dataGridView1");
                grid.CurrentCell = grid.Rows[1].Cells[0];
                Get<Button>(form, "btnOK").PerformClick();
            });
            Assert.Equal("SG24A65-J", Edit(new PropertyProductSelector(), attr, "DeviceModel"));
            Assert.Equal(new object[] { "M0002", "MAT-0002", 0.0 }, new object[] { attr.ProductID, attr.MaterialNo, attr.Power });

            OnNextDialog<FrmCustomSelectData>(form =>
            {
                Get<TextBox>(form, "tbKey").Text = "消防";
                Get<Button>(form, "btnSearch").PerformClick();
                Assert.Equal(1, Get<DataGridView>(form, "dataGridView1").Rows.Count);
                Get<Button>(form, "btnOK").PerformClick();
            });
            Assert.Equal("消防设备", Edit(new PropertyGridDataSelector(), attr, "SubjectsName"));
            Assert.Equal("S002", attr.SubjectsNo);

            OnNextDialog<FrmSelDictionary>(form =>
            {
                DataGridView grid = Get<DataGridView>(form, "dataGridView1");
                grid.CurrentCell = grid.Rows[1].Cells[0];
                Get<Button>(form, "btnOK").PerformClick();
            });
            Assert.Equal("不锈钢", Edit(new PropertyDictionarySelector(), attr, "Texture"));
            Assert.Equal("00248-02", attr.TextureNo);

            // a number edited as text comes back as a number
            OnNextDialog<FrmTxtEditor>(form =>
            {
                Get<TextBox>(form, "tbText").Text = "350";
                Get<Button>(form, "btnOK").PerformClick();
            });
            Assert.Equal(350.0, Edit(new PropertyTxtEditorSelector(), attr, "OffsetHeight"));
        }

        /// <summary>
        /// Job 16: bays are added, replaced and deleted; OK returns the lists, the pillar, the structure and the tag sides.
        /// Opened without bays, the preview still draws (slip: its scale was zero).
        /// </summary>
        [Fact]
        public void GridDialogReturnsTheEditedBays()
        {
            using (FrmGrid form = new FrmGrid(new List<int> { 3000, 6000 }, null, 0, false, "Top", "Right"))
            {
                form.Show();
                ListBox bays = Get<ListBox>(form, "listBox_GridList");
                Get<RadioButton>(form, "radioButton_GridType_Depth").Checked = true;
                Get<TextBox>(form, "textBox_Count").Text = "2";
                Get<TextBox>(form, "textBox_Size").Text = "4500";
                Get<Button>(form, "button_Add").PerformClick();
                Get<RadioButton>(form, "radioButton_GridType_Width").Checked = true;
                bays.SelectedIndex = 0;
                Get<TextBox>(form, "textBox_Count").Text = "2";
                Get<TextBox>(form, "textBox_Size").Text = "3600";
                Get<Button>(form, "button_Replace").PerformClick();
                bays.SelectedIndex = 1;
                Get<Button>(form, "button_Del").PerformClick();
                Get<TextBox>(form, "tbPillarWidth").Text = "600";
                Get<RadioButton>(form, "rbSteel").Checked = true;
                Get<Button>(form, "button_OK").PerformClick();

                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal(new[] { 3600, 6000 }, form.GridWidths);
                Assert.Equal(new[] { 4500, 4500 }, form.GridDepths);
                Assert.Equal(600, form.PillarWidth);
                Assert.True(form.IsSteel);
                Assert.Equal("Top", form.W_TagDirection);
                Assert.Equal("Right", form.D_TagDirection);
            }
            // opened without bays, the preview shows the origin
            using (FrmGrid form = new FrmGrid(null, null, 0, false, null, null))
            {
                form.Show();
                Assert.Equal(Color.White.ToArgb(), ((Bitmap)Get<PictureBox>(form, "pictureBox_View").Image).GetPixel(8, 207).ToArgb());
            }
        }

        /// <summary>
        /// Job 17: started in AutoCAD Mechanical, the tool palette shows the toolbox tab with bar.dat's command groups, one
        /// button and one list per group; a click on an item sends its command to the drawing.
        /// </summary>
        [Fact]
        public void ToolboxShowsTheCommandGroupsAndSendsTheClickedCommand()
        {
            AcApp.SetSystemVariable("PRODUCT", "AutoCAD Mechanical");
            IExtensionApplication start = StartTests.NewStart();
            try
            {
                start.Initialize();
                // the tool palette as the start builds it; the set's own was built by the first start of this process
                using (Form host = new Form())
                {
                    ToolPalette tool = new ToolPalette { Dock = DockStyle.Fill };
                    host.Controls.Add(tool);
                    host.Show();
                    tool.Init();
                    TabControl tabs = tool.Controls.Find("tabControl1", true).OfType<TabControl>().Single();
                    TabPage page = tabs.TabPages[0];
                    // the user clicks the toolbox tab
                    tabs.SelectedIndex = 1;
                    tabs.SelectedIndex = 0;
                    NavBar bar = page.Controls.OfType<NavBar>().Single();
                    Assert.Equal("工具", page.Text);
                    Assert.Equal(new[] { "图库" }, bar.Controls.OfType<Button>().Select(b => b.Text));

                    List<string> ended = new List<string>();
                    Document doc = TestHost.NewDrawing();
                    doc.CommandEnded += (s, e) => ended.Add(e.GlobalCommandName);
                    NavGroup group = bar.CurrentGroup;
                    group.GroupBtn.PerformClick();
                    group.ViewCtrl.Items[0].Selected = true;
                    typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(group.ViewCtrl, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                    Assert.Equal(new[] { "ZPB" }, ended);
                }
            }
            finally
            {
                start.Terminate();
                AcApp.SetSystemVariable("PRODUCT", "AutoCAD");
                BaseTools.ReadCADVersion();
            }
        }

        /// <summary>A circle in model space carrying the attributes, as the plug-in stores them.</summary>
        private ObjectId AddDevice(BaseAttr attr)
        {
            if (attr is EntityAttr) ((EntityAttr)attr).ConfigData = "";
            ObjectId id = LinqToCAD.AddToModelSpace(db, new Entity[] { new Circle(Point3d.Origin, Vector3d.ZAxis, 100) }).Cast<ObjectId>().Single();
            attr.Handle = id.Handle.Value;
            PropertyTools.AddUpdateProperty(id, attr);
            return id;
        }

        /// <summary>Opens the property's editor as the property grid does.</summary>
        private static object Edit(UITypeEditor editor, object instance, string property)
        {
            GridContext context = new GridContext { Instance = instance, PropertyDescriptor = TypeDescriptor.GetProperties(instance)[property] };
            return editor.EditValue(context, context, context.PropertyDescriptor.GetValue(instance));
        }

        /// <summary>Drives the next modal dialog of the type once it is up, instead of the test host closing it.</summary>
        private static void OnNextDialog<T>(Action<T> drive) where T : Form
        {
            TestHost.Answering = f =>
            {
                T form = f as T;
                if (form == null)
                {
                    return false;
                }
                TestHost.Answering = null;
                drive(form);
                return true;
            };
        }

        /// <summary>The property grid's side of an editor call.</summary>
        private class GridContext : ITypeDescriptorContext, IWindowsFormsEditorService
        {
            public object Instance { get; set; }
            public PropertyDescriptor PropertyDescriptor { get; set; }
            public IContainer Container => null;
            public object GetService(Type serviceType) => this;
            public bool OnComponentChanging() => true;
            public void OnComponentChanged() { }
            public void CloseDropDown() { }
            public void DropDownControl(Control control) { }
            public DialogResult ShowDialog(Form dialog) => dialog.ShowDialog();
        }

        private BaseAttr Read(ObjectId id)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                return PropertyTools.GetProperty(id, tr);
            }
        }

        private static T Get<T>(object obj, string field)
        {
            return (T)obj.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        /// <summary>Raises the control's event handler that no public call reaches.</summary>
        private static void Call(object obj, string method)
        {
            obj.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, new object[] { obj, EventArgs.Empty });
        }
    }
}
