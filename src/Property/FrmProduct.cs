/*
 * A product picker dialog. It lists up to 50 products from a local database query, filtered by a
 * typed keyword or a chosen catalog, and shows the clicked row's fields in a property grid. The
 * constructors set the filter state, fill the catalog drop-down and may run a first search.
 * Catalog menu clicks and Enter in the keyword box update _currentCatalogNo and _productName, then
 * call CustomSearch, which rebuilds the list. Each list item keeps its DataRow in Tag, so a click
 * can turn it into a ProductAttr that callers read through SelectItem after OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Data;
using ZenleVio.Model;
using FSCommon;

namespace ZenleVio.Property
{
    public class FrmProduct : Form
    {
        /// <summary>
        /// Null until a list row has been clicked. The cast holds because listView1_Click is the
        /// only code that puts an object into the grid, and it only puts in a ProductAttr.
        /// </summary>
        public ProductAttr SelectItem => propertyGrid1.SelectedObject == null ? null : (ProductAttr)propertyGrid1.SelectedObject;

        /// <summary>
        /// The last catalog menu item clicked. Its Checked flag is cleared when a different item is
        /// clicked.
        /// </summary>
        private ToolStripMenuItem _currentMenuItem = null;
        /// <summary>
        /// Catalog filter used by CustomSearch only when the keyword box is empty.
        /// </summary>
        private string _currentCatalogNo = null;
        /// <summary>
        /// Keyword value put into the SQL. It is set from the constructor or when Enter is pressed,
        /// not on every keystroke.
        /// </summary>
        private string _productName = null;

        private IContainer components = null;
        private ImageList imageList1;
        private Panel panel1;
        private SplitContainer splitContainer1;
        private ListView listView1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ToolStrip toolStrip1;
        private ToolStripTextBox tbKey;
        private ToolStripDropDownButton tsMenuCatalog;
        private PropertyGrid propertyGrid1;
        private Button btnClose;
        private Button btnOK;

        public FrmProduct()
        {
            InitializeComponent();

            _currentCatalogNo = null;
            _productName = null;

            InitTemplate();
        }

        public FrmProduct(string catalogNo, string materialNo)
        {
            InitializeComponent();
            _currentCatalogNo = catalogNo;
            _productName = materialNo;
            if (materialNo != null) {
                this.tbKey.Text = materialNo;
            }
            InitTemplate();
            // Searches at once when no catalog is given or a material number is present. For
            // example, catalogNo "X" with materialNo null or "" runs no search, so the list stays
            // empty until the user acts.
            if (string.IsNullOrEmpty(catalogNo) || !string.IsNullOrEmpty(materialNo)) {
                CustomSearch();
            }
        }

        private void FrmProduct_Load(object sender, EventArgs e)
        {
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Setting DialogResult closes a modal dialog. SelectItem can still be null if no row was
        /// clicked.
        /// </summary>
        private void BtnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void tsmenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            if (_currentMenuItem != null) {
                _currentMenuItem.Checked = false;
            }
            _currentMenuItem = item;
            // A menu item with no usable Tag leaves both filters as they are, but the search below
            // still reruns. Clearing tbKey is needed because a non-empty box takes precedence over
            // the catalog filter in CustomSearch.
            if (_currentMenuItem != null && _currentMenuItem.Tag != null && !string.IsNullOrEmpty(_currentMenuItem.Tag.ToString())) {
                _currentCatalogNo = DataBufferUtilities.GetCatalogNo(item.Tag.ToString());
                _productName = string.Empty;
                tbKey.Text = string.Empty;
            }
            CustomSearch();
        }

        private void tbKey_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) {
                // Only Enter runs a search. Other keys just edit the box.
                _productName = tbKey.Text;
                CustomSearch();
                return;
            }
        }

        private void listView1_Click(object sender, EventArgs e)
        {
            ProductAttr productAttr = null;
            if (this.listView1.SelectedItems.Count > 0 && this.listView1.SelectedItems[0].Tag != null) {
                // CustomSearch stores the row in Tag. DBNull becomes an empty string, false or 0.
                // The two config flags are true only for an exact "Y". PROD_VOLUME goes through
                // double.Parse on its string form, so the current culture's number format applies.
                var item = (DataRow)this.listView1.SelectedItems[0].Tag;
                productAttr = new ProductAttr()
                {
                    PRODUCT_ID = item["PRODUCT_ID"] == DBNull.Value ? string.Empty : item["PRODUCT_ID"].ToString(),
                    CATALOG_NO = item["CATALOG_NO"] == DBNull.Value ? string.Empty : item["CATALOG_NO"].ToString(),
                    CATALOG_NAME = item["CATALOG_NAME"] == DBNull.Value ? string.Empty : item["CATALOG_NAME"].ToString(),
                    MATERIAL_NO = item["MATERIAL_NO"] == DBNull.Value ? string.Empty : item["MATERIAL_NO"].ToString(),
                    UNIT_NAME = item["UNIT_NAME"] == DBNull.Value ? string.Empty : item["UNIT_NAME"].ToString(),
                    DEVICE_NAME = item["DEVICE_NAME"] == DBNull.Value ? string.Empty : item["DEVICE_NAME"].ToString(),
                    MATERIAL_MODEL = item["MATERIAL_MODEL"] == DBNull.Value ? string.Empty : item["MATERIAL_MODEL"].ToString(),
                    POWER_STANDARD = item["POWER_STANDARD"] == DBNull.Value ? string.Empty : item["POWER_STANDARD"].ToString(),
                    OUTPUT_STANDARD = item["OUTPUT_STANDARD"] == DBNull.Value ? string.Empty : item["OUTPUT_STANDARD"].ToString(),
                    VERSION = item["VERSION"] == DBNull.Value ? string.Empty : item["VERSION"].ToString(),
                    ISNEEDCONFIG = item["ISNEEDCONFIG"] != DBNull.Value && "Y".Equals(item["ISNEEDCONFIG"].ToString()),
                    D_TEXTURE_NO = item["D_TEXTURE_NO"] == DBNull.Value ? string.Empty : item["D_TEXTURE_NO"].ToString(),
                    D_TEXTURE_NAME = item["D_TEXTURE_NAME"] == DBNull.Value ? string.Empty : item["D_TEXTURE_NAME"].ToString(),
                    PROD_VOLUME = item["PROD_VOLUME"] == DBNull.Value ? 0 : double.Parse(item["PROD_VOLUME"].ToString()),
                    SUBJECTS_NO = item["SUBJECTS_NO"] == DBNull.Value ? string.Empty : item["SUBJECTS_NO"].ToString(),
                    FI_ZH_CN = item["FI_ZH_CN"] == DBNull.Value ? string.Empty : item["FI_ZH_CN"].ToString(),
                    ISMUSTCONFIG = "Y".Equals(item["ISMUSTCONFIG"] == DBNull.Value ? string.Empty : item["ISMUSTCONFIG"].ToString()),
                };
                this.propertyGrid1.SelectedObject = productAttr;
            }
        }

        #region UI Helper
        private void InitTemplate()
        {
            UIUtilities.InitCatalogMenu(tsMenuCatalog.DropDownItems, new EventHandler(this.tsmenuItem_Click));
        }

        private static string EscapeSqlValue(string value)
        {
            // Doubles single quotes, for example O'Neil becomes O''Neil, so the value cannot end
            // the quoted SQL literal early.
            return value == null ? null : value.Replace("'", "''");
        }

        private void CustomSearch()
        {
            this.listView1.Items.Clear();

            // The inner query joins four tables and keeps only rows where ISCURVER and ISAUDITED
            // are 'Y' and STATUS is '0'. MATERIAL_MODEL falls back to the material's model, and
            // DEVICE_NAME to the material name, when the product's own value is null. WHERE 1 = 1
            // lets each filter in {0} start with AND. LIMIT 0, 50 caps the list at 50 rows.
            string sql = @"SELECT * FROM (SELECT a.PRODUCT_ID, a.CATALOG_ID, d.CATALOG_NO, d.ZH_CN CATALOG_NAME, d.CODE_PREFIX, a.MATERIAL_NO, a.UNIT_NAME, CASE WHEN a.PRODUCT_MODEL IS NULL THEN b.MATERIAL_MODEL ELSE a.PRODUCT_MODEL END MATERIAL_MODEL, a.PROD_VOLUME, d.D_SEARCHPOLICY_NO, d.D_SEARCHPOLICY_NAME, POWER_STANDARD, POWER_UNIT_NAME, OUTPUT_STANDARD, VERSION, CASE WHEN PRODUCT_ALIAS IS NULL THEN b.ZH_CN ELSE PRODUCT_ALIAS END DEVICE_NAME, D_USESTATUS_NAME, ISNEEDCONFIG, ISMUSTCONFIG, b.D_TEXTURE_NO, b.D_TEXTURE_NAME, PRODUCT_MODEL, a.SUBJECTS_NO, c.COST_TEMPLATE_ITEM_ID, c.FI_ZH_CN, c.FI_EN_US, a.ORDER_BY FROM DSBASE_PRODUCT a, MM_MATERIALS b, COBASE_COST_TEMPLATE_ITEM c, BASE_CATALOG d WHERE a.MATERIAL_NO = b.MATERIAL_NO AND a.SUBJECTS_NO = c.SUBJECTS_NO AND d.CATALOG_ID = a.CATALOG_ID  AND a.ISCURVER = 'Y' AND a.ISAUDITED = 'Y' AND a.STATUS = '0') WHERE 1 = 1 {0} ORDER BY CATALOG_NO ASC, ORDER_BY DESC LIMIT 0, 50";

            string where = string.Empty;
            // The test reads the box's text, but the value comes from _productName. For "abc" the
            // query adds DEVICE_NAME LIKE '%abc%' OR MATERIAL_NO = 'abc' OR MATERIAL_MODEL LIKE
            // '%abc%'.
            if (tbKey.Text.Length != 0) {
                string productName = EscapeSqlValue(_productName);
                where += " AND (DEVICE_NAME LIKE '%" + productName + "%' OR MATERIAL_NO = '" + productName + "' OR MATERIAL_MODEL LIKE '%" + productName + "%') ";
            }
            else if (!string.IsNullOrEmpty(_currentCatalogNo)) {
                where += " AND CATALOG_NO = '" + EscapeSqlValue(_currentCatalogNo) + "'";
            }

            sql = string.Format(sql, where);
            // A null DataSet leaves the list empty. Otherwise the first table is read.
            DataSet dataSet = FSCommon.AppInstance.localdb.Execute(sql);

            ListViewItem item = null;
            ListViewItem.ListViewSubItem listViewItem = null;
            if (dataSet != null) {
                foreach (DataRow objRow in dataSet.Tables[0].Rows) {
                    // ImageIndex 0 is the only image added to imageList1.
                    item = new ListViewItem(objRow["MATERIAL_NO"].ToString());
                    item.ImageIndex = 0;
                    item.Tag = objRow;
                    listViewItem = new ListViewItem.ListViewSubItem(item, objRow["DEVICE_NAME"] == DBNull.Value ? string.Empty : objRow["DEVICE_NAME"].ToString());
                    item.SubItems.Add(listViewItem);
                    listViewItem = new ListViewItem.ListViewSubItem(item, objRow["MATERIAL_MODEL"] == DBNull.Value ? string.Empty : objRow["MATERIAL_MODEL"].ToString());
                    item.SubItems.Add(listViewItem);
                    this.listView1.Items.Add(item);
                }
            }
        }
        #endregion

        /// <summary>
        /// Disposes the designer container, which owns imageList1.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a bottom panel holding OK and Close, with a splitter filling the rest: toolbar
        /// and list on the left, property grid on the right. btnClose is also CancelButton with
        /// DialogResult.Cancel, so Escape closes the dialog with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.imageList1 = new ImageList(this.components);
            this.panel1 = new Panel();
            this.btnClose = new Button();
            this.btnOK = new Button();
            this.splitContainer1 = new SplitContainer();
            this.listView1 = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.toolStrip1 = new ToolStrip();
            this.tbKey = new ToolStripTextBox();
            this.tsMenuCatalog = new ToolStripDropDownButton();
            this.propertyGrid1 = new PropertyGrid();
            this.panel1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.Images.Add(global::ZenleVio.Properties.Resources.cad);
            this.imageList1.TransparentColor = Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "cad.png");
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 345);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(608, 45);
            this.panel1.TabIndex = 0;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(495, 6);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(89, 30);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "关闭(&C)";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.BtnClose_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOK.Location = new Point(396, 6);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(89, 30);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "确定(&Q)";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.BtnOK_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.listView1);
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip1);
            this.splitContainer1.Panel2.Controls.Add(this.propertyGrid1);
            this.splitContainer1.Size = new Size(608, 345);
            this.splitContainer1.SplitterDistance = 345;
            this.splitContainer1.TabIndex = 1;
            // 
            // listView1
            // 
            this.listView1.BorderStyle = BorderStyle.None;
            this.listView1.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader2,
                this.columnHeader3});
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new Point(0, 25);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "lvProduct";
            this.listView1.Size = new Size(345, 320);
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.TabIndex = 3;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = View.Details;
            this.listView1.Click += new EventHandler(this.listView1_Click);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "产品编码";
            this.columnHeader1.Width = 100;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "产品描述";
            this.columnHeader2.Width = 130;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "产品型号";
            this.columnHeader3.Width = 200;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.tbKey,
                this.tsMenuCatalog});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(345, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tbKey
            // 
            this.tbKey.Name = "tbKey";
            this.tbKey.Size = new Size(150, 25);
            this.tbKey.KeyUp += new KeyEventHandler(this.tbKey_KeyUp);
            // 
            // tsMenuCatalog
            // 
            this.tsMenuCatalog.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsMenuCatalog.Image = global::ZenleVio.Properties.Resources.分类;
            this.tsMenuCatalog.ImageTransparentColor = Color.Magenta;
            this.tsMenuCatalog.Name = "tsMenuCatalog";
            this.tsMenuCatalog.Size = new Size(29, 22);
            this.tsMenuCatalog.Text = "图例分类";
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = DockStyle.Fill;
            this.propertyGrid1.Location = new Point(0, 0);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new Size(259, 345);
            this.propertyGrid1.TabIndex = 8;
            // 
            // FrmProduct
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(608, 390);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panel1);
            this.Name = "FrmProduct";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Prodution";
            this.Load += new EventHandler(this.FrmProduct_Load);
            this.panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
