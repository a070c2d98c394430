using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FSCommon;
using ZenleVio.UserCtrl;

namespace ZenleVio.CAD
{
    public partial class ToolPalette : PaletteBase
    {
        private ToolStripMenuItem selectedItem;
        private ToolStripMenuItem selectedFilterItem;
        private ToolStripMenuItem selectedSortItem;
        private ToolStripMenuItem selectedFontSizeItem;
        private DateTime timestamp;
        private IContainer components;
        private ImageList imageList;
        private TabControl tabControl;
        private TabPage tabPage;
        private ToolStrip toolStrip;
        private ToolStripTextBox txtSearch;
        private ToolStripDropDownButton btnListMode;
        private ToolStripDropDownButton btnFilter;
        private ToolStripMenuItem filterItem1;
        private ToolStripMenuItem filterItem2;
        private ToolStripMenuItem filterItem3;
        private ToolStripMenuItem filterItem4;
        private ToolStripMenuItem filterItem5;
        private ToolStripMenuItem filterItem6;
        private ToolStripMenuItem filterItem7;
        private ToolStripMenuItem filterItem8;
        private ToolStripMenuItem filterItem9;
        private ToolStripMenuItem filterItem10;
        private ToolStripMenuItem filterItem11;
        private ListView lvCommands;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem contextMenuItem;
        private ToolStripDropDownButton btnSort;
        private ToolStripMenuItem sortItem1;
        private ToolStripMenuItem sortItem2;
        private ToolStripMenuItem sortItem3;
        private ToolStripMenuItem sortItem4;
        private ToolStripMenuItem sortItem5;
        private ToolStripMenuItem sortItem6;
        private ToolStripMenuItem sortItem7;
        private ToolStripComboBox cbbViewMode;
        private TreeView tvConfig;
        private ImageList treeImageList;
        private ToolStripDropDownButton btnFontSize;

        public override void RefreshData()
        {
            // Layout is suspended so the panel is not redrawn repeatedly while its content is
            // rebuilt.
            SuspendLayout();
            ResetContent();
            ResumeLayout();
        }

        public override void Init()
        {
            ResetContent();
            // The tool menu is built only for the MechCAD version.
            bool isMechCAD = PaletteCtrl.PalsetCadVer == emCADVer.MechCAD;
            if (isMechCAD)
                LoadToolMenu();
            LoadFontSizeMenu();

            // The saved view mode is used directly as the combo index, so it must lie within the
            // combo's item range.
            cbbViewMode.SelectedIndex = Convert.ToInt32(ConfigHelper.GetUserConfig().ViewMode);

            // Runs after the combo index is set, because it reads that index to choose the list or
            // the tree.
            SwitchViewMode();
        }

        #region 字体大小
        private void LoadFontSizeMenu()
        {
            // Items are added only once, so repeated Init calls do not duplicate the size list.
            if (btnFontSize.DropDownItems.Count > 0)
                return;
            Font font = Font;
            ToolStripMenuItem item = null;
            // Offers sizes 6 through 27; the upper bound is exclusive.
            for (int size = 6; size < 28; size++)
            {
                item = new ToolStripMenuItem();
                item.Text = size.ToString();
                // Matching is by text, so only a whole-number current size such as 9 checks an
                // item; a size like 9.75 checks nothing and leaves the font unchanged.
                if (string.Equals(item.Text, font.Size.ToString()))
                {
                    item.Checked = true;
                    selectedFontSizeItem = item;
                }
                item.Click += FontSizeItem_Click;
                btnFontSize.DropDownItems.Add(item);
            }
            ApplyFontSize();
        }

        private void ApplyFontSize()
        {
            if (selectedFontSizeItem == null)
                return;
            string text = selectedFontSizeItem.Text;
            float size = float.Parse(text);
            Font font = CreateFont(size);
            PaletteCtrl.PaletteFont = font;
            tvConfig.Font = font;
            txtSearch.Font = font;
            cbbViewMode.Font = font;
            // Row height is measured from the first node's text, so with an empty tree only the
            // fonts change.
            if (tvConfig.Nodes.Count == 0)
                return;
            double height = CoorHelper.GetTextHeight(font, CoorHelper.GetGraphics(tvConfig), tvConfig.Nodes[0].Text);
            // Row height is the measured text height plus 7 pixels of padding; for example, 14.6
            // rounds to 15, giving 22.
            tvConfig.ItemHeight = Convert.ToInt32(height) + 7;

            // The tool panel's composed view is refreshed too, so both views use the same size.
            PalettePanel panel = PaletteCtrl.GetPalettePanel(emPaletteType.Tool);
            if (panel == null)
                return;
            ((ComposePalette)panel.Comp).RefreshFont();
        }
        #endregion

        public override void Close()
        {
            ResetContent();
        }

        public override void Clear()
        {
        }

        #region 配置树
        private void ClearNestedNodes()
        {
            if (tvConfig.Nodes.Count == 0)
                return;
            foreach (TreeNode node in tvConfig.Nodes)
            {
                if (node.Nodes.Count == 0)
                    continue;
                foreach (TreeNode child in node.Nodes)
                {
                    // Descends a further level only when the first child carries image index 10;
                    // otherwise the child's own branch is cleared, keeping the top two levels.
                    if (child.Nodes.Count > 0 && child.Nodes[0].ImageIndex == 10)
                    {
                        foreach (TreeNode grandChild in child.Nodes)
                        {
                            // Same test one level deeper, so at most four levels are kept and only
                            // the fifth level is removed.
                            if (grandChild.Nodes.Count > 0 && grandChild.Nodes[0].ImageIndex == 10)
                            {
                                foreach (TreeNode leaf in grandChild.Nodes)
                                    leaf.Nodes.Clear();
                            }
                            else
                                grandChild.Nodes.Clear();
                        }
                    }
                    else
                        child.Nodes.Clear();
                }
            }
        }
        #endregion

        private void SwitchViewMode()
        {
            // The search text is cleared on every switch, so a filter from the other view is not
            // carried over.
            txtSearch.Text = string.Empty;
            // Index 0 shows the flat command list; any other index shows the tree.
            if (cbbViewMode.SelectedIndex == 0)
            {
                tvConfig.Nodes.Clear();
                lvCommands.Items.Clear();
                tvConfig.Visible = false;
                lvCommands.Visible = true;
                btnListMode.Visible = true;
                // Click handlers for the list-mode items are bound only when the list view is
                // active.
                ToolStripHelper.BindClick(btnListMode.DropDownItems, ListModeItem_Click);
                LoadCommandList();
            }
            else
            {
                lvCommands.Items.Clear();
                tvConfig.Nodes.Clear();
                tvConfig.Visible = true;
                lvCommands.Visible = false;
                btnListMode.Visible = false;
                tvConfig.Refresh();
            }
            // Each view switch resets the filter to its first item and the sort to its second.
            ResetMenuSelection();
        }

        #region 刷新工具菜单
        private void LoadToolMenu()
        {
            ConfigItem usercfg = (ConfigItem)ConfigHelper.GetUserConfig();
            // Settings with no command groups produce no tool menu.
            if (usercfg == null || usercfg.CmdGroups == null || usercfg.CmdGroups.Count == 0)
                return;
            List<NavGroup> navGroups = new List<NavGroup>();
            foreach (var item in usercfg.CmdGroups)
            {
                var grp = new NavGroup();
                grp.GroupName = item.GroupName;
                grp.IsExpanded = item.IsExpanded;
                grp.Items = new List<NavItem>();
                // Commands join a group by exact group-name match; a group with no commands still
                // gets an empty item list.
                var items = usercfg.Cmds.Where(ite => ite.GroupName == item.GroupName);
                if (items != null && items.Count() > 0)
                {
                    foreach (var itemcmd in items)
                    {
                        NavItem navItem = new NavItem();
                        navItem.Name = itemcmd.Text;
                        navItem.CmdName = itemcmd.CmdName;
                        navItem.ToolTip = itemcmd.Desc;
                        navItem.Image = ImageHelper.GetImage(itemcmd.Icon);
                        navItem.LargeImage = ImageHelper.GetImage(itemcmd.Icon, true);
                        navItem.IsBtn = itemcmd.IsBtn;
                        grp.Items.Add(navItem);
                    }
                }
                navGroups.Add(grp);
            }
        }
        #endregion

        private void ResetMenuSelection()
        {
            // Unchecks the previous choice first, so only one filter and one sort item stay
            // checked.
            if (selectedFilterItem != null)
                selectedFilterItem.Checked = false;
            selectedFilterItem = filterItem1;
            filterItem1.Checked = true;

            if (selectedSortItem != null)
                selectedSortItem.Checked = false;
            selectedSortItem = sortItem2;
            sortItem2.Checked = true;
        }
    }
}
