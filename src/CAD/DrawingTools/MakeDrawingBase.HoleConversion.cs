/*
 * Converts devices between drawing views. For each device it either places a new counterpart block
 * under a target frame or reuses and moves an existing one; point and horizontal styles are handed
 * to the elevation placement routine instead. PutOtherBlock walks the device dictionary and, for
 * the HoleVFrmae style, calls MoveHoleFrameTarget in the Shag direction. Devices that call defers,
 * because their image row flags IsInvertedEmbed, are passed into a second call against the next
 * frame of the same drawing style in GroupName order. MoveHoleFrameTarget follows ref-handle
 * links, uses FloorNo to decide whether a counterpart already exists on the target floor, and
 * otherwise places a new block from the image row and writes its properties, two-way links and
 * layer. All work runs inside the caller's transaction, and newids is shared by reference so both
 * calls append to one list.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZenleVio.Model;
using FSConfig;
using FSCommon;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 绘制绘图工具基类库
    /// </summary>
    public partial class MakeDrawingBase
    {
        #region 通用转化

        /// <summary>
        /// 通用转化图纸
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="verticalFrame"></param>
        /// <param name="targetFrame"></param>
        /// <param name="devices"></param>
        /// <param name="style"></param>
        /// <param name="dynamicItems"></param>
        /// <param name="isMakeBin">是否创建施工器材转化</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Dictionary<long, List<ObjectId>> PutOtherBlock(Transaction trans, BlockReference verticalFrame, BlockReference targetFrame, Dictionary<ObjectId, BaseAttr> devices,
                                                                            emEntityStyle style, ref List<DynamicItem> dynamicItems, bool isMakeBin = false)
        {
            // targetStyle is compared below with each axis's DrawingStyle, and the axis list is
            // fetched once and reused for every device.
            string targetStyle = XDataTools.GetXDataValue(targetFrame, "DrawingStyle");
            List<ObjectId> axis = AxisTools.FindAllAxis();
            ObjectId findAxis = ObjectId.Null;
            string[] refHandlesArray = null;
            // Maps each source device's handle value to the blocks produced for it; Dictionary.Add
            // throws if a handle value repeats.
            Dictionary<long, List<ObjectId>> backInvertedDic = new Dictionary<long, List<ObjectId>>();
            foreach (var keyValuePair in devices)
            {
                #region 暗装跨轴理暗装

                if (!string.IsNullOrEmpty(keyValuePair.Value.RefHandle))
                {
                    // RefHandle holds handle values separated by ';'; empty pieces are dropped,
                    // and long.Parse throws on a piece that is not a number.
                    refHandlesArray = keyValuePair.Value.RefHandle.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var refHandle in refHandlesArray)
                    {
                        findAxis = BlockTools.GetObjectId(long.Parse(refHandle));

                        if (findAxis == ObjectId.Null)
                        {
                            continue;
                        }
                        if (targetStyle == XDataTools.GetXDataValue(findAxis, "DrawingStyle", false))
                        {
                            if (FindFrameBySelectDevice(trans, emEntityType.Frame, findAxis, axis).Handle.Value == targetFrame.Handle.Value)
                            {
                                continue;
                            }
                        }
                    }
                }

                #endregion

                // Only these three styles do any work; a device with any other style gets no entry
                // in the result.
                switch (style)
                {
                    case emEntityStyle.HoleVFrmae:
                        // newids starts null so MoveHoleFrameTarget creates it, and the same list
                        // goes by ref into the second call. The dictionary entry therefore holds
                        // the blocks placed by both calls; it may be empty but is never null.
                        List<ObjectId> newids = null;
                        // The returned list holds devices deferred because their image row has
                        // IsInvertedEmbed "Y" and they are not yet in curInvertedList (null here),
                        // not the placed blocks.
                        List<ObjectId> holeFrames = MoveHoleFrameTarget(trans, emEntityType.Frame, new List<ObjectId>() { keyValuePair.Key }, verticalFrame, targetFrame, emHoleDirection.Shag, null, ref newids);
                        if (holeFrames != null && holeFrames.Count > 0)
                        {
                            // Candidate frames are the axes sharing targetFrame's DrawingStyle,
                            // sorted by GroupName so that "next frame" is defined. Example: groups
                            // "A","B","C" with target "B" gives index 1, then 2, so frame "C" is
                            // used; with target "C" the index becomes 3, equal to Count, and there
                            // is no second pass; a target not in the list gives -1 and also no
                            // second pass.
                            List<ObjectId> allFrames = axis.Where(m => targetStyle.Equals(XDataTools.GetXDataValue(m, "DrawingStyle", false))).ToList();
                            var frames = allFrames.Select(f => new
                            {
                                GroupName = XDataTools.GetXDataValue(f, "GroupName", false),
                                ObjectID = f,
                                BR = (BlockReference)trans.GetObject(f, OpenMode.ForRead)
                            }).ToList();
                            frames = frames.OrderBy(m => m.GroupName).ToList();
                            var index = frames.FindIndex(f => f.ObjectID == targetFrame.ObjectId);
                            if (index != -1)
                            {
                                index++;
                                if (index < frames.Count)
                                {
                                    var nextTargetFrame = frames[index].BR;
                                    // holeFrames is passed as curInvertedList, so the deferred
                                    // device now takes the already-inverted branch. It is placed
                                    // using its own frame's position and the next frame's anchor,
                                    // and any new block is appended to the same newids.
                                    MoveHoleFrameTarget(trans, emEntityType.Frame, new List<ObjectId>() { keyValuePair.Key }, verticalFrame,
                                        nextTargetFrame, emHoleDirection.Shag, holeFrames, ref newids);
                                }
                            }
                        }
                        backInvertedDic.Add(keyValuePair.Key.Handle.Value, newids);
                        break;
                    case emEntityStyle.HoleV://点位
                    case emEntityStyle.HoleH://横局
                        // HoleV and HoleH share one path: the single device is opened for read and
                        // placed by floor using the vertical frame's design height.
                        BlockReference blkref = (BlockReference)trans.GetObject(keyValuePair.Key, OpenMode.ForRead);
                        // DesignHeight comes from the vertical frame; Double.Parse throws if that
                        // value is not a number.
                        string designH = XDataTools.GetXDataValue(verticalFrame, "DesignHeight");
                        backInvertedDic.Add(keyValuePair.Key.Handle.Value, PutAndMoveElevationDeviceByFloor(trans, style, new List<BlockReference>() { blkref }, Double.Parse(designH), verticalFrame, targetFrame, ref dynamicItems, false, isMakeBin));
                        break;
                }
            }

            return backInvertedDic;
        }

        /// <summary>
        /// 转化标记样式图层
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="handleType"></param>
        /// <param name="devicelist"></param>
        /// <param name="verticalFrame"></param>
        /// <param name="holeFrame"></param>
        /// <param name="holeDirection"></param>
        /// <param name="curInvertedList"></param>
        /// <param name="newids"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected static List<ObjectId> MoveHoleFrameTarget(Transaction trans, emEntityType handleType, List<ObjectId> devicelist, BlockReference verticalFrame,
                                                        BlockReference holeFrame, emHoleDirection holeDirection, List<ObjectId> curInvertedList, ref List<ObjectId> newids)
        {
            string noFixedMessage = string.Empty;
            string refhandle = string.Empty;
            string groupName = string.Empty;
            ObjectId newId = ObjectId.Null, findfloorId = ObjectId.Null;
            DataRow row = null;
            BaseAttr attr;
            BlockReference findHFrame = null;
            // backInverted collects only devices deferred for a later pass. Newly placed blocks go
            // to newids instead, which is created when the caller passes null and appended to
            // otherwise.
            List<ObjectId> backInverted = new List<ObjectId>();
            if (newids == null) newids = new List<ObjectId>();
            // The hole drawing passes Up for the Shag direction and Down for the Embed direction.
            if (holeDirection == emHoleDirection.Up) holeDirection = emHoleDirection.Shag;
            else if (holeDirection == emHoleDirection.Down) holeDirection = emHoleDirection.Embed;
            foreach (var id in devicelist)
            {
                newId = ObjectId.Null;
                row = null;
                // Without a GroupName no image row can be matched, so the device is skipped.
                groupName = XDataTools.GetXDataValue(id, "GroupName", false);
                if (string.IsNullOrEmpty(groupName))
                {
                    noFixedMessage = noFixedMessage + id.Handle.Value.ToString() + Internationalize.GetResourceString("ERR_NOTVALID") + "\r\n";
                    continue;
                }
                // A Frame handle type uses the axis anchor and any other type uses the frame
                // anchor. Both points depend only on the frames, not on the device.
                Point3d verticalPoint = handleType == emEntityType.Frame ? GetAxisAnchorPoint(verticalFrame) : GetFrameAnchorPoint(verticalFrame);
                Point3d holePoint = handleType == emEntityType.Frame ? GetAxisAnchorPoint(holeFrame) : GetFrameAnchorPoint(holeFrame);
                // refhandle is empty when no linked devices are found, so a device never reuses
                // the links of the one before it.
                var findDevices = FindAllDeviceByRefHandle(trans, id, true);
                refhandle = string.Empty;
                if (findDevices != null && findDevices.Count > 0)
                    refhandle = string.Join(";", findDevices.Select(m => m.Handle.Value.ToString()).ToArray());
                bool isNewPlaced = false;
                List<string> handles = null;
                //暗装转明装增加一个判断条件，看refhandle中已转过的施工器材是否与当前视角中已转的施工器材是同一个，这样才
                //可以不用转，否则要转了
                if (holeDirection == emHoleDirection.Shag) handles = RefHandleTools.GetRefHandlesOfStyle(refhandle, emEntityStyle.HoleVFrmae);
                else handles = RefHandleTools.GetRefHandlesOfStyle(refhandle, emEntityStyle.HoleHFrmae);
                // isExisted becomes true when some linked counterpart already sits on the floor
                // being targeted, comparing FloorNo strings.
                bool isExisted = false;
                if (handles != null && handles.Count > 0)
                {
                    foreach (string handle in handles)
                    {
                        findfloorId = BlockTools.GetObjectId(long.Parse(handle));
                        if (findfloorId == ObjectId.Null)
                        {
                            continue;
                        }
                        // true.ToString().ToUpper() is "TRUE", so this checks the source's
                        // IsInvertedEmbed XData against "true" ignoring case. For such an Embed
                        // device, the floor to match is that of the horizontal hole frame found
                        // for the device's own Floor, not holeFrame.
                        if (holeDirection == emHoleDirection.Embed && true.ToString().ToUpper().Equals(XDataTools.GetXDataValue(id, "IsInvertedEmbed", false).ToUpper()))
                        {
                            BlockReference tempHFrame = FindFloor(trans, emEntityStyle.HoleHFrmae, emEntityType.Frame, XDataTools.GetXDataValue(id, "Floor", false), emFindFloor.Horizontal);
                            if (tempHFrame != null && XDataTools.GetXDataValue(findfloorId, "FloorNo", false) == XDataTools.GetXDataValue(tempHFrame, "FloorNo"))
                            {
                                isExisted = true;
                                break;
                            }
                        }
                        else if (XDataTools.GetXDataValue(findfloorId, "FloorNo", false) == XDataTools.GetXDataValue(holeFrame, "FloorNo"))
                        {
                            isExisted = true;
                            break;
                        }
                    }
                }
                // Placement happens when no counterpart of the wanted style is on the target
                // floor. An empty or null handle list also leaves isExisted false, so this amounts
                // to !isExisted.
                if (handles == null || handles.Count == 0 || !isExisted)
                {
                    if (holeDirection == emHoleDirection.Shag)
                    {
                        // A group with no HoleVFrmae image row is skipped entirely, without the
                        // fallback lookup below.
                        row = CADUtilities.GetImageRowForGroupName(groupName, emEntityStyle.HoleVFrmae.ToString());
                        if (row == null)
                        {
                            continue;
                        }
                        //暗装转明装打横管时，多层的横管仅出来一个，有两个因素，一个是暗装框的身上本来就有横管，还有一个就是，本来暗装框下面有横管，
                        //但是转了前几个施工器材后，占住了，根据这个设计，如果存在curInvertedList，即：当前框下已经转过的施工器材
                        //那么增加一个名为IsInvertedEmbed,中文名为“暗装转是否带套管”，这个需求仅打横管与点位时使用，因为桥架是依据横管来画的
                        bool notYetInverted = true;
                        // A device found in curInvertedList (compared by handle value) was
                        // deferred by an earlier call on the previous frame.
                        if (curInvertedList != null && curInvertedList.Count > 0)
                        {
                            var findids = curInvertedList.Where(m => m.Handle.Value.ToString() == id.Handle.Value.ToString());
                            if (findids != null && findids.Count() > 0)
                                notYetInverted = false;
                        }
                        string invertedEmbedFlag = row["IsInvertedEmbed"].ToString();
                        // The row flag picks one of three cases. "Y" on the first pass defers the
                        // device and places nothing now. "Y" on the second pass places it with its
                        // own frame's Position in place of verticalPoint. Anything else places it
                        // between verticalPoint and holePoint.
                        if ("Y".Equals(invertedEmbedFlag) && notYetInverted)
                        {
                            backInverted.Add(id);
                        }
                        else if ("Y".Equals(invertedEmbedFlag) && !notYetInverted)
                        {
                            // If the device's own frame cannot be found, the device is skipped.
                            ObjectId deviceFrameId = FindFrameBySelectDevice(trans, emEntityType.Frame, id, null);
                            if (deviceFrameId == ObjectId.Null)
                            {
                                continue;
                            }
                            BlockReference br = (BlockReference)trans.GetObject(deviceFrameId, OpenMode.ForRead);
                            newId = PutTargetObject(trans, row, groupName, id, br.Position, holePoint);
                            isNewPlaced = true;
                        }
                        else
                        {
                            newId = PutTargetObject(trans, row, groupName, id, verticalPoint, holePoint);
                            isNewPlaced = true;
                        }
                    }
                    else
                    {
                        row = CADUtilities.GetImageRowForGroupName(groupName, emEntityStyle.HoleHFrmae.ToString());
                        if (row == null)
                            continue;
                        // The Embed direction passes the two anchor points in the reverse order to
                        // the Shag call above.
                        newId = PutTargetObject(trans, row, groupName, id, holePoint, verticalPoint);
                        isNewPlaced = true;
                    }
                }

                // No new block means a counterpart already exists on the floor or the device was
                // deferred. The existing counterpart is then looked up among the links by FloorNo:
                // Embed uses holeFrame's floor and Shag uses verticalFrame's. If none is found,
                // the device is skipped.
                if (newId == ObjectId.Null)
                {
                    if (holeDirection == emHoleDirection.Embed)
                        newId = FindStyleObjForRefHandle(handles, emEntityStyle.HoleHFrmae, XDataTools.GetXDataValue(holeFrame, "FloorNo"));
                    else
                        newId = FindStyleObjForRefHandle(handles, emEntityStyle.HoleVFrmae, XDataTools.GetXDataValue(verticalFrame, "FloorNo"));

                    if (newId == ObjectId.Null)
                    {
                        noFixedMessage = noFixedMessage + refhandle + Internationalize.GetResourceString("ERR_NOTVALID") + "\r\n";
                        continue;
                    }
                }
                if (newId == ObjectId.Null)
                {
                    continue;
                }

                #region 更新属性

                // The new block's attributes are built from the image row, with Floor and FloorNo
                // from holeFrame. The copy flags come from the source: empty gives false,
                // otherwise bool.Parse, which throws on other text. DeviceFloor defaults to 本层
                // when holeFrame has none.
                if (isNewPlaced)
                {
                    attr = PropertyTools.NewAttr(row, BlockTools.BlockName(newId));
                    attr.Handle = newId.Handle.Value;
                    attr.Floor = XDataTools.GetXDataValue(holeFrame, "Floor");
                    attr.FloorNo = XDataTools.GetXDataValue(holeFrame, "FloorNo");
                    ((EntityAttr)attr).IsCopyObj = !string.IsNullOrEmpty(XDataTools.GetXDataValue(id, "IsCopyObj", false)) ? bool.Parse(XDataTools.GetXDataValue(id, "IsCopyObj", false)) : false;
                    ((EntityAttr)attr).IsCopyVirtical = !string.IsNullOrEmpty(XDataTools.GetXDataValue(id, "IsCopyVirtical", false)) ? bool.Parse(XDataTools.GetXDataValue(id, "IsCopyVirtical", false)) : false;
                    attr.DeviceFloor = string.IsNullOrEmpty(XDataTools.GetXDataValue(holeFrame, "DeviceFloor")) ? emFloor.本层 : (emFloor)Enum.Parse(typeof(emFloor), XDataTools.GetXDataValue(holeFrame, "DeviceFloor"));
                    PropertyTools.AddUpdateProperty(newId, attr);
                    // Links are written in both directions, so each block refers to the other in
                    // its ref handles.
                    RefHandleTools.AddRefHandle(newId, id);
                    RefHandleTools.AddRefHandle(id, newId);

                    BlockTools.SetLayer(newId, attr);
                    // Only newly placed blocks go into newids; reused counterparts are moved but
                    // not reported.
                    newids.Add(newId);
                }
                else
                {
                    #region 更新位置

                    // An existing counterpart is repositioned instead of recreated, using the same
                    // anchor points as placement.
                    if (holeDirection == emHoleDirection.Embed)
                    {
                        // An inverted embed device is positioned against the horizontal frame of
                        // the vertical frame's floor; without such a frame it is not moved.
                        if (IsInvertedEmbed(id))
                        {
                            string hframeFloor = XDataTools.GetXDataValue(verticalFrame, "Floor");
                            findHFrame = FindFloor(trans, emEntityStyle.HoleHFrmae, handleType, hframeFloor, emFindFloor.Horizontal);
                            if (findHFrame != null)
                                UpdateObjectPosition(trans, id, newId, holePoint, findHFrame.Position);
                        }
                        else
                            UpdateObjectPosition(trans, id, newId, holePoint, verticalPoint);
                    }
                    else if (holeDirection == emHoleDirection.Shag)
                    {
                        // In the Shag direction the inverted flag is read from the counterpart,
                        // not from the source; without a vertical frame it is not moved.
                        if (IsInvertedEmbed(newId))
                        {
                            string hframeFloor = XDataTools.GetXDataValue(holeFrame, "Floor");
                            findHFrame = FindFloor(trans, emEntityStyle.HoleVFrmae, handleType, hframeFloor, emFindFloor.Verttical);
                            if (findHFrame != null)
                                UpdateObjectPosition(trans, id, newId, verticalPoint, findHFrame.Position);
                        }
                        else
                            UpdateObjectPosition(trans, id, newId, verticalPoint, holePoint);
                    }

                    #endregion
                }

                // Dynamic block properties are copied only when both the source and the
                // counterpart are dynamic.
                if (DynamicBlockTools.IsDynamic(id) && DynamicBlockTools.IsDynamic(newId))
                    ModifyDynamicProp(trans, id, newId, true);
                // The hole tag is rebuilt on the counterpart for Shag and on the source device for
                // Embed; newId is never null at this point.
                if (holeDirection == emHoleDirection.Shag)
                {
                    RebuildHoleTag(trans, new List<BlockReference>() { (BlockReference)trans.GetObject(newId, OpenMode.ForRead) }, emHoleTagStyle.Hole);
                }
                else if (holeDirection == emHoleDirection.Embed)
                {
                    RebuildHoleTag(trans, new List<BlockReference>() { (BlockReference)trans.GetObject(id, OpenMode.ForRead) }, emHoleTagStyle.Hole);
                }

                #endregion
            }
            // Only deferred devices are returned; PutOtherBlock uses a non-empty result to start
            // the second pass on the next frame.
            return backInverted;
        }

        #endregion


    }
}
