/*
 * Shows the data dictionary items under one number in a two-column grid. On OK, or a double-click
 * on a row, it hands the selected row back through returnRow with DialogResult.OK; Close cancels
 * and leaves returnRow null.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using FSCommon;

namespace ZenleVio.Property
{
    /// <summary>
    /// 数据字典选择窗口：列出编号为"dataNo-xx"的字典项（BASE_DATADIC），returnRow返回选中项（DATADIC_NO、ZH_CN、EN_US）
    /// </summary>
    public class FrmSelDictionary : Form
    {
        /// <summary>
        /// 选中的字典项；未选中时为null
        /// </summary>
        public DataRow returnRow = null;

        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn colNo;
        private DataGridViewTextBoxColumn colName;
        private Panel panel1;
        private Button btnOK;
        private Button btnClose;

        public FrmSelDictionary(string dataNo)
        {
            InitializeComponent();
            // 名称列显示当前语言的列
            this.colName.DataPropertyName = Internationalize.Language();
            // The number gets a trailing hyphen, so "UNIT" lists the "UNIT-xx" items.
            this.dataGridView1.DataSource = DataDicTools.GetDataDic(dataNo + "-");
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            DataGridViewRow row = this.dataGridView1.CurrentRow;
            DataRowView view = row == null ? null : row.DataBoundItem as DataRowView;
            // 没有选中项时不关闭窗口
            if (view == null) return;
            this.returnRow = view.Row;
            DialogResult = DialogResult.OK;
        }

        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Double-clicks on the header have RowIndex -1 and are ignored; a double-click on a
            // row confirms it the same way OK does.
            if (e.RowIndex >= 0) btnOK_Click(sender, e);
        }

        private void InitializeComponent()
        {
            this.dataGridView1 = new DataGridView();
            this.colNo = new DataGridViewTextBoxColumn();
            this.colName = new DataGridViewTextBoxColumn();
            this.panel1 = new Panel();
            this.btnOK = new Button();
            this.btnClose = new Button();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // colNo
            // 
            this.colNo.DataPropertyName = "DATADIC_NO";
            this.colNo.HeaderText = "编码";
            this.colNo.Name = "colNo";
            this.colNo.Width = 100;
            // 
            // colName
            // 
            this.colName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colName.HeaderText = "名称";
            this.colName.Name = "colName";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] { this.colNo, this.colName });
            this.dataGridView1.Dock = DockStyle.Fill;
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellDoubleClick += new DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOK.Location = new Point(134, 8);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "确定(&Q)";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(217, 8);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 25);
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
            this.panel1.Size = new Size(300, 41);
            this.panel1.TabIndex = 1;
            // 
            // FrmSelDictionary
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(300, 320);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.panel1);
            this.Name = "FrmSelDictionary";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "数据字典";
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
