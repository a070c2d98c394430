using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using FSCommon;
using FSCommon.DB;

namespace ZenleVio.CAD
{
    public partial class ToolPalette : PaletteBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertDroppedDrawing(string path, MouseEventArgs e)
        {
            bool notReady = !IsDocumentReady();
            if (notReady)
            {
                return;
            }
            InsertDrawing(GetActiveEditor(), path);
            FocusDrawingWindow();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawingTree_MouseDown(object sender, MouseEventArgs e)
        {
            bool isLeft = e.Button == MouseButtons.Left;
            if (!isLeft)
            {
                FocusDrawingWindow();
                return;
            }
            bool notReady = !IsDocumentReady();
            if (notReady)
            {
                return;
            }
            // Clicks less than one second after the last accepted click are dropped, so one fast
            // double click queues and starts the insert only once. The timestamp is shared by the
            // tree and the list.
            TimeSpan timeSpan = DateTime.Now - UWnft5NsXU;
            if (timeSpan.TotalSeconds < 1.0)
            {
                return;
            }
            // The time is stored only after the readiness check passes, so clicks made while the
            // document is not ready do not restart the one second wait.
            UWnft5NsXU = DateTime.Now;
            TreeViewHitTestInfo treeViewHitTestInfo = DerfeZoeZ6.HitTest(e.X, e.Y);
            if (treeViewHitTestInfo == null || treeViewHitTestInfo.Node == null)
            {
                return;
            }
            TreeNode treeNode = treeViewHitTestInfo.Node;
            // Nodes with image index 10 are group nodes, not drawings, so clicking them never
            // starts an insert.
            if (treeNode.ImageIndex == 10)
            {
                return;
            }
            if (treeNode.Tag == null)
            {
                return;
            }
            // The drawing must be queued before the command is sent, because the command reads the
            // pending drawing when it runs.
            SetPendingDrawing(treeNode.Tag.ToString());
            // The trailing newline ends the command text so that it runs as if Enter had been
            // pressed.
            CommandTools.SendCommand(GetActiveDocument(), "zpb\n");
            FocusDrawingWindow();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawingList_MouseDown(object sender, MouseEventArgs e)
        {
            bool isLeft = e.Button == MouseButtons.Left;
            if (!isLeft)
            {
                FocusDrawingWindow();
                return;
            }
            bool notReady = !IsDocumentReady();
            if (notReady)
            {
                return;
            }
            TimeSpan timeSpan = DateTime.Now - UWnft5NsXU;
            if (timeSpan.TotalSeconds < 1.0)
            {
                return;
            }
            UWnft5NsXU = DateTime.Now;
            ListViewHitTestInfo listViewHitTestInfo = IaafNcFDTM.HitTest(e.X, e.Y);
            if (listViewHitTestInfo == null || listViewHitTestInfo.Item == null)
            {
                return;
            }
            ListViewItem listViewItem = listViewHitTestInfo.Item;
            if (listViewItem.Tag == null)
            {
                return;
            }
            SetPendingDrawing(listViewItem.Tag.ToString());
            CommandTools.SendCommand(GetActiveDocument(), "zpb\n");
            FocusDrawingWindow();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteMenuItem_Click(object sender, EventArgs e)
        {
            if (IaafNcFDTM.SelectedItems == null || IaafNcFDTM.SelectedItems.Count == 0)
            {
                return;
            }
            if (IaafNcFDTM.SelectedItems[0].Tag == null)
            {
                return;
            }
            string text = IaafNcFDTM.SelectedItems[0].Tag.ToString();
            string text2 = "DELETE FROM BASE_DRAWING WHERE DRAWING_ID = '{0}'";
            // Doubling single quotes keeps an id that contains a quote inside the SQL string
            // literal.
            text2 = string.Format(text2, text.Replace("'", "''"));
            int num = 0;
            bool failed = !((DBHandler)FSCommon.AppInstance.localdb).Execute(text2, ref num);
            if (failed)
            {
                ShowMessage(GetErrorText(GetLastError(FSCommon.AppInstance.localdb)));
                return;
            }
            // The item is removed from the list only after the database delete succeeds, so the
            // list never drops an entry that is still stored.
            IaafNcFDTM.Items.Remove(IaafNcFDTM.SelectedItems[0]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CategoryCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The chosen index is saved before the view is rebuilt, so the rebuild and later
            // sessions both use the new category.
            SaveSelectedIndex(GetSettings(GetConfig()), mrnfDDrEIk.SelectedIndex);
            ResetView();
            RefreshView();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawingTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawingTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawingTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeNode treeNode = DerfeZoeZ6.SelectedNode;
            if (treeNode == null)
            {
                return;
            }
            // A first child with image index 10 means this node already holds group children, so
            // nothing is loaded.
            bool childrenLoaded = e.Node.Nodes != null && e.Node.Nodes.Count > 0 && e.Node.Nodes[0].ImageIndex == 10;
            if (childrenLoaded)
            {
                return;
            }
            // Drawings are loaded lazily, only for an empty group node and only when category
            // index 1 is selected.
            if (e.Node.Nodes.Count == 0 && mrnfDDrEIk.SelectedIndex == 1 && e.Node.ImageIndex == 10)
            {
                LoadNodeDrawings(e.Node);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // The base dispose runs in every case, and the field is released only on an explicit
            // dispose.
            if (disposing && p20fGCsjpk != null)
            {
                p20fGCsjpk.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
