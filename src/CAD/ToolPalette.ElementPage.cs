/*
 * Builds and runs the element tab of the tool palette. The tab holds a category tree, a function
 * combo box with its own drop-down menu, a frequent-catalog button, a link toggle, a catalog tree
 * and a history list. InitElementPage creates the controls. BuildGroupElec fills the category tree
 * and keeps its leaf nodes in fields, which GetCategoryNode hands back for each element category.
 * InitFunction loads the shared command tables, fills the function list, restores the last
 * selection and hooks the menu. Clicks are resolved through UICatalog by _catalogPrefix plus the
 * item Tag, and UpdateCatalog and RefreshFont walk the same menus to select items or reapply fonts
 * and captions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using FSCommon;
using FSConfig;
using System.Data;
using ZenleVio.UserCtrl;
using CZStudio.CommonLibrary.DataBaseService;
using FSCommon.DB;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 工具选项板类
    /// 2020-02-08
    /// </summary>
    public partial class ToolPalette : PaletteBase
    {
        #region 控件

        #region 电气系统

        /// <summary>
        /// Leaf nodes of the category tree, one per tagged subgroup. They stay null until
        /// BuildGroupElec runs, and GetCategoryNode returns them by element category.
        /// </summary>
        TreeNode m_nodeHiAirPressureSys;
        TreeNode m_nodeAirPressureSys;
        TreeNode m_nodeLowAirPressureSys;
        TreeNode m_nodeCommSys;
        TreeNode m_nodeNetSys;
        TreeNode m_nodeContrl;
        TreeNode m_nodeInstrum;

        #endregion

        /// <summary>
        /// 元件分类树
        /// </summary>
        TreeView treeCategory;

        /// <summary>
        /// 功能列表（下拉菜单为MnuUI）
        /// </summary>
        DashComboBox CmbDash;

        /// <summary>
        /// 功能菜单
        /// </summary>
        DropDownMenu MnuUI;

        /// <summary>
        /// 常用目录菜单
        /// </summary>
        ToolStripDropDownButton ctFrequent;

        /// <summary>
        /// 图库目录树
        /// </summary>
        TreeView treeCatalog;

        /// <summary>
        /// 是否已按目录选中功能
        /// </summary>
        ToolStripButton ChkBand;

        /// <summary>
        /// 历史目录列表（Tag为目录编号）
        /// </summary>
        ListView History;

        /// <summary>
        /// 生成元件页的控件，元件页加在图例页之后
        /// </summary>
        void InitElementPage()
        {
            // Every control used later by BuildGroupElec, InitFunction, InitCatalog and
            // RefreshFont is created here, so this must run before any of them.
            treeCategory = new TreeView();
            treeCategory.Dock = DockStyle.Top;
            treeCategory.Height = 180;
            treeCategory.ImageList = imageListTree;
            CmbDash = new DashComboBox();
            CmbDash.DropDownStyle = ComboBoxStyle.DropDownList;
            // MnuUI is taken from the combo box itself. OnClickDashItem, GetSelectedMode and the
            // drop-down handler in InitMenu all work on this menu.
            MnuUI = CmbDash.Menu;
            ctFrequent = new ToolStripDropDownButton("常用");
            ChkBand = new ToolStripButton("联动");
            ChkBand.CheckOnClick = true;
            // A ToolStrip docks to the top by default, so the function combo, the frequent button
            // and the link toggle form a bar above the trees.
            ToolStrip strip = new ToolStrip(CmbDash, ctFrequent, ChkBand);
            treeCatalog = new TreeView();
            treeCatalog.Dock = DockStyle.Fill;
            treeCatalog.ImageList = imageListTree;
            History = new ListView();
            History.Dock = DockStyle.Bottom;
            History.Height = 100;
            History.View = View.List;
            TabPage page = new TabPage("元件");
            // WinForms lays out docked controls starting with the one added last. The strip and
            // treeCategory take the top, History takes the bottom, and treeCatalog, added first,
            // fills whatever space remains.
            page.Controls.Add(treeCatalog);
            page.Controls.Add(History);
            page.Controls.Add(treeCategory);
            page.Controls.Add(strip);
            tabControl1.TabPages.Add(page);
        }

        #endregion

        #region 变量

        #region 常变量

        /// <summary>
        /// Static, so every ToolPalette instance shares the same command tables. InitDash reads
        /// each table's rows through the columns name, no and help.
        /// </summary>
        static Dictionary<string, DataTable> m_tblCmd = null;

        #endregion

        /// <summary>
        /// 目录编号的前缀（按它查界面目录）
        /// </summary>
        string _catalogPrefix = string.Empty;

        /// <summary>
        /// 最近选中功能时功能列表的下标
        /// </summary>
        int lastFunctionIndex = 0;

        /// <summary>
        /// 选中的功能（功能菜单项的Tag）
        /// </summary>
        int m_nImgMode = 0;

        #region 静态变量

        #endregion

        #endregion

        #region 初始化方法

        /// <summary>
        /// 初始化命令列表
        /// </summary>
        void InitCommand()
        {
            // The tables are fetched again on each InitFunction call, replacing whatever the
            // previous call loaded.
            m_tblCmd = DBHandler.CreateDB().DBCommand;
        }

        #region 分组

        #region 电气分组

        /// <summary>
        /// 构建分组电气
        /// </summary>
        private void BuildGroupElec()
        {
            // Each top-level group gets the NavE icon, and its children get the Node icon.
            // Children kept in fields carry a CtrlCategories Tag.
            TreeNode node;
            //低压气源系统
            node = new TreeNode(ResStr.strNode_LowAir);
            node.SelectedImageIndex = ResStr.nImgIndex_NavE;
            node.ImageIndex = ResStr.nImgIndex_NavE;
            treeCategory.Nodes.Add(node);

            m_nodeLowAirPressureSys = new TreeNode(ResStr.strNode_Low_Subs);
            m_nodeLowAirPressureSys.SelectedImageIndex = ResStr.nImgIndex_Node;
            m_nodeLowAirPressureSys.ImageIndex = ResStr.nImgIndex_Node;
            m_nodeLowAirPressureSys.Tag = CtrlCategories.LowAirPressureSys;
            node.Nodes.Add(m_nodeLowAirPressureSys);

            //普通气源系统
            node = new TreeNode(ResStr.strNode_Air);
            node.SelectedImageIndex = ResStr.nImgIndex_NavE;
            node.ImageIndex = ResStr.nImgIndex_NavE;
            treeCategory.Nodes.Add(node);

            m_nodeAirPressureSys = new TreeNode(ResStr.strNode_Sub);
            m_nodeAirPressureSys.SelectedImageIndex = ResStr.nImgIndex_Node;
            m_nodeAirPressureSys.ImageIndex = ResStr.nImgIndex_Node;
            m_nodeAirPressureSys.Tag = CtrlCategories.AirPressureSys;
            node.Nodes.Add(m_nodeAirPressureSys);

            //高压气源系统
            node = new TreeNode(ResStr.strNode_High_Air);
            node.SelectedImageIndex = ResStr.nImgIndex_NavE;
            node.ImageIndex = ResStr.nImgIndex_NavE;
            treeCategory.Nodes.Add(node);

            m_nodeHiAirPressureSys = new TreeNode(ResStr.strNode_High_Air_Subs);
            m_nodeHiAirPressureSys.SelectedImageIndex = ResStr.nImgIndex_Node;
            m_nodeHiAirPressureSys.ImageIndex = ResStr.nImgIndex_Node;
            m_nodeHiAirPressureSys.Tag = CtrlCategories.HiAirPressureSys;
            node.Nodes.Add(m_nodeHiAirPressureSys);
            //通讯系统
            node = new TreeNode(ResStr.strNode_Comm);
            node.SelectedImageIndex = ResStr.nImgIndex_NavE;
            node.ImageIndex = ResStr.nImgIndex_NavE;
            treeCategory.Nodes.Add(node);

            m_nodeCommSys = new TreeNode(ResStr.strNode_CommSys);
            m_nodeCommSys.SelectedImageIndex = ResStr.nImgIndex_Node;
            m_nodeCommSys.ImageIndex = ResStr.nImgIndex_Node;
            m_nodeCommSys.Tag = CtrlCategories.CommSys;
            node.Nodes.Add(m_nodeCommSys);

            // The communications group has two children. This second one is tagged CommSys2 and is
            // returned for emElementCategory.CommSys2.
            m_nodeNetSys = new TreeNode(ResStr.strNode_NetSys);
            m_nodeNetSys.SelectedImageIndex = ResStr.nImgIndex_Node;
            m_nodeNetSys.ImageIndex = ResStr.nImgIndex_Node;
            m_nodeNetSys.Tag = CtrlCategories.CommSys2;
            node.Nodes.Add(m_nodeNetSys);

            //控制元件
            node = new TreeNode(ResStr.strNode_CtrlElec);
            node.SelectedImageIndex = ResStr.nImgIndex_NavE;
            node.ImageIndex = ResStr.nImgIndex_NavE;
            treeCategory.Nodes.Add(node);

            m_nodeContrl = new TreeNode(ResStr.strNode_SubCtrl);
            m_nodeContrl.SelectedImageIndex = ResStr.nImgIndex_Node;
            m_nodeContrl.ImageIndex = ResStr.nImgIndex_Node;
            m_nodeContrl.Tag = CtrlCategories.Contrl;
            node.Nodes.Add(m_nodeContrl);

            //检测控制元件
            node = new TreeNode(ResStr.strNode_InstruEle );
            node.SelectedImageIndex = ResStr.nImgIndex_NavE;
            node.ImageIndex = ResStr.nImgIndex_NavE;
            treeCategory.Nodes.Add(node);


            m_nodeInstrum = new TreeNode(ResStr.strNode_Instruments);
            m_nodeInstrum.SelectedImageIndex = ResStr.nImgIndex_Node;
            m_nodeInstrum.ImageIndex = ResStr.nImgIndex_Node;
            m_nodeInstrum.Tag = CtrlCategories.Instrum;
            node.Nodes.Add(m_nodeInstrum);


            //绘图元件
            node = new TreeNode(ResStr.strNode_DwEle);
            node.SelectedImageIndex = ResStr.nImgIndex_NavE;
            node.ImageIndex = ResStr.nImgIndex_NavE;
            treeCategory.Nodes.Add(node);

            //管道绘制系统
            TreeNode subnode;
            // The two drawing-element children have no Tag and are not kept in fields, so
            // GetCategoryNode never returns them.
            subnode = new TreeNode(ResStr.strStat_DrawPipe);
            subnode.SelectedImageIndex = ResStr.nImgIndex_Node;
            subnode.ImageIndex = ResStr.nImgIndex_Node;
            node.Nodes.Add(subnode);
            //设备图形系统
            subnode = new TreeNode(ResStr.strStat_DrawDeviceSys);
            subnode.SelectedImageIndex = ResStr.nImgIndex_Node;
            subnode.ImageIndex = ResStr.nImgIndex_Node;
            node.Nodes.Add(subnode);
        }

        /// <summary>
        /// 获取电气归属类别
        /// </summary>
        public TreeNode GetCategoryNode(emElementCategory eleType)
        {
            // The low-pressure node is the starting value, so a category with no case falls back
            // to it. Before BuildGroupElec has run, every case yields null.
            var categoryNode = m_nodeLowAirPressureSys;
            switch (eleType)
            {
                case emElementCategory.LowAirPressureSys:
                    categoryNode = m_nodeLowAirPressureSys;
                    break;
                case emElementCategory.AirPressureSys:
                    categoryNode = m_nodeAirPressureSys;
                    break;
                case emElementCategory.HiAirPressureSys:
                    categoryNode = m_nodeHiAirPressureSys;
                    break;
                case emElementCategory.Contrl:
                    categoryNode = m_nodeContrl;
                    break;
                case emElementCategory.Instrum:
                    categoryNode = m_nodeInstrum;
                    break;
                case emElementCategory.CommSys:
                    categoryNode = m_nodeCommSys;
                    break;
                case emElementCategory.CommSys2:
                    categoryNode = m_nodeNetSys;
                    break;
                default:
                    break;
            }
            return categoryNode;
        }
        #endregion

        #region 功能分组

        private void InitFunction()
        {
            // The command tables must be loaded first, because both the early exit and InitDash
            // read m_tblCmd.
            InitCommand();

            // With no command tables the method stops here. The combo box stays unfilled, the
            // selection is not restored, and InitMenu never attaches the drop-down handler.
            if (null == m_tblCmd || m_tblCmd.Count == 0) return;

            // The list is filled before InitSearch because InitSearch bounds lastFunctionIndex by
            // the number of items.
            UpdateFunction();

            //初始化选择
            InitSearch();

            //初始化工具选项板菜单
            InitMenu();
        }

        /// <summary>
        /// Returns the Tag, as an integer, of the first checked top-level item in MnuUI, or 0 when
        /// none is checked. If the combo's current text matches a command table name, the selection
        /// is first reset to index 0.
        /// </summary>
        public int GetSelectedMode()
        {
            string strName = Convert.ToString(CmbDash.SelectedItem);
            if (m_tblCmd.ContainsKey(strName))
            {
                CmbDash.SelectedIndex = 0;
            }

            foreach (ToolStripItem item in MnuUI.DropDownItems)
            {
                if (item is ToolStripMenuItem)
                {
                    var mnuItem = (ToolStripMenuItem)item;
                    if (mnuItem.Checked)
                    {
                        return Convert.ToInt32(mnuItem.Tag);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 从菜单更新
        /// </summary>
        public void UpdateFunction()
        {
            //Get Mode;
            int mode = GetSelectedMode();
            // The index is saved before the list is cleared and rebuilt. It is put back only if it
            // still fits, so index 5 with only 4 new items leaves the selection as the rebuild
            // left it.
            int index = CmbDash.SelectedIndex;
            CmbDash.DropDownItems.Clear();
            // Frequent catalog entries go in first and command items after them, so list indexes
            // count the frequent entries first.
            InitFrequent(CmbDash, OnClickDashItem);
            InitDash(CmbDash, OnClickDashItem, mode);

            if (index < CmbDash.DropDownItems.Count)
            {
                CmbDash.SelectedIndex = index;
            }
        }

        #endregion

        #region 菜单

        /// <summary>
        /// Acts only when the sender is a ToolStripItem whose prefixed Tag resolves to a navigation
        /// item. If not, nothing changes, not even lastFunctionIndex.
        /// </summary>
        private void OnClickDashItem(object sender, EventArgs e)
        {
            if (!(sender is ToolStripItem)) return;

            var item = (ToolStripItem)sender;

            string strCatalog = Convert.ToString(item.Tag);

            var command = UICatalog.GetNavItem(_catalogPrefix + strCatalog);

            if (null == command) return;

            // The index is recorded here so that InitSearch can restore it on the next
            // InitFunction call.
            lastFunctionIndex = CmbDash.SelectedIndex;

            if (item is ToolStripMenuItem)
            {
                var mnuItem = (ToolStripMenuItem)item;
                // The menu item's Tag is the image/display mode. It is also what GetSelectedMode reads
                // back later.
                m_nImgMode = Convert.ToInt32(mnuItem.Tag);
                mnuItem.Checked = true;
                // Only top-level items of MnuUI are unchecked, which keeps exactly one checked
                // item at that level for GetSelectedMode. Items in nested submenus or in
                // ctFrequent are left untouched.
                foreach (ToolStripItem cntItem in MnuUI.DropDownItems)
                {
                    if (cntItem is ToolStripMenuItem && cntItem != item)
                    {
                        ((ToolStripMenuItem)cntItem).Checked = false;
                    }
                }


                // The menu reopens just under the combo box, at offset (1, combo height) from its
                // control, the same spot used by the drop-down handler in InitMenu.
                MnuUI.Show(CmbDash.Control, new System.Drawing.Point(1, CmbDash.Height));
            }
        }

        #endregion

        #region 功能

        /// <summary>
        /// Holds the catalog number without _catalogPrefix; only the CatalogNo getter adds the
        /// prefix.
        /// </summary>
        string _strCatalog = string.Empty;
        private string CatalogNo
        {
            get
            {
                // The getter adds _catalogPrefix, but the setter stores the value without it.
                // Assigning the getter's result back would add the prefix twice.
                return _catalogPrefix + _strCatalog;
            }
            set
            {
                _strCatalog = value;
            }
        }

        /// <summary>
        /// Fills ctFrequent's drop-down with the same catalog menu and click handler that the combo
        /// box uses, so a click on either one goes through OnClickDashItem.
        /// </summary>
        public void InitFrequent()
        {
            FSCommon.UIUtilities.InitCatalogMenu(ctFrequent.DropDownItems, OnClickDashItem);
        }

        /// <summary>
        /// 常用目录加入功能列表
        /// </summary>
        void InitFrequent(DashComboBox cmb, EventHandler h)
        {
            FSCommon.UIUtilities.InitCatalogMenu(cmb.DropDownItems, h);
        }

        /// <summary>
        /// 命令表中的功能加入功能列表：Tag为命令编号，编号为mode的功能打勾
        /// </summary>
        void InitDash(DashComboBox cmb, EventHandler h, int mode)
        {
            // Every row of every table becomes one flat menu item, in dictionary and row order.
            // Only items whose numeric "no" equals mode are checked; for example, mode 3 checks
            // the row whose no is "3".
            foreach (DataTable dt in m_tblCmd.Values)
            {
                foreach (DataRow row in dt.Rows)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(row["name"].ToString());
                    item.Tag = row["no"].ToString();
                    item.ToolTipText = row["help"].ToString();
                    item.Checked = Convert.ToInt32(item.Tag) == mode;
                    item.Click += h;
                    cmb.DropDownItems.Add(item);
                }
            }
        }

        /// <summary>
        /// 初始化选择：功能列表选中最近选中功能时的项
        /// </summary>
        void InitSearch()
        {
            // lastFunctionIndex starts at 0, so the first call selects the first entry. An empty
            // list leaves nothing selected.
            if (lastFunctionIndex < CmbDash.DropDownItems.Count)
            {
                CmbDash.SelectedIndex = lastFunctionIndex;
            }
        }

        /// <summary>
        /// 初始化工具选项板菜单：功能列表下拉时在其下方弹出功能菜单
        /// </summary>
        void InitMenu()
        {
            // Opening the combo's drop-down shows MnuUI just below the combo box, at x 1 and y
            // equal to its height.
            CmbDash.DropDown += (s, e) => MnuUI.Show(CmbDash.Control, new System.Drawing.Point(1, CmbDash.Height));
        }

        /// <summary>
        /// 选中功能项：按单击该项处理
        /// </summary>
        void SelectTool(ToolStripMenuItem item, EventHandler h)
        {
            // The handler is called directly with the item as sender, so a programmatic selection
            // goes through the same path as a user click, including reopening MnuUI.
            h(item, EventArgs.Empty);
        }

        /// <summary>
        /// 初始列表框
        /// </summary>
        void InitFunctionList(DashComboBox cmb, int mode)
        {
            // Clears the list, then adds frequent and command items in the same order as
            // UpdateFunction, but without saving or restoring the selection.
            cmb.DropDownItems.Clear();
            InitFrequent(CmbDash, OnClickDashItem);
            InitDash(cmb, OnClickDashItem, mode);
        }

        /// <summary>
        /// 初始图库目录
        /// </summary>
        void InitCatalog()
        {
            treeCatalog.Nodes.Clear();
            //树不要这个高度就有bug
            treeCatalog.ItemHeight = Convert.ToInt16(MeasureTextHeight(treeCatalog, treeCatalog.Width, ResStr.strAir));
            FSCommon.UIUtilities.InitCatalogTree(treeCatalog);
        }

        /// <summary>
        /// 按控件字体计算文字高度
        /// </summary>
        double MeasureTextHeight(Control ctl, int width, string text)
        {
            // Measures with the control's current font, so a font change needs another measurement
            // to take effect.
            return CADUtilities.MeasureTextHeight(ctl.Font, width, text);
        }

        #endregion

        #endregion

        #endregion

        #region 方法

        /// <summary>
        /// 获取ToolPalette
        /// </summary>
        public ToolPalette GetPalette(emPaletteType paletteType)
        {
            // The null-conditional operator returns null when PaletteTools finds no palette. A
            // PaletteObj of another type makes the cast throw InvalidCastException.
            return (ToolPalette)PaletteTools.GetPalette(paletteType)?.PaletteObj;
        }

        /// <summary>
        /// 获取ToolPalette
        /// </summary>
        public ToolPalette GetPalette(PalettePanel palettePanel)
        {
            // No null check is made, so palettePanel must not be null.
            return (ToolPalette)palettePanel.PaletteObj;
        }

        /// <summary>
        /// 更新目录(要切换)
        /// </summary>
        public void UpdateCatalog(String strNo)
        {
            // Frequent entries are searched first, stopping at the first separator. A match
            // selects the item, turns the link toggle on and returns without searching the combo
            // box.
            for (int i = 0; i < ctFrequent.DropDownItems.Count; i++)
            {
                if (ctFrequent.DropDownItems[i] is ToolStripSeparator) break;
                if (ctFrequent.DropDownItems[i].Tag.ToString() == strNo)
                {
                    SelectTool((ToolStripMenuItem)ctFrequent.DropDownItems[i], OnClickDashItem);
                    ChkBand.Checked = true;
                    return;
                }
            }

            // Next come the combo box items. An item with an empty Tag is treated as a submenu and
            // searched recursively, and the first top-level match ends the loop.
            foreach (ToolStripItem dashItem in CmbDash.DropDownItems)
            {
                var item = dashItem as ToolStripMenuItem;
                if (null == item) continue;

                if (null == item.Tag || String.IsNullOrEmpty(item.Tag.ToString()))
                {
                  RecurseMenuDropDownItem(item, strNo);
                }
                else if (item.Tag.ToString() == strNo)
                {
                    SelectTool(item, OnClickDashItem);
                    ChkBand.Checked = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 根据catalogNo,从菜单中选择对应项
        /// </summary>
        void RecurseMenuDropDownItem(ToolStripMenuItem menu, String strNo)
        {
            // Searches depth-first through submenus. The break only ends the current level, so the
            // caller's loop goes on after a nested match.
            foreach (ToolStripItem subItem in menu.DropDownItems)
            {
                var item = subItem as ToolStripMenuItem;
                if (null == item) continue;

                if (null == item.Tag || String.IsNullOrEmpty(item.Tag.ToString()))
                {
                    RecurseMenuDropDownItem(item, strNo);
                }
                else if (item.Tag.ToString() == strNo)
                {
                    SelectTool(item, OnClickDashItem);
                    ChkBand.Checked = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public override void RefreshFont()
        {
            // Frequent captions are refreshed only above the first separator, mirroring the search
            // in UpdateCatalog.
            for (int i = 0; i < ctFrequent.DropDownItems.Count; i++)
            {
                if (ctFrequent.DropDownItems[i] is ToolStripSeparator) break;
                // Captions are looked up again by the prefixed catalog number, so a change of
                // language or prefix shows up here.
                ctFrequent.DropDownItems[i].Text = UICatalog.GetCatalogName(_catalogPrefix + ctFrequent.DropDownItems[i].Tag.ToString());
            }

            foreach (ToolStripItem dashItem in CmbDash.DropDownItems)
            {
                var item = dashItem as ToolStripMenuItem;
                if (null == item) continue;

                // Each top-level item takes the combo box's font. RecurseMenuItemFont then handles
                // its children and its caption.
                if (CmbDash.Font != item.Font)
                {
                    item.Font = CmbDash.Font;
                }
                RecurseMenuItemFont(item);
            }

            // History captions are looked up again from each item's Tag, which holds the
            // unprefixed catalog number.
            for (int i = 0; i < History.Items.Count; i++)
            {
                History.Items[i].Text = UICatalog.GetCatalogName(_catalogPrefix + History.Items[i].Tag.ToString());
            }
        }

        /// <summary>
        /// Children take the combo box font. Children with an empty Tag are treated as submenus and
        /// recursed into, while the rest get their caption from UICatalog. Last, the menu's own
        /// caption is replaced if it has a Tag.
        /// </summary>
        void RecurseMenuItemFont(ToolStripMenuItem menu )
        {
            if ( menu.DropDownItems.Count > 0 )
            {

                foreach (ToolStripMenuItem item in menu.DropDownItems)
                {
                    if (CmbDash.Font != item.Font)
                    {
                        item.Font = CmbDash.Font;
                    }

                    if (String.IsNullOrEmpty(Convert.ToString(item.Tag) ))
                      RecurseMenuItemFont(item);
                    else
                        item.Text = UICatalog.GetCatalogName(_catalogPrefix + item.Tag.ToString());
                }
            }

            // A menu with an empty Tag is only a grouping node, so its text is left as it is.
            if (String.IsNullOrEmpty(Convert.ToString(menu.Tag) ))
            {
                return;
            }

            menu.Text = UICatalog.GetCatalogName(_catalogPrefix + menu.Tag.ToString());
        }

        #endregion
    }
}
