/*
 * A modal picker that runs a caller-supplied SQL query against a DBHandler, filters it by the
 * keyword box and hands back the chosen DataRow. The constructor builds the controls, adds the
 * given columns and runs the first search. Each search rebuilds the condition and parameters from
 * the keyword, formats them into the SQL at {0} and binds the first result table to the grid. OK,
 * or a double-click on a row, sets ReturnRow and closes with DialogResult.OK; Close cancels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CZStudio.CommonLibrary.DataBaseService;
using FSCommon;
using FSCommon.DB;

namespace ZenleVio.Property
{
    /// <summary>
    /// 通用数据选择窗口：按给定的SQL（{0}处插入查询条件）在本地数据库中查询，表格显示给定的列，选中一行后返回
    /// </summary>
    public class FrmCustomSelectData : Form
    {
        private emDBSearchType _searchType;
        private string _sql;
        private List<string> _searchFields;
        /// <summary>
        /// Appended verbatim after the keyword conditions, so it must begin with its own " AND".
        /// </summary>
        private string _extraWhere;
        private DBHandler _db;

        /// <summary>
        /// 选中的数据行；未选中时为null
        /// </summary>
        public DataRow ReturnRow { get; private set; }

        private IContainer components = null;
        private Panel panel1;
        private TextBox tbKey;
        private Button btnSearch;
        private DataGridView dataGridView1;
        private Button btnOK;
        private Button btnClose;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="searchType">SQL：关键字整体匹配任一查询字段；AND：关键字按空格分词，每个词都须匹配某一查询字段</param>
        /// <param name="sql">查询语句，{0}处插入" AND ..."形式的查询条件</param>
        /// <param name="columns">表格显示的列</param>
        /// <param name="searchFields">参与关键字查询的字段</param>
        /// <param name="keyword">初始关键字，可为null</param>
        /// <param name="extraWhere">附加在每次查询条件后的条件，可为null</param>
        /// <param name="db">查询的数据库，null时为本地数据库</param>
        /// <param name="title">窗口标题，null时用默认标题</param>
        /// <param name="isMultiSelect">表格是否可多选</param>
        public FrmCustomSelectData(emDBSearchType searchType, string sql, List<DataGridViewTextBoxColumn> columns, List<string> searchFields, string keyword, string extraWhere, DBHandler db, string title, bool isMultiSelect)
        {
            InitializeComponent();
            _searchType = searchType;
            _sql = sql;
            _searchFields = searchFields ?? new List<string>();
            _extraWhere = extraWhere ?? string.Empty;
            // Null falls back to the shared local database.
            _db = db ?? AppInstance.localdb;
            if (title != null) this.Text = title;
            this.dataGridView1.MultiSelect = isMultiSelect;
            this.tbKey.Text = keyword ?? string.Empty;
            if (columns != null)
            {
                foreach (DataGridViewTextBoxColumn column in columns)
                {
                    // 只设了Name的列以Name作表头
                    if (string.IsNullOrEmpty(column.HeaderText)) column.HeaderText = column.Name;
                    this.dataGridView1.Columns.Add(column);
                }
            }
            // The grid is filled once at construction, using the initial keyword.
            CustomSearch();
        }

        /// <summary>
        /// 按关键字查询并刷新表格
        /// </summary>
        private void CustomSearch()
        {
            string where = string.Empty;
            List<DBSPParamater> paras = new List<DBSPParamater>();
            string key = this.tbKey.Text.Trim();
            string[] words = _searchType == emDBSearchType.AND ? key.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[] { key };

            foreach (string word in words)
            {
                // An empty keyword, or no search fields, adds no condition, so only _extraWhere
                // filters the rows.
                if (word.Length == 0 || _searchFields.Count == 0) continue;
                string name = "@KEY" + paras.Count;
                // Each word gets its own parameter, wrapped in % for a contains match. In AND mode
                // with fields NAME and CODE, "steel pipe" gives " AND (NAME LIKE @KEY0 OR CODE
                // LIKE @KEY0) AND (NAME LIKE @KEY1 OR CODE LIKE @KEY1)" with @KEY0 = %steel% and
                // @KEY1 = %pipe%.
                paras.Add(new DBSPParamater { Name = name, Value = "%" + word + "%" });
                where += " AND (" + string.Join(" OR ", _searchFields.ConvertAll(f => f + " LIKE " + name)) + ")";
            }
            where += _extraWhere;

            // Any brace in the SQL other than {0} must be doubled, or string.Format throws.
            DataSet ds = _db == null ? null : _db.Execute(string.Format(_sql, where), paras);
            this.dataGridView1.DataSource = ds == null || ds.Tables.Count == 0 ? null : ds.Tables[0];
        }

        /// <summary>
        /// 当前选中行的数据
        /// </summary>
        private DataRow GetCurrentRow()
        {
            DataGridViewRow row = this.dataGridView1.CurrentRow;
            // Falls back to the first selected row when there is no current cell.
            if (row == null && this.dataGridView1.SelectedRows.Count > 0) row = this.dataGridView1.SelectedRows[0];
            // DataBoundItem is a DataRowView because the grid is bound to a DataTable; the row
            // behind it is returned.
            DataRowView view = row == null ? null : row.DataBoundItem as DataRowView;
            return view == null ? null : view.Row;
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            CustomSearch();
        }

        private void tbKey_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) CustomSearch();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // 没有选中行时不关闭窗口
            ReturnRow = GetCurrentRow();
            if (ReturnRow == null) return;
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }

        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks have RowIndex -1 and are ignored.
            if (e.RowIndex >= 0) btnOK_Click(sender, e);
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
        /// Designer layout: a top panel with the keyword box and buttons sits over a read-only,
        /// full-row-select grid that shows only the columns added in the constructor. Close is the
        /// CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.panel1 = new Panel();
            this.tbKey = new TextBox();
            this.btnSearch = new Button();
            this.dataGridView1 = new DataGridView();
            this.btnOK = new Button();
            this.btnClose = new Button();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbKey
            // 
            this.tbKey.Location = new Point(8, 10);
            this.tbKey.Name = "tbKey";
            this.tbKey.Size = new Size(220, 21);
            this.tbKey.TabIndex = 0;
            this.tbKey.KeyUp += new KeyEventHandler(this.tbKey_KeyUp);
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new Point(236, 8);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new Size(75, 25);
            this.btnSearch.TabIndex = 1;
            this.btnSearch.Text = "查询(&S)";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOK.Location = new Point(406, 8);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "确定(&Q)";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(489, 8);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 25);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "关闭(&C)";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tbKey);
            this.panel1.Controls.Add(this.btnSearch);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(572, 41);
            this.panel1.TabIndex = 0;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.Dock = DockStyle.Fill;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.CellDoubleClick += new DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            // 
            // FrmCustomSelectData
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(572, 400);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.panel1);
            this.Name = "FrmCustomSelectData";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "选择数据";
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
