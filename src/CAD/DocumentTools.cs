/*
 * Keeps device blocks linked through extended data, floor data and the CAD properties palette in
 * step with edits made by AutoCAD commands in one document. Begin attaches the selection and
 * command handlers and End detaches them, so both must receive the same Document. Command start
 * and end events pass state through shared fields: CADInstance.IsCopyStatus and CopyNewObjs mark
 * and collect a copy in progress, CADInstance.LastSelIds names the objects a finished command
 * acted on, and BaseTools.IsDBEventEnd is raised while handlers write to the drawing and lowered
 * in their finally blocks.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using System.Diagnostics;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using ZenleVio.CAD.DrawingTools;
using ZenleVio.Model;
using Geometry = Autodesk.AutoCAD.Geometry;

namespace ZenleVio.CAD
{
    /// <summary>
    /// Subscribes one open drawing's command and selection events and keeps linked device blocks,
    /// floor data and the object-properties panel in step after each edit. Begin and End must be
    /// called on the same Document so every handler attached is later detached.
    /// </summary>
    public class DocumentTools
    {
        /// <summary>
        /// Attached in Begin and detached in End together with the document handlers, so it follows
        /// the same document lifetime.
        /// </summary>
        private EditorTools _editorTools = new EditorTools();

        /// <summary>
        /// 解绑DocumentReactor
        /// </summary>
        /// <param name="doc"></param>
        public void End(Document doc)
        {
            // Each removal mirrors an addition in Begin; a handler added there but not removed
            // here would keep firing after End.
            doc.ImpliedSelectionChanged -= ImpliedSelectionChanged;
            doc.CommandWillStart -= doc_CommandWillStart;
            doc.CommandCancelled -= doc_CommandCancelled;
            doc.CommandFailed -= doc_CommandFailed;

            doc.CommandEnded -= doc_CommandEnded;
            // The editor-level handlers are detached after the document handlers, reversing the
            // order used in Begin.
            _editorTools.End(doc);
        }
        /// <summary>
        /// 绑定DocumentReactor
        /// </summary>
        /// <param name="doc"></param>
        public void Begin(Document doc)
        {
            // Calling Begin twice on the same document without End in between would attach every
            // handler twice, so each event would run its work twice.
            doc.ImpliedSelectionChanged += ImpliedSelectionChanged;
            doc.CommandWillStart += doc_CommandWillStart;
            doc.CommandCancelled += doc_CommandCancelled;
            doc.CommandFailed += doc_CommandFailed;

            doc.CommandEnded += doc_CommandEnded;

            _editorTools.Begin(doc);
        }

        #region 事件
        /// <summary>
        /// 共享的选择集
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImpliedSelectionChanged(object sender, EventArgs e)
        {
            // The arguments are never read, which is why doc_CommandEnded can call this handler
            // directly with nulls to refresh the palette after an edit.
            Debug.WriteLine("ImpliedSelectionChanged: 对象选择");
            using (var tr = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                try
                {
                    SelectObj();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                }
                finally
                {
                    // Committing in finally ends the transaction the same way whether SelectObj
                    // finished or threw; the exception itself is only written to the debug output.
                    tr.Commit();
                }
            }

        }

        /// <summary>
        /// 在命令结束后（例如，选择集状态没有发生修改）进程下，执行命令完成事件。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void doc_CommandEnded(object sender, CommandEventArgs e)
        {
            Debug.WriteLine("CommandEnded:" + e.GlobalCommandName);
            // The document is locked because this handler writes to the database after the command
            // has already finished.
            using (DocumentLock docLock = BaseTools.ActiveDocument.LockDocument())
            {
                using (var tr = BaseTools.CADDB.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // GlobalCommandName is the untranslated command name, so these cases match
                        // whatever language the AutoCAD interface uses.
                        switch (e.GlobalCommandName)
                        {
                            #region 移动

                            case "MOVE":
                            case "STRETCH":
                            case "DROPGEOM":
                                {
                                    // Order matters here: owner blocks are first moved to follow
                                    // their code tags, then linked objects and bin properties are
                                    // updated, and only then is the palette refreshed with the new
                                    // state.
                                    MoveEvent(tr);
                                    DynamicBlockModify(tr, false);
                                    // This call opens its own transaction, nested inside tr.
                                    ImpliedSelectionChanged(null, null);
                                    break;
                                }

                            #endregion

                            #region 旋转/镜像

                            case "MIRROR":
                            case "ROTATE":
                                {
                                    DynamicBlockModify(tr, true);
                                    break;
                                }

                            #endregion

                            #region 夹点拖动

                            case "GRIP_STRETCH":
                            case "GRIP_POPUP":
                                {
                                    // DynamicBlockModify lowers the flag again in its own finally,
                                    // so the flag is already false by the time the palette refresh
                                    // on the next lines runs.
                                    BaseTools.IsDBEventEnd = true;
                                    DynamicBlockModify(tr, true);
                                    ImpliedSelectionChanged(null, null);
                                    BaseTools.IsDBEventEnd = false;
                                    break;
                                }

                            #endregion

                            // EATTEDIT changes attribute values, so every selected block pushes
                            // its properties to the blocks it links to by handle.
                            case "EATTEDIT":
                                AttributeModify(tr);
                                break;

                            // Lowers the flag that doc_CommandWillStart raised for a save;
                            // doc_CommandFailed and doc_CommandCancelled do the same, so a save
                            // never leaves the flag set.
                            case "SAVEAS":
                            case "SAVE":
                            case "QSAVE":
                                BaseTools.IsDBEventEnd = false;
                                break;
                            case "ERASE":
                                // Removes the links, drawings and navigation entries that belong
                                // to the erased selection.
                                MakeDrawingBase.RemoveSelDevice(tr, CADInstance.LastSelIds);//删除关联对象：链接/图纸，链接导航 
                                break;
                            // Leaves copy mode, processes the objects collected during the copy,
                            // then empties the list so the next copy starts fresh.
                            case "COPY":
                                CADInstance.IsCopyStatus = false;
                                AfterCopy();
                                CADInstance.CopyNewObjs.Clear();
                                break;
                            case "COPYCLIP":
                                {
                                    // With nothing selected this returns before copy mode is set;
                                    // the return still passes through finally, so tr is committed.
                                    if (CADInstance.LastSelIds == null || CADInstance.LastSelIds.Count == 0) return;
                                    CADInstance.IsCopyStatus = true;
                                    // Emptying the list here means the following PASTECLIP sees
                                    // only the objects created by that paste; PASTECLIP itself
                                    // does not clear the list afterwards.
                                    CADInstance.CopyNewObjs.Clear();
                                    break;
                                }
                            case "PASTECLIP":
                                CADInstance.IsCopyStatus = false;
                                AfterCopy();
                                break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Any failure in the switch is only logged, and the transaction is still
                        // committed with whatever changes were made before the exception.
                        Debug.WriteLine(ex.Message);
                    }
                    finally
                    {
                        tr.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// A failed COPY is finished the same way as a completed one, so objects it had already
        /// created still receive their floor and hole data.
        /// </summary>
        private void doc_CommandFailed(object sender, CommandEventArgs e)
        {
            Debug.WriteLine("CommandFailed:" + e.GlobalCommandName);
            switch (e.GlobalCommandName)
            {
                case "SAVEAS":
                case "SAVE":
                case "QSAVE":
                    BaseTools.IsDBEventEnd = false;
                    break;
                case "COPY":
                    CADInstance.IsCopyStatus = false;
                    AfterCopy();
                    CADInstance.CopyNewObjs.Clear();
                    break;
            }
        }

        /// <summary>
        /// Same handling as doc_CommandFailed: clear the save flag, or finish an interrupted COPY.
        /// </summary>
        private void doc_CommandCancelled(object sender, CommandEventArgs e)
        {
            Debug.WriteLine("CommandCancelled" + e.GlobalCommandName);
            switch (e.GlobalCommandName)
            {
                case "SAVEAS":
                case "SAVE":
                case "QSAVE":
                    BaseTools.IsDBEventEnd = false;
                    break;
                case "COPY":
                    CADInstance.IsCopyStatus = false;
                    AfterCopy();
                    CADInstance.CopyNewObjs.Clear();
                    break;
            }
        }

        /// <summary>
        /// Flags raised here are lowered by the matching case in the ended, failed or cancelled
        /// handler. The MIRROR and ERASE cases do nothing and behave the same as an unlisted
        /// command.
        /// </summary>
        private void doc_CommandWillStart(object sender, CommandEventArgs e)
        {
            Debug.WriteLine("CommandWillStart" + e.GlobalCommandName);
            switch (e.GlobalCommandName)
            {
                case "SAVEAS":
                case "SAVE":
                case "QSAVE":
                    BaseTools.IsDBEventEnd = true;
                    break;
                case "MIRROR":
                case "ERASE":
                    break;

                case "COPY":
                    CADInstance.IsCopyStatus = true;
                    break;
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 对象选择事件
        /// </summary>
        private void SelectObj()
        {
            // Reads the current pickfirst selection.
            List<ObjectId> impliedSelIds = BlockTools.GetSelectionObjectIds(BaseTools.CADDB, BaseTools.ActiveEditor, true);
            PalettePanel cadPanel = PaletteTools.GetPalette(FSCommon.emPaletteType.CAD);
            #region 设备

            // An empty selection or a hidden panel clears the panel rather than refreshing it with
            // stale ids; a panel not yet made has nothing to clear.
            if (impliedSelIds == null || impliedSelIds.Count == 0 || cadPanel == null || !cadPanel.IsShow)
            {
                // The null-conditional calls cover both a palette that does not exist and one
                // whose content object is null.
                cadPanel?.PaletteObj?.Clear();
                return;
            }
            ((EntityPalette)cadPanel.PaletteObj).RefreshData(impliedSelIds);
            #endregion
        }

        /// <summary>
        /// 移动后，按关联对象同步设备位置
        /// </summary>
        /// <param name="transaction"></param>
        private void MoveEvent(Autodesk.AutoCAD.DatabaseServices.Transaction transaction)
        {
            // For each moved code-tag block, finds its owner and moves the owner so it keeps its
            // stored offset from the tag. For example, a tag at (100,50,0) whose CurCodePos
            // converts to (10,-5,0) puts the owner at (110,45,0).
            if (CADInstance.LastSelIds == null || CADInstance.LastSelIds.Count == 0)
                return;
            string refHandle = string.Empty;
            string[] refHandleArr = null;
            ObjectId opId = ObjectId.Null, ownerId = ObjectId.Null;
            BlockReference ownerRef = null, codeRef = null;
            Geometry.Point3d ownerPt;
            Geometry.Vector3d move;
            foreach (ObjectId selId in CADInstance.LastSelIds)
            {
                opId = ObjectId.Null;
                // Only blocks that carry a CodeTag value and no DeviceTag value are treated as
                // code tags to follow.
                if (XDataTools.GetXDataValue(selId, "CodeTag", false) == string.Empty)
                    continue;
                if (XDataTools.GetXDataValue(selId, "DeviceTag", false) != string.Empty)
                    continue;
                refHandle = XDataTools.GetXDataValue(selId, "RefHandle", false);
                if (string.IsNullOrEmpty(refHandle))
                    continue;
                // RefHandle holds handles separated by ';', each parsed as a decimal long; a
                // non-numeric entry throws and ends the whole switch in doc_CommandEnded.
                refHandleArr = refHandle.Split(';');
                if (refHandleArr == null || refHandleArr.Length == 0)
                    continue;
                foreach (string handle in refHandleArr)
                {
                    ownerId = BlockTools.GetObjectId(long.Parse(handle));
                    if (ownerId == ObjectId.Null)
                        continue;
                    if (XDataTools.GetXDataValue(ownerId, "CodeTag", false) == string.Empty)
                    {
                        // The first referenced object without a CodeTag is taken as the owner,
                        // which skips other code tags listed in the same RefHandle string.
                        opId = ownerId;
                        break;
                    }
                }
                if (opId == ObjectId.Null)
                    continue;

                // From here on, ownerId is the block being moved and opId is the code tag that
                // gives the reference position.
                ownerId = opId;
                opId = selId;
                ownerRef = (BlockReference)transaction.GetObject(ownerId, OpenMode.ForRead);
                codeRef = (BlockReference)transaction.GetObject(opId, OpenMode.ForRead);
                // The offset is stored on the code tag; a tag without one leaves its owner where
                // it is.
                string curCodePos = XDataTools.GetXDataValue(opId, "CurCodePos", false);
                if (string.IsNullOrEmpty(curCodePos))
                    continue;
                Geometry.Point3d delta = BaseTools.StringToPoint3d(curCodePos);
                move = new Geometry.Vector3d(delta.X, delta.Y, delta.Z);
                ownerPt = codeRef.Position + move;
                BlockTools.Move(ownerRef, ownerRef.Position, ownerPt);
            }
        }

        /// <summary>
        /// 动态块修改时触发事件
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="isGrip"></param>
        private void DynamicBlockModify(Autodesk.AutoCAD.DatabaseServices.Transaction transaction, bool isGrip = false)
        {
            if (CADInstance.LastSelIds == null || CADInstance.LastSelIds.Count == 0) return;
            // The flag is raised only after the empty check, so an early return never leaves it
            // set, and finally lowers it even if an exception is thrown.
            BaseTools.IsDBEventEnd = true;
            try
            {
                // All selected objects are handled in bulk first; the loop below then updates bins
                // only for ids that resolve to a root object through their RefHandle.
                MakeDrawingBase.MoveObject(transaction, CADInstance.LastSelIds, true);
                BinDrawingTools.UpdateElevationBinStyle(transaction, CADInstance.LastSelIds);

                ObjectId ownerId = ObjectId.Null;
                List<ObjectId> linkedIds = null;
                foreach (var id in CADInstance.LastSelIds)
                {
                    ownerId = MakeDrawingBase.FindRootObjByRefHandle(id);
                    if (ownerId == ObjectId.Null)
                        continue;

                    // Collects the devices linked to this id so their bin dynamic properties can
                    // be rewritten together.
                    linkedIds = MakeDrawingBase.GetRefHandleDevice(transaction, id, true);
                    BinDrawingTools.ModifyBinDynamicProp(transaction, linkedIds);
                }

            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                BaseTools.IsDBEventEnd = false;
            }
        }
        /// <summary>
        /// 属性集修改
        /// </summary>
        /// <param name="transaction"></param>
        private void AttributeModify(Autodesk.AutoCAD.DatabaseServices.Transaction transaction)
        {
            // The flag is raised before the empty check, so the early return on the next lines
            // still lowers it in finally.
            BaseTools.IsDBEventEnd = true;
            try
            {
                if (CADInstance.LastSelIds == null || CADInstance.LastSelIds.Count == 0) return;
                foreach (ObjectId selId in CADInstance.LastSelIds)
                {
                    // Null or erased ids in the recorded selection are skipped rather than opened.
                    if (selId.IsNull || selId.IsErased) continue;
                    MakeDrawingBase.ModifyPropBlockForRefHandle(transaction, selId);
                }

            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                BaseTools.IsDBEventEnd = false;
            }
        }

        /// <summary>
        /// 复制设备
        /// </summary>
        private void AfterCopy()
        {
            // Collects dynamic-block state while the transaction is open and restores it only
            // after the transaction is committed and closed.
            List<DynamicItem> dynamicItems = null;
            using (var transaction = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                BaseTools.IsDBEventEnd = true;
                try
                {
                    // Returning here leaves the method entirely: finally still commits and lowers
                    // the flag, but RestoreDynamic at the end is not reached.
                    if (CADInstance.CopyNewObjs == null || CADInstance.CopyNewObjs.Count == 0) return;
                    List<ObjectId> refreshFloorNoIds = new List<ObjectId>();
                    List<ObjectId> elevationIds = new List<ObjectId>();
                    foreach (var src in CADInstance.CopyNewObjs)
                    {
                        // Only items whose runtime type name is BlockReference or ObjectId pass
                        // this check.
                        if (src.GetType().Name != "BlockReference" && src.GetType().Name != "ObjectId") continue;

                        if (src.IsNull || src.IsErased)
                            continue;
                        if (!BlockTools.IsOwnerBlock(src))
                            continue;

                        // The DrawingStyle value sorts each copy: Device and DeviceGroup need
                        // their floor and hole data rebuilt, while Elevation and ElevationBin need
                        // their floor assignment redone from elevation.
                        if (FSCommon.emEntityStyle.Device.ToString().Equals(XDataTools.GetXDataValue(src, "DrawingStyle", false))
                            || FSCommon.emEntityStyle.DeviceGroup.ToString().Equals(XDataTools.GetXDataValue(src, "DrawingStyle", false)))
                            refreshFloorNoIds.Add(src);
                        if (FSCommon.emEntityStyle.Elevation.ToString().Equals(XDataTools.GetXDataValue(src, "DrawingStyle", false))
                            || FSCommon.emEntityStyle.ElevationBin.ToString().Equals(XDataTools.GetXDataValue(src, "DrawingStyle", false)))
                            elevationIds.Add(src);
                    }

                    // Floor numbers are updated before hole drawings are made and before the
                    // floor-copy check below reads FloorNo.
                    DeviceDrawingTools.UpdateDeviceFloor(transaction, refreshFloorNoIds);
                    DeviceDrawingTools.MakeDeviceHoleDrawing(transaction, refreshFloorNoIds, ref dynamicItems);

                    #region 刷新设备 

                    // Floors are read once and shared by the elevation update.
                    var model = DrawingTools.AxisDrawingTools.GetFloors(transaction);//获取楼层
                    DeviceDrawingTools.UpdateDeviceFloorByElevation(transaction, elevationIds, model);
                    #endregion
                    BaseAttr opAttr = null;

                    // The other axes are looked up once, outside the loop, and passed to every
                    // ChangeOtherDeviceProp call.
                    var axisHoleIds = AxisTools.FindOtherAxis();
                    foreach (var id in refreshFloorNoIds)
                    {
                        if (id.GetType().Name != "BlockReference" && id.GetType().Name != "ObjectId") continue;
                        if (id.IsNull || id.IsErased)
                            continue;
                        if (!BlockTools.IsOwnerBlock(id))
                            continue;
                        MakeDrawingBase.ChangeOtherDeviceProp(transaction, id, axisHoleIds);
                        // A device is copied to other floors only when IsCopyVirtical reads "true"
                        // and IsCopyObj reads "false", both compared case-insensitively, and
                        // FloorNo is set. For example, "True", "False" and "3" lead to a copy,
                        // while an empty IsCopyObj skips the device.
                        if (!true.ToString().ToLower().Equals(XDataTools.GetXDataValue(id, "IsCopyVirtical", false).ToLower()))
                            continue;
                        if (!false.ToString().ToLower().Equals(XDataTools.GetXDataValue(id, "IsCopyObj", false).ToLower()))
                            continue;
                        if (string.IsNullOrEmpty(XDataTools.GetXDataValue(id, "FloorNo", false)))
                            continue;
                        opAttr = PropertyTools.GetProperty(id, transaction);
                        DeviceDrawingTools.CopyDeviceForFloor(transaction, opAttr, ref dynamicItems);
                    }
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    // The transaction is committed before the flag is lowered, and both steps
                    // happen even after an exception.
                    transaction.Commit();
                    BaseTools.IsDBEventEnd = false;
                }
            }

            // Runs outside the transaction, after commit; dynamicItems stays null if neither
            // drawing call filled it.
            MakeDrawingBase.RestoreDynamic(dynamicItems);
        }

        /// <summary>
        /// 按关联句柄修改动态属性
        /// </summary>
        /// <param name="transaction"></param>
        private void DynamicPropModify(Autodesk.AutoCAD.DatabaseServices.Transaction transaction)
        {
            // For each selected id that is not null or erased, rewrites the dynamic properties of
            // the blocks it links to by handle. The flag is raised before the empty check so
            // finally always lowers it.
            BaseTools.IsDBEventEnd = true;
            try
            {
                if (CADInstance.LastSelIds == null || CADInstance.LastSelIds.Count == 0) return;
                foreach (ObjectId selId in CADInstance.LastSelIds)
                {
                    if (selId.IsNull || selId.IsErased) continue;
                    MakeDrawingBase.ModifyDynamicPropForRefHandle(transaction, selId);
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                BaseTools.IsDBEventEnd = false;
            }
        }
        #endregion
    }
}
