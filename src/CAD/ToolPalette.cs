/*
 * Drives a CAD palette that shows drawings either as an image list or as a category tree, chosen
 * by the mode combo box whose index is stored in bar.dat. Init runs its steps in a fixed order:
 * reset the category menu and cache, add a command tab (MechCAD only), fill the font-size menu,
 * restore the saved mode, switch view, then reload the tree that the switch cleared. A font-size
 * choice flows through ApplyFontSize into the shared palette font, this palette's controls and the
 * compose palette. Init, RefreshData and Close all share ResetContent, so each drops cached
 * drawings and the current category choice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FSCommon;
using Newtonsoft.Json.Linq;
using ZenleVio.UserCtrl;

namespace ZenleVio.CAD
{
    public partial class ToolPalette : PaletteBase
    {
        /// <summary>
        /// Category menu item last chosen; reset to null in ResetContent because the menu items it
        /// pointed to are rebuilt there.
        /// </summary>
        private ToolStripMenuItem selectedCatalogItem;
        private ToolStripMenuItem selectedDrawTypeItem;
        private ToolStripMenuItem selectedDrawStyleItem;
        /// <summary>
        /// Checked font-size item; stays null when the panel font size matches no whole-number
        /// entry from 6 to 27, and then ApplyFontSize changes nothing.
        /// </summary>
        private ToolStripMenuItem selectedFontSizeItem;
        private DateTime timestamp;
        private IContainer components;
        private ImageList imageList1;
        private TabControl tabControl1;
        private TabPage tabPage2;
        private ToolStrip toolStrip1;
        private ToolStripTextBox tbKey;
        private ToolStripDropDownButton tsMenuCatalog;
        private ToolStripDropDownButton tsMenuStyle;
        private ToolStripMenuItem miNone;
        private ToolStripMenuItem miTitle;
        private ToolStripMenuItem miFrameBoard;
        private ToolStripMenuItem miFloorLine;
        private ToolStripMenuItem miProjName;
        private ToolStripMenuItem miCustomerName;
        private ToolStripMenuItem miAuthor;
        private ToolStripMenuItem miChecker;
        private ToolStripMenuItem miDevice;
        private ToolStripMenuItem miCode;
        private ToolStripMenuItem miRemark;
        private ListView lvImage;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem menuDelete;
        private ToolStripDropDownButton tsMenuType;
        private ToolStripMenuItem miTypeNone;
        private ToolStripMenuItem miTypeV;
        private ToolStripMenuItem miTypeF;
        private ToolStripMenuItem miTypeL;
        private ToolStripMenuItem miTypeR;
        private ToolStripMenuItem miTypeB;
        private ToolStripMenuItem miTypeHole;
        private ToolStripComboBox cbMode;
        private TreeView treeData;
        private ImageList imageListTree;
        private ToolStripDropDownButton btnFont;

        /// <summary>
        /// 按分类编码缓存的图样表（树形样式载入分类下的图样时使用）
        /// </summary>
        private Dictionary<string, DataTable> drawingCache;

        /// <summary>
        /// 工具页的命令分组导航栏（MechCAD版本载入工具菜单时建立）
        /// </summary>
        private NavBar navBar;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ToolPalette()
        {
            InitializeComponent();
            InitElementPage();
        }

        public override void RefreshData()
        {
            // Layout is suspended so that clearing and refilling the menu and tree do not relayout
            // the palette once per item.
            SuspendLayout();
            ResetContent();
            ResumeLayout();
        }

        public override void Init()
        {
            ResetContent();
            // Only the MechCAD version gets the tool tab with command groups; other versions skip
            // it.
            bool isMechCAD = BaseTools.CADVersion == emCADVer.MechCAD;
            if (isMechCAD)
                LoadToolMenu();
            LoadFontSizeMenu();

            // The stored SelImgMode value becomes the combo index: 0 is the image list, 1 is the
            // tree.
            cbMode.SelectedIndex = Convert.ToInt32(ConfigHelper.Config.Settings.SelImgMode);

            SwitchViewMode();
            // 切换样式清空了目录树，树形样式时重新载入
            RefreshView();

            // The category tree is built first, so GetCategoryNode has nodes to return even if
            // InitFunction exits early.
            BuildGroupElec();

            //初始化常用列表
            InitFrequent();

            //初始化功能分类
            InitFunction();

            History.Font = FontHandler.GetFont(History);

            //初始化目录树
            InitCatalog();
        }

        /// <summary>
        /// 重建面板内容：清空图样缓存，重建图例分类菜单，树形样式时重新载入目录树
        /// </summary>
        private void ResetContent()
        {
            // The whole cache is dropped, so tables loaded before the reset are not reused.
            drawingCache = null;
            selectedCatalogItem = null;
            tsMenuCatalog.DropDownItems.Clear();
            // Items are recreated from scratch, with CatalogMenuItem_Click attached to each new
            // item.
            UIUtilities.InitCatalogMenu(tsMenuCatalog.DropDownItems, CatalogMenuItem_Click);
            RefreshView();
        }

        /// <summary>
        /// 树形样式时按图例分类重新载入目录树
        /// </summary>
        private void RefreshView()
        {
            // Only the tree style (index 1) has a tree to reload; in image-list style the tree is
            // hidden and left as it is.
            if (cbMode.SelectedIndex != 1)
            {
                return;
            }
            treeData.Nodes.Clear();
            UIUtilities.InitCatalogTree(treeData);
        }

        /// <summary>
        /// 保存图例面板的显示样式（bar.dat中Settings的SelImgMode），下次打开时沿用；未改变时不写
        /// </summary>
        private void SaveSelectedIndex(Setting settings, int index)
        {
            // An unchanged index returns early, so the file is not rewritten for nothing.
            if (settings.SelImgMode == index)
                return;
            settings.SelImgMode = index;
            // Plain concatenation, so the DLL path must already end with a directory separator.
            string path = Utilities.GetDllPath() + "Resources\\Config\\bar.dat";
            // The whole file is parsed and written back with only Settings.SelImgMode changed; the
            // in-memory setting is updated before the write.
            JObject json = JObject.Parse(Utilities.ReadFile(path));
            json["Settings"]["SelImgMode"] = index;
            File.WriteAllText(path, json.ToString());
        }

        #region 字体大小
        private void LoadFontSizeMenu()
        {
            // The menu is built once; later calls keep the existing items and checked size and do
            // not reapply the font.
            if (btnFont.DropDownItems.Count > 0)
                return;
            Font font = Font;
            ToolStripMenuItem item = null;
            // Sizes 6 through 27 inclusive, 22 items in all.
            for (int size = 6; size < 28; size++)
            {
                item = new ToolStripMenuItem();
                item.Text = size.ToString();
                // Matching is by text: a 9-point font gives "9" and checks item "9", while a
                // 9.75-point font gives "9.75" and checks nothing.
                if (string.Equals(item.Text, font.Size.ToString()))
                {
                    item.Checked = true;
                    selectedFontSizeItem = item;
                }
                item.Click += FontSizeMenuItem_Click;
                btnFont.DropDownItems.Add(item);
            }
            ApplyFontSize();
        }

        /// <summary>
        /// 按字号生成面板字体（字体族不变）
        /// </summary>
        private Font CreateFont(float size)
        {
            // Only the size changes; the family is taken from the panel's current font and the
            // style is the default.
            return new Font(Font.FontFamily, size);
        }

        private void ApplyFontSize()
        {
            if (selectedFontSizeItem == null)
                return;
            string text = selectedFontSizeItem.Text;
            // The item text is always an integer produced by LoadFontSizeMenu, so parsing it
            // succeeds.
            float size = float.Parse(text);
            Font font = CreateFont(size);
            PaletteTools.PaletteFont = font;
            treeData.Font = font;
            tbKey.Font = font;
            cbMode.Font = font;
            // Item height is measured from a real node's text, so with an empty tree the font is
            // applied but ItemHeight and the compose palette are left unchanged.
            if (treeData.Nodes.Count == 0)
                return;
            double height = CoorHelper.GetTextHeight(font, CoorHelper.GetGraphics(treeData), treeData.Nodes[0].Text);
            // Seven pixels of padding: a measured height of 16.4 rounds to 16 and gives an
            // ItemHeight of 23.
            treeData.ItemHeight = Convert.ToInt32(height) + 7;

            // The compose panel is refreshed too, so both views use the same size.
            PalettePanel panel = PaletteTools.GetPalette(emPaletteType.Compose);
            // The compose palette may not exist, in which case only this palette gets the new
            // size.
            if (panel == null)
                return;
            panel.PaletteObj.RefreshFont();
        }
        #endregion

        public override void Close()
        {
            ResetContent();
        }

        public override void Clear()
        {
            // Empties the history list and category tree, leaving the drawing tree and image list
            // as they are.
            History.Items.Clear();
            treeCategory.Nodes.Clear();
        }

        #region 配置树
        /// <summary>
        /// A level counts as navigation when its first child shows the nImgIndex_NavE image; such
        /// levels are kept and descended into, and the nodes under the first non-navigation level
        /// are removed, down to four levels below the root.
        /// </summary>
        private void ClearNestedNodes()
        {
            if (treeData.Nodes.Count == 0)
                return;
            foreach (TreeNode node in treeData.Nodes)
            {
                if (node.Nodes.Count == 0)
                    continue;
                foreach (TreeNode child in node.Nodes)
                {
                    // Only the first child is checked; it decides how the whole level is handled.
                    if (child.Nodes.Count > 0 && child.Nodes[0].ImageIndex == ResStr.nImgIndex_NavE)
                    {
                        foreach (TreeNode grandChild in child.Nodes)
                        {
                            if (grandChild.Nodes.Count > 0 && grandChild.Nodes[0].ImageIndex == ResStr.nImgIndex_NavE)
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
            tbKey.Text = string.Empty;
            if (cbMode.SelectedIndex == 0)
            {
                treeData.Nodes.Clear();
                lvImage.Items.Clear();
                treeData.Visible = false;
                lvImage.Visible = true;
                tsMenuCatalog.Visible = true;
                // Click handlers are bound again on the catalog items because the image style uses
                // that menu to pick a category.
                ToolStripHelper.BindClick(tsMenuCatalog.DropDownItems, CatalogMenuItem_Click);
                // The image style starts by showing recent drawings rather than a category.
                LoadRecentDrawings();
            }
            else
            {
                lvImage.Items.Clear();
                treeData.Nodes.Clear();
                treeData.Visible = true;
                lvImage.Visible = false;
                tsMenuCatalog.Visible = false;
                // The tree is left empty here; Init calls RefreshView afterwards to fill it.
                treeData.Refresh();
            }
            // Each view switch resets the drawing type to its first item and the style to its second.
            ResetMenuSelection();
        }

        #region 刷新工具菜单
        private void LoadToolMenu()
        {
            ConfigItem usercfg = ConfigHelper.Config;
            // With no command groups the method returns before touching the tab, so an existing
            // nav bar keeps its old groups.
            if (usercfg == null || usercfg.CmdGroups == null || usercfg.CmdGroups.Count == 0)
                return;
            List<NavGroup> navGroups = new List<NavGroup>();
            foreach (var item in usercfg.CmdGroups)
            {
                var grp = new NavGroup();
                grp.Name = item.name;
                grp.IsExpanded = item.IsExpanded;
                grp.Items = new List<NavItem>();
                // Commands join a group by exact group-number match; a group with no commands still
                // gets an empty item list.
                var items = usercfg.Cmds.Where(ite => ite.group_no == item.no);
                if (items != null && items.Count() > 0)
                {
                    foreach (var itemcmd in items)
                    {
                        NavItem navItem = new NavItem();
                        navItem.Name = itemcmd.name;
                        navItem.Command = itemcmd.cmd;
                        navItem.ToolTip = itemcmd.help;
                        navItem.IcoKey = itemcmd.imgpath;
                        // Each command gets both a small icon and a large image from the same
                        // image path.
                        navItem.Icon = ImageHelper.GetImage(itemcmd.imgpath);
                        navItem.LargeImage = ImageHelper.GetImage(itemcmd.imgpath, true);
                        navItem.IsBtn = itemcmd.IsBtn;
                        grp.Items.Add(navItem);
                    }
                }
                navGroups.Add(grp);
            }
            // 命令分组放入工具页的导航栏，单击命令发送到当前图纸
            if (navBar == null)
            {
                navBar = new NavBar();
                navBar.Dock = DockStyle.Fill;
                // The command goes to whichever document is active at click time.
                navBar.OnToolCommandExec += (cmd, e) => CommandTools.SendCommand(BaseTools.ActiveDocument, cmd);
                TabPage page = new TabPage("工具");
                page.Controls.Add(navBar);
                // The tool tab is inserted at the index given by ETabPage.TabPageSketchTool
                // instead of being appended.
                tabControl1.TabPages.Insert((int)ETabPage.TabPageSketchTool, page);
            }
            navBar.RefreshData(navGroups);
        }
        #endregion

        /// <summary>
        /// The two fields remember the checked items so the next reset can uncheck them.
        /// </summary>
        private void ResetMenuSelection()
        {
            // Unchecks the previous choice first, so only one type and one style item stay
            // checked.
            if (selectedDrawTypeItem != null)
                selectedDrawTypeItem.Checked = false;
            selectedDrawTypeItem = miNone;
            miNone.Checked = true;

            if (selectedDrawStyleItem != null)
                selectedDrawStyleItem.Checked = false;
            selectedDrawStyleItem = miTypeV;
            miTypeV.Checked = true;
        }
    }
}
