using System;
using System.Windows.Forms;
using System.Drawing;
using FSCommon;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms.VisualStyles;
using System.IO;
using Autodesk.AutoCAD.EditorInput;
using System.Diagnostics.Eventing.Reader;

namespace ZenleVio.CAD
{
    public partial class ToolPalette : PaletteBase
    {
        #region 图例图标枚举定义
        /// <summary>
        /// 图例图标枚举定义
        /// 使用图例图标格式（_图样编号_图标类型_图标编号）
        /// </summary>
        public enum ETreeImageID
        {
            [System.ComponentModel.Description("None.png")]
            None = 0,

            [System.ComponentModel.Description("SimpleLegend.png")]
            SimpleLegend = 1,

            [System.ComponentModel.Description("cad.png")]
            AutoCADEntity = 2,

            [System.ComponentModel.Description("VirticalView.png")]
            VirticalView = 3,

            [System.ComponentModel.Description("Elevation_FrontView.png")]
            ElevationFrontView = 5,

            [System.ComponentModel.Description("Elevation_LeftView.png")]
            ElevationLeftView = 6,

            [System.ComponentModel.Description("Elevation_RightView.png")]
            ElevationRightView = 7,

            [System.ComponentModel.Description("Elevation_BackView.png")]
            ElevationBackView = 8,

            [System.ComponentModel.Description("HoleDrawing.png")]
            HoleDrawing = 9,

            [System.ComponentModel.Description("创建目录.png")]
            LegendClaassification = 10
        }
        #endregion

        #region 枚举类型列表
        public enum ESimpleLegendStyle
        {
            NO = 0,
            TypeVirtical = 1,
            TypeRight = 2,
            TypeLeft = 3,
            TypeBack = 4,
            TypeHole = 5,
            TypeCheck = 6,
            TypeFloorline = 7,
            TypeFrame = 8,
            TypeTitle = 9,
            TypeProjName = 10,
            TypeCustomerName = 11,
            TypeCode = 12,
            TypeAuthor = 13,
            TypeRemark = 14,
            TypeDevice = 15,
            TypeHorizonFloorline = 16
        }
        #endregion
        #region 工具箱子页面编号定义
        public enum ETabPage
        {
            TabPageSketchTool = 0,
            TabPageLegendDivision = 1,
        }
        #endregion

        #region 工具箱全局变量定义
        /*文件是否从文件中读取*/
        private bool m_bReadDataFromFile = false;

        /*实体记录集查看，浏览，显示相关字段*/
        private DataSet m_dsEntityRecord = null;

        /*浏览实体记录集内存表数据*/
        private DataTable m_dtbEntityRecord = null;

        /*当前浏览实体记录在内存表中的位置*/
        private int m_nRecordPos = 0; //浏览位置

        /*笔位置默认值,笔位置从0开始,但是数据库中总是从1开始*/
        private int m_nPenDefaultPos = 0;

        /*笔宽度默认值*/
        private int m_nPenDefaultWidth = 3;

        /*笔的最大不同数*/
        private int m_nPenMaxNumber = 300;

        /*编辑领域中各物体颜色，颜色数组*/
        private Color[] m_cColor = new Color[300];

        /*编辑领域中各物体颜色，宽度数组*/
        private int[] m_nWidthes = new int[300];

        /*笔表数据是否已经加载完毕*/
        private bool m_bLoadPenDataEnd = false;

        /*关闭时，是否提醒保存设置*/
        private bool m_bSaveRemind = false;

        /*验证用户*/
        private bool m_blnVerify = false;

        /*
         * autocad版本--num 代表特殊版本
         * 创建时间：2017-12-25
         * 
         * */
        private int m_nAutoCADVersion = 21;
        #endregion

        #region 工具方法、及窗口创建等基本操作

        private void AddPaletteTreeNodes(DirectoryInfo rootPath)
        {
            // The tree is cleared before the existence check, so a missing root directory leaves
            // the panel with an empty tree rather than stale entries.
            this.treeData.Nodes.Clear();
            if (!rootPath.Exists)
                return;

            AyTreeNode root = new AyTreeNode();
            root.Name = rootPath.Name;
            root.Text = rootPath.Name;
            // Index 10 in imageListTree is 创建目录.png, the folder icon; it matches
            // LegendClaassification = 10 in ETreeImageID.
            root.ImageIndex = ResStr.nImgIndex_NavE;
            root.SelectedImageIndex = ResStr.nImgIndex_NavE;

            this.treeData.Nodes.Add(root);

            AddDirectoryNodes(rootPath, root);
        }

        /// <summary>
        /// Recursively mirrors directory into parentNode: subdirectories first, each fully expanded
        /// before the next, then this directory's files. Depth follows the directory depth.
        /// DirectoryInfo.GetDirectories and GetFiles throw if a directory cannot be read, and
        /// nothing here catches that.
        /// </summary>
        private void AddDirectoryNodes(DirectoryInfo directory, AyTreeNode parentNode)
        {
            DirectoryInfo[] subDirectories = directory.GetDirectories();
            foreach (var item in subDirectories)
            {
                AyTreeNode node = new AyTreeNode();
                node.Name = item.Name;
                node.Text = item.Name;
                // Subdirectory nodes use imageListTree index 9 (HoleDrawing.png), not the folder
                // icon the root uses.
                node.ImageIndex = 9;
                node.SelectedImageIndex = 9;
                parentNode.Nodes.Add(node);
                // Recursing before the file loop keeps every subdirectory node above the file
                // nodes under the same parent.
                AddDirectoryNodes(item, node);
            }
            FileInfo[] files = directory.GetFiles();
            foreach (var file in files)
            {
                AyTreeNode node = new AyTreeNode();
                node.Name = file.Name;
                node.Text = file.Name;
                // Index 3 in imageListTree is cad.png, so file nodes show the CAD entity icon.
                node.ImageIndex = ResStr.nImgIndex_Node;
                node.SelectedImageIndex = ResStr.nImgIndex_Node;
                // The handler reads the node from the sender rather than capturing node, so it
                // acts on whichever AyTreeNode raised the click.
                node.OnClick += (o, e) =>
                {
                    ShowListPanelImage((o as AyTreeNode).FilePath);
                };

                // Each file node carries its own ListViewItem, so the same entry can be shown in
                // the icon list view as well as in the tree.
                node.LVItem = new ListViewItem();
                node.LVItem.Text = node.Text;
                // This index refers to lvImage's SmallImageList (imageList1), where 0 is None.png;
                // that list has no entry at 10.
                node.LVItem.ImageIndex = 0;
                parentNode.Nodes.Add(node);
            }
        }

        /// <summary>
        /// 在图例列表中显示文件节点对应的文件
        /// </summary>
        private void ShowListPanelImage(string filePath)
        {
            lvImage.Items.Clear();
            lvImage.Items.Add(new ListViewItem(Path.GetFileName(filePath), 0));
            treeData.Visible = false;
            lvImage.Visible = true;
        }
        #endregion

        #region 组件设计器生成的代码
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolPalette));
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("SFSP66*100锤片式粉碎机_俯视图", 3, 3);
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("锤片式粉碎机", 10, 10, new System.Windows.Forms.TreeNode[] {
            treeNode1});
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("粉碎系列", 10, 10, new System.Windows.Forms.TreeNode[] {
            treeNode2});
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("锤片式粉碎机", 0);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("双轴混合机", 0);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.treeData = new System.Windows.Forms.TreeView();
            this.imageListTree = new System.Windows.Forms.ImageList(this.components);
            this.lvImage = new System.Windows.Forms.ListView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tbKey = new System.Windows.Forms.ToolStripTextBox();
            this.tsMenuCatalog = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsMenuStyle = new System.Windows.Forms.ToolStripDropDownButton();
            this.miNone = new System.Windows.Forms.ToolStripMenuItem();
            this.miTitle = new System.Windows.Forms.ToolStripMenuItem();
            this.miFrameBoard = new System.Windows.Forms.ToolStripMenuItem();
            this.miFloorLine = new System.Windows.Forms.ToolStripMenuItem();
            this.miProjName = new System.Windows.Forms.ToolStripMenuItem();
            this.miCustomerName = new System.Windows.Forms.ToolStripMenuItem();
            this.miAuthor = new System.Windows.Forms.ToolStripMenuItem();
            this.miChecker = new System.Windows.Forms.ToolStripMenuItem();
            this.miDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.miCode = new System.Windows.Forms.ToolStripMenuItem();
            this.miRemark = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMenuType = new System.Windows.Forms.ToolStripDropDownButton();
            this.miTypeNone = new System.Windows.Forms.ToolStripMenuItem();
            this.miTypeV = new System.Windows.Forms.ToolStripMenuItem();
            this.miTypeF = new System.Windows.Forms.ToolStripMenuItem();
            this.miTypeL = new System.Windows.Forms.ToolStripMenuItem();
            this.miTypeR = new System.Windows.Forms.ToolStripMenuItem();
            this.miTypeB = new System.Windows.Forms.ToolStripMenuItem();
            this.miTypeHole = new System.Windows.Forms.ToolStripMenuItem();
            this.btnFont = new System.Windows.Forms.ToolStripDropDownButton();
            this.cbMode = new System.Windows.Forms.ToolStripComboBox();
            this.tabControl1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.Images.AddStrip(global::ZenleVio.Properties.Resources.图例图标);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "None.png");
            this.imageList1.Images.SetKeyName(1, "PreviewImage.png");
            this.imageList1.Images.SetKeyName(2, "SimpleLegend.png");
            this.imageList1.Images.SetKeyName(3, "cad.png");
            this.imageList1.Images.SetKeyName(4, "VirticalView.png");
            this.imageList1.Images.SetKeyName(5, "Elevation_FrontView.png");
            this.imageList1.Images.SetKeyName(6, "Elevation_LeftView.png");
            this.imageList1.Images.SetKeyName(7, "Elevation_RightView.png");
            this.imageList1.Images.SetKeyName(8, "Elevation_BackView.png");
            this.imageList1.Images.SetKeyName(9, "HoleDrawing.png");
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(288, 528);
            this.tabControl1.TabIndex = 1;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.treeData);
            this.tabPage2.Controls.Add(this.lvImage);
            this.tabPage2.Controls.Add(this.toolStrip1);
            this.tabPage2.Location = new System.Drawing.Point(4, 28);
            this.tabPage2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPage2.Size = new System.Drawing.Size(280, 496);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "图例";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // treeData
            // 
            this.treeData.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeData.ImageIndex = 0;
            this.treeData.ImageList = this.imageListTree;
            this.treeData.ItemHeight = 25;
            this.treeData.Location = new System.Drawing.Point(4, 40);
            this.treeData.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.treeData.Name = "treeData";
            treeNode1.ImageIndex = 3;
            treeNode1.Name = "节点2";
            treeNode1.SelectedImageIndex = 3;
            treeNode1.Text = "SFSP66*100锤片式粉碎机_俯视图";
            treeNode2.ImageIndex = 10;
            treeNode2.Name = "节点1";
            treeNode2.SelectedImageIndex = 10;
            treeNode2.Text = "锤片式粉碎机";
            treeNode3.ImageIndex = 10;
            treeNode3.Name = "node0";
            treeNode3.SelectedImageIndex = 10;
            treeNode3.Text = "粉碎系列";
            this.treeData.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode3});
            this.treeData.SelectedImageIndex = 0;
            this.treeData.ShowLines = false;
            this.treeData.Size = new System.Drawing.Size(272, 452);
            this.treeData.TabIndex = 5;
            this.treeData.Visible = false;
            this.treeData.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeData_BeforeExpand);
            this.treeData.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeData_AfterSelect);
            this.treeData.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeData_NodeMouseClick);
            this.treeData.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeData_MouseDown);
            // 
            // imageListTree
            // 
            this.imageListTree.Images.AddStrip(global::ZenleVio.Properties.Resources.图例图标);
            this.imageListTree.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListTree.Images.SetKeyName(0, "None.png");
            this.imageListTree.Images.SetKeyName(1, "PreviewImage.png");
            this.imageListTree.Images.SetKeyName(2, "SimpleLegend.png");
            this.imageListTree.Images.SetKeyName(3, "cad.png");
            this.imageListTree.Images.SetKeyName(4, "VirticalView.png");
            this.imageListTree.Images.SetKeyName(5, "Elevation_FrontView.png");
            this.imageListTree.Images.SetKeyName(6, "Elevation_LeftView.png");
            this.imageListTree.Images.SetKeyName(7, "Elevation_RightView.png");
            this.imageListTree.Images.SetKeyName(8, "Elevation_BackView.png");
            this.imageListTree.Images.SetKeyName(9, "HoleDrawing.png");
            this.imageListTree.Images.SetKeyName(10, "创建目录.png");
            // 
            // lvImage
            // 
            this.lvImage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lvImage.ContextMenuStrip = this.contextMenuStrip1;
            this.lvImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvImage.HideSelection = false;
            listViewItem1.ToolTipText = "锤片式粉碎机";
            listViewItem2.ToolTipText = "双轴混合机";
            this.lvImage.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2});
            this.lvImage.Location = new System.Drawing.Point(4, 40);
            this.lvImage.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.lvImage.MultiSelect = false;
            this.lvImage.Name = "lvImage";
            this.lvImage.Size = new System.Drawing.Size(272, 452);
            this.lvImage.SmallImageList = this.imageList1;
            this.lvImage.TabIndex = 4;
            this.lvImage.UseCompatibleStateImageBehavior = false;
            this.lvImage.View = System.Windows.Forms.View.SmallIcon;
            this.lvImage.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvImage_MouseDoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuDelete});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(151, 34);
            // 
            // menuDelete
            // 
            this.menuDelete.Image = global::ZenleVio.Properties.Resources.删除;
            this.menuDelete.Name = "menuDelete";
            this.menuDelete.Size = new System.Drawing.Size(150, 30);
            this.menuDelete.Text = "删除(&D)";
            this.menuDelete.Click += new System.EventHandler(this.menuDelete_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbKey,
            this.tsMenuCatalog,
            this.tsMenuStyle,
            this.tsMenuType,
            this.btnFont,
            this.cbMode});
            this.toolStrip1.Location = new System.Drawing.Point(4, 4);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.toolStrip1.Size = new System.Drawing.Size(272, 36);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tbKey
            // 
            this.tbKey.Name = "tbKey";
            this.tbKey.Size = new System.Drawing.Size(148, 36);
            this.tbKey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbKey_KeyDown);
            this.tbKey.TextChanged += new System.EventHandler(this.tbKey_TextChanged);
            // 
            // tsMenuCatalog
            // 
            this.tsMenuCatalog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsMenuCatalog.Image = global::ZenleVio.Properties.Resources.分类;
            this.tsMenuCatalog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsMenuCatalog.Name = "tsMenuCatalog";
            this.tsMenuCatalog.Size = new System.Drawing.Size(42, 33);
            this.tsMenuCatalog.Text = "图例分类";
            // 
            // tsMenuStyle
            // 
            this.tsMenuStyle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsMenuStyle.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miNone,
            this.miTitle,
            this.miFrameBoard,
            this.miFloorLine,
            this.miProjName,
            this.miCustomerName,
            this.miAuthor,
            this.miChecker,
            this.miDevice,
            this.miCode,
            this.miRemark});
            this.tsMenuStyle.Image = global::ZenleVio.Properties.Resources.样式;
            this.tsMenuStyle.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsMenuStyle.Name = "tsMenuStyle";
            this.tsMenuStyle.Size = new System.Drawing.Size(42, 33);
            this.tsMenuStyle.Text = "图例样式";
            // 
            // miNone
            // 
            this.miNone.Checked = true;
            this.miNone.CheckState = System.Windows.Forms.CheckState.Checked;
            this.miNone.Name = "miNone";
            this.miNone.Size = new System.Drawing.Size(210, 30);
            this.miNone.Tag = "None";
            this.miNone.Text = "无";
            this.miNone.Click += new System.EventHandler(this.miStyle_Click);
            // 
            // miTitle
            // 
            this.miTitle.Name = "miTitle";
            this.miTitle.Size = new System.Drawing.Size(210, 30);
            this.miTitle.Tag = "Title";
            this.miTitle.Text = "标题";
            this.miTitle.Click += new System.EventHandler(this.miStyle_Click);
            // 
            // miFrameBoard
            // 
            this.miFrameBoard.Name = "miFrameBoard";
            this.miFrameBoard.Size = new System.Drawing.Size(210, 30);
            this.miFrameBoard.Tag = "FrameBoard";
            this.miFrameBoard.Text = "图框";
            this.miFrameBoard.Click += new System.EventHandler(this.miStyle_Click);
            // 
            // miFloorLine
            // 
            this.miFloorLine.Name = "miFloorLine";
            this.miFloorLine.Size = new System.Drawing.Size(210, 30);
            this.miFloorLine.Tag = "FloorLine";
            this.miFloorLine.Text = "楼层线";
            this.miFloorLine.Click += new System.EventHandler(this.miStyle_Click);
            // 
            // miProjName
            // 
            this.miProjName.Name = "miProjName";
            this.miProjName.Size = new System.Drawing.Size(210, 30);
            this.miProjName.Tag = "ProjName";
            this.miProjName.Text = "项目名称";
            this.miProjName.Click += new System.EventHandler(this.miStyle_Click);
            // 
            // miCustomerName
            // 
            this.miCustomerName.Name = "miCustomerName";
            this.miCustomerName.Size = new System.Drawing.Size(210, 30);
            this.miCustomerName.Tag = "CustomerName";
            this.miCustomerName.Text = "客户名称";
            this.miCustomerName.Click += new System.EventHandler(this.miStyle_Click);
            // 
            // miAuthor
            // 
            this.miAuthor.Name = "miAuthor";
            this.miAuthor.Size = new System.Drawing.Size(210, 30);
            this.miAuthor.Tag = "Author";
            this.miAuthor.Text = "作者";
            this.miAuthor.Click += new System.EventHandler(this.miStyle_Click);
            // 
            // miChecker
            // 
            this.miChecker.Name = "miChecker";
            this.miChecker.Size = new System.Drawing.Size(210, 30);
            this.miChecker.Tag = "Checker";
            this.miChecker.Text = "审核人";
            this.miChecker.Click += new System.EventHandler(this.miStyle_Click);
            // 
            // miDevice
            // 
            this.miDevice.Name = "miDevice";
            this.miDevice.Size = new System.Drawing.Size(210, 30);
            this.miDevice.Tag = "Device";
            this.miDevice.Text = "设备";
            this.miDevice.Click += new System.EventHandler(this.miStyle_Click);
            // 
            // miCode
            // 
            this.miCode.Name = "miCode";
            this.miCode.Size = new System.Drawing.Size(210, 30);
            this.miCode.Tag = "Code";
            this.miCode.Text = "编码";
            this.miCode.Click += new System.EventHandler(this.miStyle_Click);
            // 
            // miRemark
            // 
            this.miRemark.Name = "miRemark";
            this.miRemark.Size = new System.Drawing.Size(210, 30);
            this.miRemark.Tag = "Remark";
            this.miRemark.Text = "备注";
            this.miRemark.Click += new System.EventHandler(this.miStyle_Click);
            // 
            // tsMenuType
            // 
            this.tsMenuType.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsMenuType.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miTypeNone,
            this.miTypeV,
            this.miTypeF,
            this.miTypeL,
            this.miTypeR,
            this.miTypeB,
            this.miTypeHole});
            this.tsMenuType.Image = global::ZenleVio.Properties.Resources.类型;
            this.tsMenuType.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsMenuType.Name = "tsMenuType";
            this.tsMenuType.Size = new System.Drawing.Size(42, 28);
            this.tsMenuType.Text = "图例类型";
            // 
            // miTypeNone
            // 
            this.miTypeNone.Name = "miTypeNone";
            this.miTypeNone.Size = new System.Drawing.Size(210, 30);
            this.miTypeNone.Tag = "None";
            this.miTypeNone.Text = "无";
            this.miTypeNone.Click += new System.EventHandler(this.miType_Click);
            // 
            // miTypeV
            // 
            this.miTypeV.Name = "miTypeV";
            this.miTypeV.Size = new System.Drawing.Size(210, 30);
            this.miTypeV.Tag = "VirticalView";
            this.miTypeV.Text = "俯视图";
            this.miTypeV.Click += new System.EventHandler(this.miType_Click);
            // 
            // miTypeF
            // 
            this.miTypeF.Name = "miTypeF";
            this.miTypeF.Size = new System.Drawing.Size(210, 30);
            this.miTypeF.Tag = "Elevation_FrontView";
            this.miTypeF.Text = "立面图(正视)";
            this.miTypeF.Click += new System.EventHandler(this.miType_Click);
            // 
            // miTypeL
            // 
            this.miTypeL.Name = "miTypeL";
            this.miTypeL.Size = new System.Drawing.Size(210, 30);
            this.miTypeL.Tag = "Elevation_LeftView";
            this.miTypeL.Text = "立面图(左视)";
            this.miTypeL.Click += new System.EventHandler(this.miType_Click);
            // 
            // miTypeR
            // 
            this.miTypeR.Name = "miTypeR";
            this.miTypeR.Size = new System.Drawing.Size(210, 30);
            this.miTypeR.Tag = "Elevation_RightView";
            this.miTypeR.Text = "立面图(右视)";
            this.miTypeR.Click += new System.EventHandler(this.miType_Click);
            // 
            // miTypeB
            // 
            this.miTypeB.Name = "miTypeB";
            this.miTypeB.Size = new System.Drawing.Size(210, 30);
            this.miTypeB.Tag = "Elevation_BackView";
            this.miTypeB.Text = "立面图(背视)";
            this.miTypeB.Click += new System.EventHandler(this.miType_Click);
            // 
            // miTypeHole
            // 
            this.miTypeHole.Name = "miTypeHole";
            this.miTypeHole.Size = new System.Drawing.Size(210, 30);
            this.miTypeHole.Tag = "HoleDrawing";
            this.miTypeHole.Text = "洞孔图";
            this.miTypeHole.Click += new System.EventHandler(this.miType_Click);
            // 
            // btnFont
            // 
            this.btnFont.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFont.Image = global::ZenleVio.Properties.Resources.字体;
            this.btnFont.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFont.Name = "btnFont";
            this.btnFont.Size = new System.Drawing.Size(42, 28);
            this.btnFont.Text = "设置字体大小";
            // 
            // cbMode
            // 
            this.cbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMode.Items.AddRange(new object[] {
            "标准样式",
            "树形样式"});
            this.cbMode.Name = "cbMode";
            this.cbMode.Size = new System.Drawing.Size(100, 32);
            this.cbMode.SelectedIndexChanged += new System.EventHandler(this.cbMode_SelectedIndexChanged);
            // 
            // ToolPalette
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "ToolPalette";
            this.Size = new System.Drawing.Size(288, 528);
            this.tabControl1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
