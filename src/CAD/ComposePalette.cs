/*
 * Shows compose groups as root nodes of a tree and, when a childless group is clicked, fills it
 * from the local database with the group's items, filtered by the drawing type picked in the type
 * menu. Releasing the left button on an item stores its ID in CADInstance.LastCompleteID and sends
 * "zpc" to the active document. The type menu writes m_ImageType and rebuilds the tree, so items
 * are queried again under the new filter. m_beforeClickTime ignores item clicks that come within a
 * second of the last one sent.
 */
using ZenleVio.Properties;
using FSCommon;
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 粉碎-图例面板
    /// </summary>
    public partial class ComposePalette : PaletteBase
    {
        /// <summary>
        /// Starts at construction time, so item clicks in the first second after the palette is
        /// built are also ignored.
        /// </summary>
        DateTime m_beforeClickTime = DateTime.Now;          //上次点击时间
        string m_ImageType = "None";                        //图例类型（初始为菜单中勾选的“无”）
        /// <summary>
        /// 构造方法
        /// </summary>
        public ComposePalette()
        {
            this.InitializeComponent();
        }

        #region override function
        /// <summary>
        /// 刷新数据
        /// </summary>
        public override void RefreshData()
        {
            this.Refresh();
            this.Clear();
            this.Init();
        }

        /// <summary>
        /// 初始化函数
        /// </summary>
        public override void Init()
        {
            // Clearing first keeps repeated Init calls from adding the groups twice.
            this.Clear();
            this.LoadData();
            // This runs after LoadData, so the row height is measured from the first group node.
            this.RefreshFont();
        }
        /// <summary>
        /// 清除函数
        /// </summary>
        public override void Close()
        {
            this.Clear();
        }
        public override void Clear()
        {
            this.treeData.Nodes.Clear();
        }
        #endregion

        #region function
        /// <summary>
        /// 加载类型数据
        /// </summary>
        public void LoadData()
        {
            try
            {
                DataTable dt = DataBufferUtilities.LoadComposeGroupData();
                // A null table leaves the tree empty; an exception is logged and keeps any groups
                // already added.
                if (dt == null)
                {
                    return;
                }

                TreeNode typeNode = null;
                foreach(DataRow dr in dt.Rows)
                {
                    // Each row becomes a root node keyed by COMPOSE_GROUP_NO with image 0; its Tag
                    // holds the group ID that LoadItemData queries by. Items are not loaded here.
                    typeNode = this.treeData.Nodes.Add(dr["COMPOSE_GROUP_NO"].ToString(), dr["COMPOSE_GROUP_NAME"].ToString(), 0, 0);
                    typeNode.Tag = dr["COMPOSE_GROUP_ID"].ToString();
                }
            }
            catch (Exception ex)
            {
                FSCommon.ErrorLogHandler.LogException(ex);
            }
        }

        /// <summary>
        /// 加载图例数据
        /// </summary>
        /// <param name="node"></param>
        public void LoadItemData(TreeNode node)
        {
            if (node != null && node.Tag != null)
            {
                string groupID = node.Tag.ToString();
                string styleCondition = string.Empty;
                emEntityStyle style = emEntityStyle.None;
                // The style filter is skipped only when the type equals "None". Any other value
                // adds a DRAW_STYLE condition with that text.
                if (!style.ToString().Equals(m_ImageType))
                {
                    // Quotes are doubled; for example "VirticalView" gives " AND DRAW_STYLE =
                    // 'VirticalView' ".
                    styleCondition = " AND DRAW_STYLE = '" + (m_ImageType ?? string.Empty).Replace("'", "''") + "' ";
                }

                string sql = "SELECT * FROM DSBASE_COMPOSE WHERE COMPOSE_GROUP_ID = '{0}' {1} AND STATUS = '0'";
                // Only rows with STATUS '0' are listed.
                sql = string.Format(sql, groupID.Replace("'", "''"), styleCondition);

                DataSet ds = FSCommon.AppInstance.localdb.Execute(sql);
                // With no rows the group stays childless, so the next click on it queries again.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    TreeNode childTN = null;
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // Items are keyed and shown by COMPOSE_NAME with image 1; the Tag holds
                        // COMPOSE_ID, which treeData_MouseUp passes on.
                        childTN = node.Nodes.Add(dr["COMPOSE_NAME"].ToString(), dr["COMPOSE_NAME"].ToString(), 1, 1);
                        childTN.Tag = dr["COMPOSE_ID"].ToString();
                    }

                    bool isCollapsed =  !node.IsExpanded;
                    if (isCollapsed)
                    {
                        node.Expand();
                    }
                }
            }
        }

        /// <summary>
        /// 刷新字体
        /// </summary>
        public override void RefreshFont()
        {
            try
            {
                Font font = FontHandler.GetFont(this);
                if (font == null)
                {
                    return;
                }
                this.treeData.Font = font;

                if (this.treeData.Nodes.Count > 0)
                {
                    double height = CADUtilities.MeasureTextHeight(font, this.treeData.Width, this.treeData.Nodes[0].Text);
                    // Convert.ToInt16 rounds, so a measured height of 15.4 gives 15 and an
                    // ItemHeight of 25.
                    this.treeData.ItemHeight = Convert.ToInt16(height) + 10;
                }
            }
            catch (Exception ex)
            {
                FSCommon.ErrorLogHandler.LogException(ex);
            }
        }
        #endregion

        #region event
        private void BtnRefresh_Click(object sender, EventArgs e)
        {
            this.RefreshData();
        }

        private void treeData_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // This return and every return below it skip the SetFocus call at the end.
                if(UIUtilities.CheckValid == false)
                    return;

                #region 单击添加图例(一秒内重复点击忽略)
                // If the last item was sent at t, a click at t+0.6 is ignored and one at t+1.2
                // goes on.
                TimeSpan sinceLastClick = DateTime.Now - m_beforeClickTime;
                bool isRepeat = sinceLastClick.TotalSeconds < 1;
                if (isRepeat)
                {
                    return;
                }
                TreeViewHitTestInfo hit = this.treeData.HitTest(e.X, e.Y);
                if (hit == null || hit.Node == null)
                {
                    return;
                }

                // Level 1 nodes are the items that LoadItemData adds under a group.
                bool isNotDrawing = hit.Node.Level != 1;
                if (isNotDrawing)
                {
                    return;
                }

                if (hit.Node.Tag == null)
                {
                    return;
                }

                // The time is updated only when an item is sent, so ignored clicks do not extend
                // the one-second window.
                m_beforeClickTime = DateTime.Now;
                // The ID is stored before the command text is sent; the trailing newline ends the
                // command input.
                CADInstance.LastCompleteID = hit.Node.Tag.ToString();
                CommandTools.SendCommand(BaseTools.ActiveDocument, "zpc\n");
                #endregion
            }
            BaseTools.SetFocus();
        }

        private void treeData_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }

            // Items load only for a root with no children, so a loaded group is not queried again
            // until RefreshData rebuilds the tree.
            if (e.Node != null && e.Node.GetNodeCount(false) <= 0 && e.Node.Level == 0)
            {
                this.LoadItemData(e.Node);
            }
        }

        private void TypeChanged(object sender, EventArgs e)
        {
            // The cast and Tag read rely on the sender being one of the type menu items, each of
            // which has a Tag.
            ToolStripMenuItem item = (ToolStripMenuItem)sender;

            m_ImageType = item.Tag.ToString();
            // Rebuilding drops every loaded item, so groups are filled under the new filter when
            // next clicked.
            this.RefreshData();
        }
        #endregion
    }
}
