/*
 * Lets the user pick a product and configure it. A keyword lists current, active products in the
 * grid, and each change of the current row reloads the configuration picker for that row. OK reads
 * the picker's export into ProdMaterialNo and ProdPower, then closes with DialogResult.OK. Grid
 * and picker share the selection through GetCurrentRow, and Close cancels, leaving both result
 * fields null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CZStudio.CommonLibrary.DataBaseService;
using FSCommon;
using FSConfig.Config;

namespace ZenleVio.Property
{
    /// <summary>
    /// 配置样板选择窗口：按物料编码（或型号、名称）列出产品，选中的产品在配置控件中选配，
    /// 确定后返回其物料编码（ProdMaterialNo）和选配后的功率（ProdPower）
    /// </summary>
    public class FrmPopupConfig : Form
    {
        /// <summary>
        /// 选中产品的物料编码
        /// </summary>
        public string ProdMaterialNo = null;

        /// <summary>
        /// 选配后的功率
        /// </summary>
        public string ProdPower = null;

        private IContainer components = null;
        private TextBox tbKey;
        private SplitContainer splitContainer1;
        private DataGridView dgvProduct;
        private DataGridViewTextBoxColumn colMaterialNo;
        private DataGridViewTextBoxColumn colModel;
        private DataGridViewTextBoxColumn colName;
        private DataPicker picker;
        private Panel panel1;
        private Button btnOK;
        private Button btnClose;

        public FrmPopupConfig(string materialNo)
        {
            InitializeComponent();
            this.tbKey.Text = materialNo ?? string.Empty;
            // Searching at once opens the grid filtered by the given material number, or showing
            // every product when that number is null or blank.
            CustomSearch();
        }

        /// <summary>
        /// 查询产品：关键字为空时列出全部当前版本的产品
        /// </summary>
        private void CustomSearch()
        {
            // Model and name fall back from the product's own values to the material master's. The
            // LEFT JOIN keeps products that have no cost template item; for those,
            // COST_TEMPLATE_ITEM_ID is DBNull.
            string sql = "SELECT a.PRODUCT_ID, a.MATERIAL_NO, CASE WHEN a.PRODUCT_MODEL IS NULL THEN b.MATERIAL_MODEL ELSE a.PRODUCT_MODEL END MATERIAL_MODEL, CASE WHEN a.PRODUCT_ALIAS IS NULL THEN b.ZH_CN ELSE a.PRODUCT_ALIAS END DEVICE_NAME, a.POWER_STANDARD, c.COST_TEMPLATE_ITEM_ID "
                + "FROM DSBASE_PRODUCT a JOIN MM_MATERIALS b ON a.MATERIAL_NO = b.MATERIAL_NO LEFT JOIN COBASE_COST_TEMPLATE_ITEM c ON a.SUBJECTS_NO = c.SUBJECTS_NO "
                + "WHERE a.ISCURVER = 'Y' AND a.STATUS = '0' AND (@KEY = '' OR a.MATERIAL_NO = @KEY OR b.MATERIAL_MODEL LIKE @LIKE OR b.ZH_CN LIKE @LIKE) ORDER BY a.ORDER_BY DESC";
            // An empty trimmed key makes @KEY = '' true, so every current row matches. Otherwise
            // "AB" matches material number AB exactly, or any model or Chinese name containing it
            // through @LIKE = %AB%.
            string key = this.tbKey.Text.Trim();
            List<DBSPParamater> paras = new List<DBSPParamater>();
            paras.Add(new DBSPParamater { Name = "@KEY", Value = key });
            paras.Add(new DBSPParamater { Name = "@LIKE", Value = "%" + key + "%" });

            DataSet ds = AppInstance.localdb.Execute(sql, paras);
            this.dgvProduct.DataSource = ds == null || ds.Tables.Count == 0 ? null : ds.Tables[0];
            // Rebinding moves the current row, so the picker is reloaded for it, or just cleared
            // when nothing was found.
            LoadPicker();
        }

        /// <summary>
        /// 选中的产品
        /// </summary>
        private DataRow GetCurrentRow()
        {
            DataGridViewRow row = this.dgvProduct.CurrentRow;
            DataRowView view = row == null ? null : row.DataBoundItem as DataRowView;
            return view == null ? null : view.Row;
        }

        /// <summary>
        /// 在配置控件中加载选中产品的配置项（默认选项），不显示价格
        /// </summary>
        private void LoadPicker()
        {
            DataRow row = GetCurrentRow();
            string errMsg = string.Empty;
            // Clearing before the null check keeps the picker from showing the previous product's
            // options once no row is current.
            this.picker.ClearControl();
            if (row == null) return;
            this.picker.InitControl(AppInstance.localdb, row["COST_TEMPLATE_ITEM_ID"].ToString(), row["PRODUCT_ID"].ToString(), default(emPriceShowPolicy), emGetDataType.ID, true, false, ref errMsg, false, false, null, AppInstance.IsEnglish);
        }

        private void tbKey_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) CustomSearch();
        }

        private void dgvProduct_SelectionChanged(object sender, EventArgs e)
        {
            // 关闭窗口时表格清除选择，不再加载
            if (this.Disposing) return;
            LoadPicker();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            DataRow row = GetCurrentRow();
            // 没有选中产品时不关闭窗口
            if (row == null) return;
            ProductConfig config = (ProductConfig)this.picker.Export(emGetRemarkPolicy.MemoRemark);
            // POWER_STANDARD is not a grid column but is still read from the bound DataRow.
            this.ProdMaterialNo = row["MATERIAL_NO"].ToString();
            // 配置控件未能加载该产品时取产品的标准功率
            this.ProdPower = config == null ? row["POWER_STANDARD"].ToString() : config.TotalPower.ToString();
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AutoGenerateColumns is off, so the grid shows just material number, model and name,
        /// while PRODUCT_ID, POWER_STANDARD and COST_TEMPLATE_ITEM_ID stay available in each
        /// DataRow. The layout puts the grid left, the picker right, the search box on top and the
        /// buttons below.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.tbKey = new TextBox();
            this.splitContainer1 = new SplitContainer();
            this.dgvProduct = new DataGridView();
            this.colMaterialNo = new DataGridViewTextBoxColumn();
            this.colModel = new DataGridViewTextBoxColumn();
            this.colName = new DataGridViewTextBoxColumn();
            this.picker = new DataPicker();
            this.panel1 = new Panel();
            this.btnOK = new Button();
            this.btnClose = new Button();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((ISupportInitialize)(this.dgvProduct)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbKey
            // 
            this.tbKey.Dock = DockStyle.Top;
            this.tbKey.Name = "tbKey";
            this.tbKey.TabIndex = 0;
            this.tbKey.KeyUp += new KeyEventHandler(this.tbKey_KeyUp);
            // 
            // columns
            // 
            this.colMaterialNo.DataPropertyName = "MATERIAL_NO";
            this.colMaterialNo.HeaderText = "物料编码";
            this.colMaterialNo.Name = "colMaterialNo";
            this.colMaterialNo.Width = 90;
            this.colModel.DataPropertyName = "MATERIAL_MODEL";
            this.colModel.HeaderText = "产品型号";
            this.colModel.Name = "colModel";
            this.colModel.Width = 100;
            this.colName.DataPropertyName = "DEVICE_NAME";
            this.colName.HeaderText = "产品描述";
            this.colName.Name = "colName";
            this.colName.Width = 120;
            // 
            // dgvProduct
            // 
            this.dgvProduct.AllowUserToAddRows = false;
            this.dgvProduct.AllowUserToDeleteRows = false;
            this.dgvProduct.AutoGenerateColumns = false;
            this.dgvProduct.Columns.AddRange(new DataGridViewColumn[] { this.colMaterialNo, this.colModel, this.colName });
            this.dgvProduct.Dock = DockStyle.Fill;
            this.dgvProduct.MultiSelect = false;
            this.dgvProduct.Name = "dgvProduct";
            this.dgvProduct.ReadOnly = true;
            this.dgvProduct.RowHeadersVisible = false;
            this.dgvProduct.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvProduct.TabIndex = 0;
            this.dgvProduct.SelectionChanged += new EventHandler(this.dgvProduct_SelectionChanged);
            // 
            // picker
            // 
            this.picker.Dock = DockStyle.Fill;
            this.picker.IsSimpleShow = true;
            this.picker.Name = "picker";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.dgvProduct);
            this.splitContainer1.Panel2.Controls.Add(this.picker);
            this.splitContainer1.Size = new Size(608, 345);
            this.splitContainer1.SplitterDistance = 320;
            this.splitContainer1.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOK.Location = new Point(420, 8);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(85, 28);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "确定(&Q)";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(513, 8);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(85, 28);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "关闭(&C)";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(608, 45);
            this.panel1.TabIndex = 2;
            // 
            // FrmPopupConfig
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(608, 410);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.tbKey);
            this.Controls.Add(this.panel1);
            this.Name = "FrmPopupConfig";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "配置样板";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)(this.dgvProduct)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
