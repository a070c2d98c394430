/*
 * Fills the palette's drawing tree and handles its menus and search box. LoadDrawingNodes builds
 * SQL and DataTable filter conditions from a catalog node and the checked draw-type and draw-style
 * menu items. It reads drawings from the local database or a per-catalog cache and adds one child
 * node per drawing. The menu handlers keep at most one checked item per group in the selected…
 * fields that LoadDrawingNodes reads, then call SearchFiles, LoadRecentDrawings or
 * ClearNestedNodes depending on cbMode. Enter in the search box runs a search and shows lvImage,
 * and clearing the text in mode 1 brings treeData back.
 */
using FSCommon;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ZenleVio.CAD
{
    public partial class ToolPalette : PaletteBase
    {
        /// <summary>
        /// 根据分类及图样类型、图样风格条件，从本地库或缓存取得图样，并载入到树节点下
        /// </summary>
        /// <param name="tn">树节点</param>
        private void LoadDrawingNodes(TreeNode tn)
        {
            #region 初始化变量
            // tn.Name is both the catalog code and the cache key; an empty name adds no catalog
            // condition to the SQL.
            string catalogCode = tn.Name.ToString();//获取该分类编码
            // Tag is cast straight to string, so it must be null or a string; null becomes empty,
            // and the parent condition then matches PARENT_CATALOG_NO = ''.
            string parentCatalogNo = (string)tn.Tag; //上级分类编码
            if (null == parentCatalogNo)
            {
                parentCatalogNo = string.Empty;
            }
            // Both menu selections must be set before nodes load, since their Tags are read here.
            string drawType = selectedDrawTypeItem.Tag.ToString();   //图样类型
            string drawStyle = selectedDrawStyleItem.Tag.ToString();  //图样风格
            string sqlWhere = string.Empty;                //数据库查询条件
            // filter mirrors the type and style parts of sqlWhere but never the catalog part,
            // because it is applied to a cached table that already belongs to one catalog.
            string filter = string.Empty;                  //缓存表筛选条件
            string sqlFrom = string.Empty;
            DataTable dt = null;
            DataRow[] matches = null;
            DataSet ds = null;
            #endregion

            //未选择图样类型且没有分类时，不做查询
            if ("None" == drawType && String.IsNullOrEmpty(catalogCode))
            {
                return;
            }

            #region 初始化查询条件
            // 图样类型归入查询条件
            if (emEntityType.BaseUnKnow.ToString() != drawType)
            {
                // FrameBoard rows pass this condition and the style one below whatever is
                // selected; type X and style Y give " AND (DRAW_TYPE = 'X' OR DRAW_TYPE =
                // 'FrameBoard') AND (DRAW_STYLE = 'Y' OR DRAW_TYPE = 'FrameBoard')".
                sqlWhere += " AND (DRAW_TYPE = '" + EscapeSqlValue(drawType) + "' OR DRAW_TYPE = 'FrameBoard')";
                filter += " AND (DRAW_TYPE = '" + EscapeSqlValue(drawType) + "' OR DRAW_TYPE = 'FrameBoard')";
            }

            // 图样风格归入查询条件
            if (emEntityStyle.None.ToString() != drawStyle)
            {
                sqlWhere += " AND (DRAW_STYLE = '" + EscapeSqlValue(drawStyle) + "' OR DRAW_TYPE = 'FrameBoard')";
                filter += " AND (DRAW_STYLE = '" + EscapeSqlValue(drawStyle) + "' OR DRAW_TYPE = 'FrameBoard')";
            }

            // 分类归入查询条件
            if (!String.IsNullOrEmpty(catalogCode))
            {
                // Matches drawings in this catalog or in any catalog whose parent number equals
                // this node's parent, so drawings of sibling catalogs come back too.
                sqlWhere += " AND (a.CATALOG_ID = '" + EscapeSqlValue(catalogCode) + "' OR b.PARENT_CATALOG_NO = '" + EscapeSqlValue(parentCatalogNo) + "')";
            }
            #endregion

            if (null == drawingCache)
            {
                drawingCache = new Dictionary<string, DataTable>();
            }

            //本地查找是否存在该集合
            if (drawingCache.ContainsKey(catalogCode))
            {
                dt = drawingCache[catalogCode];

                //按本次条件筛选缓存，无匹配时显示缓存的全部图样
                if (!String.IsNullOrEmpty(filter))
                {
                    // "1 = 1" gives the filter, which starts with " AND", a left-hand side. When
                    // nothing matches, dt stays the full cached table.
                    matches = dt.Select("1 = 1" + filter);
                    if (null != matches && 0 != matches.Length)
                    {
                        dt = matches.CopyToDataTable();
                    }
                }
            }
            else
            {
                //查询SQL
                sqlFrom = @"SELECT DRAWING_ID, DRAWING_VERSION, IMG_NAME, DRAW_STYLE, DRAW_TYPE, CODE_PREFIX, D_SEARCHPOLICY_NO, D_SEARCHPOLICY_NAME, ISINVERTEDEMBED, ISFLOORHEIGTH, DISTANCE_DYNAMIC, ISCOPYVIRTICAL, ISNOTDYNAMIC, TITLE from BASE_DRAWING a, BASE_CATALOG b WHERE a.CATALOG_ID = b.CATALOG_ID {0} AND ISCURVER = 'Y' AND a.STATUS = '0' ORDER BY TITLE ASC, IMG_NAME ASC";
                // Every piece of sqlWhere starts with " AND", so it chains onto the join
                // condition; an empty sqlWhere leaves only the join, version and status
                // conditions.
                sqlFrom = String.Format(sqlFrom, sqlWhere);
                ds = FSCommon.AppInstance.localdb.ExecuteSqlQuery(sqlFrom);
                if (null == ds || 0 == ds.Tables.Count || 0 == ds.Tables[0].Rows.Count)
                {
                    // An empty result adds no nodes and caches nothing, so the next call queries
                    // the database again.
                    return;
                }
                dt = ds.Tables[0];

                //无筛选条件时，缓存查询结果
                if (String.IsNullOrEmpty(filter))
                {
                    // Only unfiltered results are cached, so a cached table holds the catalog's
                    // full set and the filter branch above narrows it on later calls.
                    drawingCache.Add(catalogCode, dt);
                }
            }

            #region 载入树节点
            foreach (DataRow row in dt.Rows)
            {
                //图样风格
                string styleName = DBNull.Value == row["DRAW_STYLE"] ? "无" : row["DRAW_STYLE"].ToString();
                // Enum.Parse accepts a member name or numeric text and throws otherwise, so
                // DRAW_STYLE and "无" must parse as emEntityStyle; GetName then turns numeric text
                // into the member name shown in the node.
                emEntityStyle style = (emEntityStyle)Enum.Parse(typeof(emEntityStyle), styleName);
                styleName = Enum.GetName(typeof(emEntityStyle), style);

                //节点名称：有标题取标题，否则取图片名去掉第一段
                string nodeText;
                if (DBNull.Value != row["TITLE"] && 0 < row["TITLE"].ToString().Length)
                {
                    nodeText = row["TITLE"].ToString();
                }
                else
                {
                    nodeText = DBNull.Value == row["IMG_NAME"] ? "无" : row["IMG_NAME"].ToString();
                    // "A_B_C" splits into three parts, the first is dropped and the rest rejoined
                    // as "B_C"; names with one or two parts, such as "A_B", are kept whole.
                    string[] parts = nodeText.Split(new char[] { '_' });
                    if (null != parts && 2 < parts.Length)
                    {
                        nodeText = string.Empty;
                        for (int i = 1; i < parts.Length; i++)
                        {
                            nodeText = nodeText + parts[i] + "_";
                        }
                        if (nodeText.EndsWith("_"))
                        {
                            // The loop leaves an underscore after the last part; this removes it.
                            nodeText = nodeText.Substring(0, nodeText.Length - 1);
                        }
                    }
                }
                // The style name is always appended, so "B_C" with style S becomes "B_C_S".
                nodeText = nodeText + "_" + styleName;

                // The style's numeric value serves as both image index and selected image index.
                TreeNode treeNode = new TreeNode(nodeText, (int)style, (int)style);
                // Name carries DRAWING_ID; Text is only for display.
                treeNode.Name = row["DRAWING_ID"].ToString();
                tn.Nodes.Add(treeNode);
            }
            #endregion
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">条件值</param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubling single quotes escapes values for both the SQL text and the DataTable.Select
            // expression, which share this helper; null becomes empty, so the condition compares
            // with ''.
            return null == value ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// 图例分类菜单项：清空搜索内容，切换自身选中状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CatalogMenuItem_Click(Object sender, EventArgs e)
        {
            // Clearing the text raises tbKey_TextChanged, which in mode 1 can bring treeData back
            // into view.
            tbKey.Text = string.Empty;
            ToolStripMenuItem mSender = ((ToolStripMenuItem)sender);

            //取消之前经过按钮的选中状态
            if (null != selectedCatalogItem
                && selectedCatalogItem != mSender)
            {
                // Only one catalog item stays checked. The previous one is unchecked unless it is the
                // item being clicked.
                selectedCatalogItem.Checked = false;
            }

            //添加为当前经过按钮
            selectedCatalogItem = mSender;

            //自身标志取反
            mSender.Checked = !mSender.Checked;

            // Clicking the checked item again unchecks it, leaving no catalog selected, and recent
            // drawings load instead of a search.
            if (mSender.Checked)
            {
                SearchFiles();
            }
            else
            {
                LoadRecentDrawings();
            }
        }

        #region
        /// <summary>
        /// 单选菜单项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontSizeMenuItem_Click(object sender, System.EventArgs e)
        {
            //点击的是当前选项时不处理
            if (sender.Equals(selectedFontSizeItem))
            {
                // Reclicking the current option returns here, so unlike catalog items a font size
                // option can't be unchecked by clicking it.
                return;
            }

            // The previous option is unchecked before the new one is recorded, so exactly one
            // option stays checked. No option is checked when the font size is not a whole number.
            if (null != selectedFontSizeItem)
                selectedFontSizeItem.Checked = false;

            //记录点击时的菜单选项
            selectedFontSizeItem = ((ToolStripMenuItem)sender);
            selectedFontSizeItem.Checked = true;

            ApplyFontSize();
        }

        /// <summary>
        /// 【图样类型】菜单项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miStyle_Click(Object sender, EventArgs e)
        {
            // 取消之前选项的选中状态
            if (null != selectedDrawTypeItem)
                selectedDrawTypeItem.Checked = false;

            ToolStripMenuItem mSender = ((ToolStripMenuItem)sender);
            // LoadDrawingNodes reads this item's Tag as the draw type, so recording it here
            // changes the conditions of every later node load.
            selectedDrawTypeItem = mSender;
            mSender.Checked = true;

            if (mSender.Checked)
            {
                // In mode 0 the search runs again at once; in other modes ClearNestedNodes is
                // called instead of a search.
                if (0 == cbMode.SelectedIndex)
                {
                    SearchFiles();
                }
                else
                {
                    ClearNestedNodes();
                }
            }
            else if (0 == cbMode.SelectedIndex)
            {
                LoadRecentDrawings();
            }
        }

        /// <summary>
        /// 【图样风格】菜单项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miType_Click(object sender, EventArgs e)
        {
            // 取消之前选项的选中状态
            if (null != selectedDrawStyleItem)
                selectedDrawStyleItem.Checked = false;

            ToolStripMenuItem mSender = ((ToolStripMenuItem)sender);
            // Like miStyle_Click, but records selectedDrawStyleItem, whose Tag LoadDrawingNodes
            // reads as the draw style.
            selectedDrawStyleItem = mSender;
            mSender.Checked = true;

            if (mSender.Checked)
            {
                if (0 == cbMode.SelectedIndex)
                {
                    SearchFiles();
                }
                else
                {
                    ClearNestedNodes();
                }
            }
            else if (0 == cbMode.SelectedIndex)
            {
                LoadRecentDrawings();
            }
        }
        #endregion

        /// <summary>
        /// 搜索框文字发生变化时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbKey_TextChanged(object sender, EventArgs e)
        {
            //搜索框未输入文字且目录树未显示时，显示目录树
            if (0 == tbKey.Text.Length
                && 1 == cbMode.SelectedIndex
                && !treeData.Visible)
            {
                // The tree returns only in mode 1 with empty text; in other modes the current view
                // stays.
                treeData.Visible = true;
                lvImage.Visible = false;
            }
        }

        /// <summary>
        /// 搜索框按键响应
        /// </summary>
        private void tbKey_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter starts a search; other keys just edit the text.
            if (e.KeyCode != Keys.Return)
            {
                return;
            }

            SearchFiles();

            //切换到图形显示区
            treeData.Visible = false;
            // After a search lvImage is shown and treeData hidden in every mode; clearing the text
            // in mode 1 reverses this.
            lvImage.Visible = true;
        }
    }
}
