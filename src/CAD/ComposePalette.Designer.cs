using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZenleVio.CAD
{
    public partial class ComposePalette
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private IContainer components = null;

        private ImageList imageListTree;
        private ToolStrip toolStrip1;
        private ToolStripButton btnRefresh;
        private System.Windows.Forms.TreeView treeData;
        private ToolStripDropDownButton tsMenuType;
        private ToolStripMenuItem miTypeNone;
        private ToolStripMenuItem miTypeF;
        private ToolStripMenuItem miTypeV;
        private ToolStripMenuItem miTypeR;
        private ToolStripMenuItem miTypeL;
        private ToolStripMenuItem miTypeB;
        private ToolStripMenuItem miTypeHole;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComposePalette));
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("SFSP66*100锤片式粉碎机_俯视图", 3, 3);
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("锤片式粉碎机", 10, 10, new System.Windows.Forms.TreeNode[] {
            treeNode1});
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("粉碎系列", 1, 10, new System.Windows.Forms.TreeNode[] {
            treeNode2});
            this.imageListTree = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnRefresh = new System.Windows.Forms.ToolStripButton();
            this.treeData = new System.Windows.Forms.TreeView();
            this.tsMenuType = new System.Windows.Forms.ToolStripDropDownButton();
            this.miTypeNone = new System.Windows.Forms.ToolStripMenuItem();
            this.miTypeV = new System.Windows.Forms.ToolStripMenuItem();
            this.miTypeF = new System.Windows.Forms.ToolStripMenuItem();
            this.miTypeL = new System.Windows.Forms.ToolStripMenuItem();
            this.miTypeR = new System.Windows.Forms.ToolStripMenuItem();
            this.miTypeB = new System.Windows.Forms.ToolStripMenuItem();
            this.miTypeHole = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageListTree
            // 
            this.imageListTree.Images.AddStrip(global::ZenleVio.Properties.Resources.图例图标);
            this.imageListTree.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListTree.Images.SetKeyName(0, "创建目录.png");
            this.imageListTree.Images.SetKeyName(1, "cad.png");
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRefresh,
            this.tsMenuType});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.toolStrip1.Size = new System.Drawing.Size(315, 31);
            this.toolStrip1.TabIndex = 8;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Image = global::ZenleVio.Properties.Resources.刷新;
            this.btnRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(74, 28);
            this.btnRefresh.Text = "刷新";
            this.btnRefresh.Click += new System.EventHandler(this.BtnRefresh_Click);
            // 
            // treeData
            // 
            this.treeData.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeData.ImageIndex = 0;
            this.treeData.ImageList = this.imageListTree;
            this.treeData.ItemHeight = 25;
            this.treeData.Location = new System.Drawing.Point(0, 31);
            this.treeData.Margin = new System.Windows.Forms.Padding(4);
            this.treeData.Name = "treeData";
            treeNode1.ImageIndex = 3;
            treeNode1.Name = "节点2";
            treeNode1.SelectedImageIndex = 3;
            treeNode1.Text = "SFSP66*100锤片式粉碎机_俯视图";
            treeNode2.ImageIndex = 10;
            treeNode2.Name = "节点1";
            treeNode2.SelectedImageIndex = 10;
            treeNode2.Text = "锤片式粉碎机";
            treeNode3.ImageIndex = 1;
            treeNode3.Name = "node0";
            treeNode3.SelectedImageIndex = 10;
            treeNode3.Text = "粉碎系列";
            this.treeData.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode3});
            this.treeData.SelectedImageIndex = 0;
            this.treeData.ShowRootLines = false;
            this.treeData.Size = new System.Drawing.Size(315, 557);
            this.treeData.TabIndex = 9;
            this.treeData.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeData_NodeMouseClick);
            this.treeData.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeData_MouseUp);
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
            this.miTypeNone.Checked = true;
            this.miTypeNone.CheckState = System.Windows.Forms.CheckState.Checked;
            this.miTypeNone.Name = "miTypeNone";
            this.miTypeNone.Size = new System.Drawing.Size(210, 30);
            this.miTypeNone.Tag = "None";
            this.miTypeNone.Text = "无";
            this.miTypeNone.Click += new System.EventHandler(this.TypeChanged);
            // 
            // miTypeV
            // 
            this.miTypeV.Name = "miTypeV";
            this.miTypeV.Size = new System.Drawing.Size(210, 30);
            this.miTypeV.Tag = "VirticalView";
            this.miTypeV.Text = "俯视图";
            this.miTypeV.Click += new System.EventHandler(this.TypeChanged);
            // 
            // miTypeF
            // 
            this.miTypeF.Name = "miTypeF";
            this.miTypeF.Size = new System.Drawing.Size(210, 30);
            this.miTypeF.Tag = "Elevation_FrontView";
            this.miTypeF.Text = "立面图(正视)";
            this.miTypeF.Click += new System.EventHandler(this.TypeChanged);
            // 
            // miTypeL
            // 
            this.miTypeL.Name = "miTypeL";
            this.miTypeL.Size = new System.Drawing.Size(210, 30);
            this.miTypeL.Tag = "Elevation_LeftView";
            this.miTypeL.Text = "立面图(左视)";
            this.miTypeL.Click += new System.EventHandler(this.TypeChanged);
            // 
            // miTypeR
            // 
            this.miTypeR.Name = "miTypeR";
            this.miTypeR.Size = new System.Drawing.Size(210, 30);
            this.miTypeR.Tag = "Elevation_RightView";
            this.miTypeR.Text = "立面图(右视)";
            this.miTypeR.Click += new System.EventHandler(this.TypeChanged);
            // 
            // miTypeB
            // 
            this.miTypeB.Name = "miTypeB";
            this.miTypeB.Size = new System.Drawing.Size(210, 30);
            this.miTypeB.Tag = "Elevation_BackView";
            this.miTypeB.Text = "立面图(背视)";
            this.miTypeB.Click += new System.EventHandler(this.TypeChanged);
            // 
            // miTypeHole
            // 
            this.miTypeHole.Name = "miTypeHole";
            this.miTypeHole.Size = new System.Drawing.Size(210, 30);
            this.miTypeHole.Tag = "HoleDrawing";
            this.miTypeHole.Text = "洞孔图";
            this.miTypeHole.Click += new System.EventHandler(this.TypeChanged);
            // 
            // ComposePalette
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeData);
            this.Controls.Add(this.toolStrip1);
            this.Name = "ComposePalette";
            this.Size = new System.Drawing.Size(315, 588);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
