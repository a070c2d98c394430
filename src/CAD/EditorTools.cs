/*
 * Highlights the blocks linked to a single selected object while a command runs. Begin attaches
 * handlers to the document editor and End detaches them. After each selection prompt, the handler
 * removes the highlights from the previous round and stores the chosen ids in
 * CADInstance.LastSelIds. When exactly one object was picked, it then highlights that object's
 * linked block references. Those references are kept in a static list so the next prompt can
 * unhighlight them, and a static flag can switch the selection handling off.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using FSCommon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ZenleVio.CAD
{
    public class EditorTools
    {
        /// <summary>
        /// While true, selection prompts are ignored, so the highlights and the stored selection
        /// stay as they are.
        /// </summary>
        public static bool isNotEnterSel = false;

        /// <summary>
        /// Shared by all instances, it holds the references highlighted in the last round until the
        /// next prompt result unhighlights them.
        /// </summary>
        private static List<BlockReference> OldSelBlocks = null;

        /// <summary>
        ///  命令开始，即用户开始选择了
        /// </summary>
        /// <param name="doc"></param>
        public void Begin(Document doc)
        {
            Editor ed = doc.Editor;
            // Calling Begin twice attaches each handler twice, so each prompt would then be
            // handled twice.
            ed.PointMonitor += Ed_PointMonitor;
            ed.PromptedForSelection += Ed_PromptedForSelection;
        }

        /// <summary>
        ///  中断，从弹出窗体退出了
        /// </summary>
        /// <param name="doc"></param>
        public void End(Document doc)
        {
            // Stopping forgets the last selection, so HighlightLinkedBlocks and GetCurObj must not
            // run until a new selection fills it.
            CADInstance.LastSelIds = null;
            Editor ed = doc.Editor;
            try
            {
                ed.PointMonitor -= Ed_PointMonitor;
                ed.PromptedForSelection -= Ed_PromptedForSelection;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }


        //系统获取光标上的对象.
        private ObjectId GetCurObj(Transaction tr)
        {
            List<ObjectId> res = null;
            //1.首先查找1个，判断当前选择的是图块还是实体；
            res = DrawingTools.MakeDrawingBase.FindDeviceByRefHandle(tr, CADInstance.LastSelIds.First(), emEntityStyle.Style, emEntityType.Block, false);
            string copyVertical = XDataTools.GetXDataValue(CADInstance.LastSelIds.First(), "IsCopyVirtical", false);
            bool mark = true;
            // This is true only when the XData value reads "true" in any letter case, since
            // mark.ToString() gives "True".
            bool add = mark.ToString().ToLower().Equals(copyVertical.ToLower());
            if (add)
            {
                res.Add(CADInstance.LastSelIds.First());
                // Picks the first candidate not marked IsCopyObj as the only result. For example,
                // with [A, B, S] where only A is marked, B is returned. If every candidate is
                // marked, all stay and the first is returned.
                foreach (ObjectId item in res)
                {
                    mark = true;
                    if (mark.ToString().ToLower().Equals(XDataTools.GetXDataValue(item, "IsCopyObj", false).ToLower()))
                    {
                        continue;
                    }
                    // Clearing the list inside the foreach is only possible because the loop
                    // breaks right after.
                    res.Clear();
                    res.Add(item);
                    break;
                }
            }
            if (res == null || res.Count() == 0)
            {
                return ObjectId.Null;
            }
            return res.First();
        }

        /// <summary>
        ///  高亮所选对象的关联图块；
        /// </summary>
        ///
        private void HighlightLinkedBlocks()
        {
            // Linked blocks are shown for a single selection only.
            if (CADInstance.LastSelIds.Count != 1)
            {
                return;
            }
            using (Transaction tr = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                try
                {
                    ObjectId id = GetCurObj(tr);
                    // When no device is found, the selected object itself is the source of the
                    // links.
                    if (id == ObjectId.Null) id = CADInstance.LastSelIds.First();
                    var ids = id.GetRefHandleIds(true);
                    if (ids == null || ids.Count() == 0) return;
                    ids.Add(id);//放最后；

                    if (OldSelBlocks == null) OldSelBlocks = new List<BlockReference>();

                    BlockReference blockRef = null;
                    foreach (ObjectId obj in ids)
                    {
                        if (obj.IsNull || obj.IsErased)
                        {
                            continue;
                        }
                        blockRef = (BlockReference)tr.GetObject(obj, OpenMode.ForRead);
                        if (blockRef == null)
                        {
                            continue;
                        }
                        // The selected object is left as it is, and only its linked references are
                        // highlighted and remembered.
                        if (blockRef.Handle.Value == CADInstance.LastSelIds.First().Handle.Value)
                        {
                            continue;
                        }
                        blockRef.Highlight();
                        OldSelBlocks.Add(blockRef);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    // Committing in finally ends the transaction even after an error or after the
                    // early return when there are no links.
                    tr.Commit();
                }
            }
        }

        private void UnhighlightLinkedBlocks()
        {
            if (OldSelBlocks == null || OldSelBlocks.Count() == 0)
            {
                return;
            }
            // The references were opened in a transaction that has ended, so each is opened again
            // (also when erased since) to take its highlight off.
            using (Transaction tr = OldSelBlocks[0].Database.TransactionManager.StartTransaction())
            {
                foreach (var obj in OldSelBlocks)
                {
                    ((BlockReference)tr.GetObject(obj.ObjectId, OpenMode.ForRead, true)).Unhighlight();
                }
                tr.Commit();
            }
            OldSelBlocks.Clear();
        }

        /// <summary>
        ///  即时选择工具；
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ed_PromptedForSelection(object sender, PromptSelectionResultEventArgs e)
        {
            if (isNotEnterSel)
            {
                return;
            }
            // The previous round's highlights come off before the result is checked, so even a
            // cancelled prompt clears them.
            UnhighlightLinkedBlocks();
            bool isSelEnterKey = e.Result.Status == PromptStatus.OK;
            if (!isSelEnterKey)
            {
                return;
            }

            // LastSelIds is created on first use, because End sets it to null.
            if (CADInstance.LastSelIds == null) CADInstance.LastSelIds = new List<ObjectId>();
            else CADInstance.LastSelIds.Clear();

            ObjectId[] selIds = e.Result.Value.GetObjectIds();
            if (selIds == null || selIds.Count() == 0)
            {
                CADInstance.LastSelIds.Clear();
                return;
            }

            CADInstance.LastSelIds.AddRange(selIds);

            // With several objects selected, the ids are stored but nothing is highlighted.
            if (selIds.Count() == 1)
            {
                HighlightLinkedBlocks();
            }
        }
        
        /// <summary>
        /// Attached by Begin, but does nothing on cursor moves.
        /// </summary>
        private void Ed_PointMonitor(object sender, PointMonitorEventArgs e)
        {
            
        }

        private void Ed_SelectionRemoved(object sender, SelectionRemovedEventArgs e)
        {
            // Writes only the count of removed objects to debug output.
            Debug.WriteLine("SelectionRemoved:" + e.Selection.Count);
        }

        private void Ed_SelectionAdded(object sender, SelectionAddedEventArgs e)
        {
            // Writes only the count of added objects to debug output.
            Debug.WriteLine("SelectionAdded:" + e.Selection.Count);
        }
    }
}
