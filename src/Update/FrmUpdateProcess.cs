/*
 * Shows two progress bars for a database update: tables above and rows of the current table below.
 * The caller pushes counts through SetProgress, which picks the bar by its id.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZenleVio.Update
{
    /// <summary>
    /// 更新数据库的进度：上面是表的进度，下面是当前表中行的进度
    /// </summary>
    public class FrmUpdateProcess : Form
    {
        /// <summary>
        /// 表的进度
        /// </summary>
        private readonly ProgressBar pbTable = new ProgressBar();

        /// <summary>
        /// 行的进度
        /// </summary>
        private readonly ProgressBar pbRow = new ProgressBar();

        /// <summary>
        /// 进度窗口
        /// </summary>
        public FrmUpdateProcess()
        {
            this.Text = "更新数据库";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new Size(400, 90);
            this.pbTable.SetBounds(12, 15, 376, 23);
            this.pbRow.SetBounds(12, 52, 376, 23);
            this.Controls.Add(this.pbTable);
            this.Controls.Add(this.pbRow);
        }

        /// <summary>
        /// 设置进度
        /// </summary>
        /// <param name="cid">1 表的进度，2 行的进度</param>
        /// <param name="n">已完成的数量</param>
        /// <param name="total">总数</param>
        public void SetProgress(int cid, int n, int total)
        {
            // Any id other than 1 updates the row bar.
            ProgressBar bar = cid == 1 ? this.pbTable : this.pbRow;
            // Maximum is set before Value so that a value above the old maximum is accepted. n
            // must lie between 0 and total; for example, (2, 40, 120) fills the row bar a third.
            bar.Maximum = total;
            bar.Value = n;
        }
    }
}
