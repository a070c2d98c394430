/*
 * Handles mouse and menu events of a tool palette that shows drawings either in the tree treeData
 * or in the image list lvImage. A left click on a tree node or a double click on a list item
 * stores that drawing's id in CADInstance.LastDrawingID and then sends a command to the active
 * document. Both handlers share the timestamp field, so at most one insert per second gets through
 * across the two views. Clicking a tree node can load its drawing children on demand. The mode
 * combo box saves its choice and rebuilds the view, and a menu item deletes the selected list
 * drawing from the local database.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using FSCommon;
using FSCommon.DB;

namespace ZenleVio.CAD
{
    public partial class ToolPalette : PaletteBase
    {
        /// <summary>
        /// Imports the file at path for pasting into the CAD database only when
        /// UIUtilities.CheckValid holds, then hands focus back through BaseTools.SetFocus; the
        /// mouse arguments are not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertDroppedDrawing(string path, MouseEventArgs e)
        {
            if (!UIUtilities.CheckValid)
            {
                return;
            }
            BaseTools.CADDB.ImportFileForPaste(path);
            BaseTools.SetFocus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void treeData_MouseDown(object sender, MouseEventArgs e)
        {
            // A non-left button only hands focus back and inserts nothing.
            if (e.Button != MouseButtons.Left)
            {
                BaseTools.SetFocus();
                return;
            }
            if (!UIUtilities.CheckValid)
            {
                return;
            }
            // For example, if the last insert was at 5.0 s and this click comes at 5.8 s, 0.8 is
            // under 1.0 and the click is dropped; a click at 6.0 s would proceed.
            TimeSpan timeSpan = DateTime.Now - timestamp;
            if (timeSpan.TotalSeconds < 1.0)
            {
                return;
            }
            TreeViewHitTestInfo treeViewHitTestInfo = treeData.HitTest(e.X, e.Y);
            if (treeViewHitTestInfo == null || treeViewHitTestInfo.Node == null)
            {
                return;
            }
            TreeNode treeNode = treeViewHitTestInfo.Node;
            // Nodes with this image index are never inserted; they are the ones
            // treeData_NodeMouseClick fills with drawings.
            if (treeNode.ImageIndex == ResStr.nImgIndex_NavE)
            {
                return;
            }
            // The node Name holds the drawing id, so a node without one has nothing to insert.
            if (string.IsNullOrEmpty(treeNode.Name))
            {
                return;
            }
            // The time is stored only for a click that inserts a drawing, so clicks on a group, on
            // empty space or while the document is not ready do not restart the one second wait.
            timestamp = DateTime.Now;
            // The command string carries no id, so LastDrawingID must be set before the command is
            // sent.
            CADInstance.LastDrawingID = treeNode.Name;
            CommandTools.SendCommand(BaseTools.ActiveDocument, "zpb\n");
            BaseTools.SetFocus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void lvImage_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                BaseTools.SetFocus();
                return;
            }
            if (!UIUtilities.CheckValid)
            {
                return;
            }
            TimeSpan timeSpan = DateTime.Now - timestamp;
            if (timeSpan.TotalSeconds < 1.0)
            {
                return;
            }
            ListViewHitTestInfo listViewHitTestInfo = lvImage.HitTest(e.X, e.Y);
            if (listViewHitTestInfo == null || listViewHitTestInfo.Item == null)
            {
                return;
            }
            ListViewItem listViewItem = listViewHitTestInfo.Item;
            // List items keep the drawing id in Tag, so an item without one is skipped, like an
            // unnamed tree node.
            if (listViewItem.Tag == null)
            {
                return;
            }
            timestamp = DateTime.Now;
            CADInstance.LastDrawingID = listViewItem.Tag.ToString();
            CommandTools.SendCommand(BaseTools.ActiveDocument, "zpb\n");
            BaseTools.SetFocus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void menuDelete_Click(object sender, EventArgs e)
        {
            // Only the first selected item is deleted; with no selection nothing happens.
            if (lvImage.SelectedItems == null || lvImage.SelectedItems.Count == 0)
            {
                return;
            }
            if (lvImage.SelectedItems[0].Tag == null)
            {
                return;
            }
            string drawingId = lvImage.SelectedItems[0].Tag.ToString();
            string sql = "DELETE FROM BASE_DRAWING WHERE DRAWING_ID = '{0}'";
            // Single quotes in the id are doubled so they stay inside the SQL literal, for example
            // ab'c becomes 'ab''c'.
            sql = string.Format(sql, drawingId.Replace("'", "''"));
            int affected = 0;
            // On failure the database error text is shown and the item stays in the list; the item
            // is removed only after the delete succeeds.
            bool failed = !FSCommon.AppInstance.localdb.Execute(sql, ref affected);
            if (failed)
            {
                FSCommon.Utilities.MsgBox(FSCommon.AppInstance.localdb.dbobj.LastDBErrorInfo);
                return;
            }
            lvImage.Items.Remove(lvImage.SelectedItems[0]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cbMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The new index is saved to settings before the mode is switched and the view is
            // refreshed, so the choice is remembered.
            SaveSelectedIndex(ConfigHelper.Config.Settings, cbMode.SelectedIndex);
            SwitchViewMode();
            RefreshView();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void treeData_AfterSelect(object sender, TreeViewEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void treeData_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void treeData_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeNode treeNode = e.Node;
            if (treeNode == null)
            {
                return;
            }
            // A first child with the NavE image index means the children are already present, so
            // nothing is loaded.
            bool childrenLoaded = e.Node.Nodes != null && e.Node.Nodes.Count > 0 && e.Node.Nodes[0].ImageIndex == ResStr.nImgIndex_NavE;
            if (childrenLoaded)
            {
                return;
            }
            // Drawings load only in mode index 1, for a NavE node that has no children yet, so a
            // node that already has children is not loaded again.
            if (e.Node.Nodes.Count == 0 && cbMode.SelectedIndex == 1 && e.Node.ImageIndex == ResStr.nImgIndex_NavE)
            {
                LoadDrawingNodes(e.Node);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, not during
            // finalization, and before the base palette cleans up.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
