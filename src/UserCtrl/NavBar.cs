/*
 * Builds an accordion-style navigation panel: RefreshData replaces all child controls with one
 * button and one ListView per NavGroup, the first button docked at the top, the rest at the
 * bottom, and the views filling the space between. GroupButton_Click re-docks the buttons around
 * the clicked one and shows only that group's view, updating CurrentGroup. A mouse-up on an item
 * raises OnToolCommandExec with the item's Tag string unless IsEdit is true. Item icons go into
 * one shared ImageList keyed by IcoKey.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZenleVio.UserCtrl
{
    public class NavBar :UserControl
    {
        public event ToolCommandExec OnToolCommandExec;

        private List<NavGroup> groups;
        public int GroupHeight;
        private IContainer components = null;
        private ImageList imageList;

        /// <summary>
        /// Zero before the first successful RefreshData.
        /// </summary>
        public int GroupCount => groups == null ? 0 : groups.Count;

        public bool IsEdit { get; set; } = false;
        public NavGroup CurrentGroup { get; set; } = null;

        /// <summary>
        /// Read only while views are being created, so it must be set before RefreshData to reach
        /// them.
        /// </summary>
        public ContextMenuStrip menuStrip { get; set; } = null;

        public NavBar()
        {
            InitializeComponent();
            this.groups = null;
            this.OnToolCommandExec = null;
            this.GroupHeight = 30;
        }
        /// <summary>
        /// Disposing a child also removes it from Controls, so index 0 always holds the next child
        /// and the loop ends once the collection is empty.
        /// </summary>
        public void ClearData()
        {
            while (this.Controls.Count > 0) this.Controls[0].Dispose();
        }
        public void RefreshData(List<NavGroup> groups)
        {
            // A null or empty list returns early and leaves the current groups and controls in
            // place.
            if (groups == null || groups.Count == 0) return;
            ClearData();
            this.groups = groups;
            AddGroupButtons(groups);
            AddGroupViews(groups);
        }

        private void AddGroupButtons(List<NavGroup> groups)
        {
            this.Controls.Add(NewGroupButton(groups[0], DockStyle.Top));
            CurrentGroup = groups[0];
            if (groups.Count > 1)
            {
                Button groupBtn = null;
                for (int i = 1; i < groups.Count; i++)
                {
                    groupBtn = NewGroupButton(groups[i], DockStyle.Bottom);
                    groups[i].GroupBtn = groupBtn;
                    this.Controls.Add(groupBtn);
                }
            }
        }
        /// <summary>
        /// Height is fixed from GroupHeight at creation, so changing GroupHeight later does not
        /// resize existing buttons.
        /// </summary>
        private Button NewGroupButton(NavGroup group, DockStyle position)
        {
            Button btn = new Button();
            btn.Dock = position;
            btn.Text = group.Name;
            btn.Tag = group.No;
            btn.Size = new Size(this.Width, GroupHeight);
            btn.Visible = true;
            group.GroupBtn = btn;
            btn.Click += new EventHandler(GroupButton_Click);
            return btn;
        }
        private void AddGroupViews(List<NavGroup> groups)
        {
            if (groups == null || groups.Count == 0) return;
            ListView view = null;
            ListViewItem listItem = null;
            foreach (NavGroup gItem in groups)
            {
                view = NewItemView(gItem);
                view.SmallImageList = this.imageList;
                gItem.ViewCtrl = view;
                this.Controls.Add(view);
                // Groups with no items still get an empty view so that every group's button can
                // switch to it.
                if (gItem.Items == null || gItem.Items.Count == 0) continue;
                foreach (NavItem item in gItem.Items)
                {
                    listItem = new ListViewItem(item.Name);
                    // Items without an icon get no Tag and no ItemCtrl; clicking them raises no
                    // command, because the mouse-up handler stops on a null Tag.
                    if (item.Icon != null)
                    {
                        if (!this.imageList.Images.ContainsKey(item.IcoKey))
                            this.imageList.Images.Add(item.IcoKey, item.Icon);
                        listItem.ImageKey = item.IcoKey;
                        listItem.Tag = item.Command;
                        item.ItemCtrl = listItem;
                    }
                    // Every item is added in list order, which lets GetSelectData map a selected
                    // row index straight back into Items.
                    view.Items.Add(listItem);
                }
            }
            groups.First().ViewCtrl.BringToFront();
            groups.First().ViewCtrl.Visible = true;
        }
        private ListView NewItemView(NavGroup group)
        {
            ListView view = new ListView();
            view.Visible = false;
            view.Tag = group.No;
            view.Dock = DockStyle.Fill;
            view.BorderStyle = BorderStyle.None;
            view.View = View.SmallIcon;
            if (menuStrip != null) view.ContextMenuStrip = menuStrip;
            view.MultiSelect = false;
            view.MouseUp += ItemView_MouseUp;
            return view;
        }

        private void ItemView_MouseUp(object sender, MouseEventArgs e)
        {
            ListView view = (ListView)sender;
            if (!IsEdit)
            { 
                if (view.SelectedItems == null || view.SelectedItems.Count == 0) return;
                if (OnToolCommandExec == null) return;
                if (view.SelectedItems[0].Tag == null) return;
                OnToolCommandExec(view.SelectedItems[0].Tag.ToString(), e);
            }
        }

        private void GroupButton_Click(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            DockStyle dock = DockStyle.Top;
            List<Button> topBtns = new List<Button>();
            List<Button> bottomBtns = new List<Button>();
            // Buttons up to and including the clicked one dock at the top, and later ones dock at
            // the bottom. Example: with groups A, B and C and a click on B, A and B dock at the
            // top and C at the bottom.
            foreach (NavGroup item in groups)
            {
                if (item.GroupBtn.Dock != dock) item.GroupBtn.Dock = dock;
                if (item.GroupBtn.Dock == DockStyle.Top) topBtns.Add(item.GroupBtn);
                else bottomBtns.Add(item.GroupBtn);
                if (btn.Equals(item.GroupBtn))
                {
                    item.ViewCtrl.BringToFront();
                    item.ViewCtrl.Visible = true;
                    CurrentGroup = item;
                    dock = DockStyle.Bottom;
                }
                else
                {
                    item.ViewCtrl.SendToBack();
                    item.ViewCtrl.Visible = false;
                }
            }
            // Controls further back in z-order are docked first, so sending the top buttons back
            // in reverse leaves A docked above B. Sending the bottom buttons back in order keeps
            // the earlier group's button nearest the view. The visible view stays in front, so it
            // fills whatever space is left.
            for (int i = topBtns.Count - 1; i >= 0; i--) topBtns[i].SendToBack();
            foreach (Button b in bottomBtns) b.SendToBack();
        }
        /// <summary>
        /// Returns null when there is no current group, the group has no view, or nothing is
        /// selected; otherwise it uses the selected row index as an index into CurrentGroup.Items.
        /// </summary>
        public NavItem GetSelectData()
        {
            NavItem item = null;
            if (CurrentGroup == null) item = null;
            else if (CurrentGroup.ViewCtrl == null) item = null;
            else if (CurrentGroup.ViewCtrl.SelectedItems.Count > 0) item = CurrentGroup.Items[CurrentGroup.ViewCtrl.SelectedItems[0].Index];
            return item;
        }
        protected override void Dispose(bool disposing)
        {
            // The ImageList was created inside components, so it is disposed here along with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Icons added to the ImageList are shown at its fixed 32x32 size.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.imageList = new ImageList(this.components);
            this.SuspendLayout();
            this.imageList.ColorDepth = ColorDepth.Depth8Bit;
            this.imageList.ImageSize = new Size(32, 32);
            this.imageList.TransparentColor = Color.Transparent;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "NavBar";
            this.ResumeLayout(false);
        }
    }
}
