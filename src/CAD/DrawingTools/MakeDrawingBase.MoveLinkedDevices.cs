/*
 * Moves the linked copies of each selected device so they follow that device into its new floor
 * frame. For each selected device, it filters for owner-block devices and collects the devices
 * linked to it by RefHandle. It then puts the first DIM, SceneDIM or SOLO copy at the front as the
 * source and finds the frame that now holds the selected device. Each linked copy has its frame
 * shifted by the same floor difference and is then rebuilt through CopyDeviceToFrame. The floor
 * frame lists and elevations are built once and shared by every device, and an error on one device
 * is shown in a message box before the loop moves on.
 */
using FSCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace ZenleVio.CAD.DrawingTools
{
    public partial class MakeDrawingBase
    {
        /// <summary>
        /// 通过RefHandle属性值 回溯最开始设备
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static ObjectId FindRootObjByRefHandle(ObjectId id)
        {
            List<ObjectId> objs = RefHandleTools.GetRefHandleIds(id, true);
            if (objs == null)
            {
                return ObjectId.Null;
            }
            if (objs.Count == 0)
            {
                return ObjectId.Null;
            }
            // The order returned by GetRefHandleIds decides the root: the first entry that is
            // neither null nor erased wins, and a list with only erased entries gives
            // ObjectId.Null.
            IEnumerable<ObjectId> queryobjs = objs.Where(x => !x.IsNull && !x.IsErased);
            if (queryobjs == null || queryobjs.Count() == 0)
            {
                return ObjectId.Null;
            }
            return queryobjs.First();
        }

        /// <summary>
        /// 图册和系统图内布线施工图 同步修改
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="idlist"></param>
        public static void MoveObject(Transaction trans, List<ObjectId> idlist,bool isModifyDynamic=false)
        {
            // Nothing is built when every id is null or erased.
            if (idlist.Where(x => !x.IsNull && !x.IsErased).Count() == 0) return;
            var alllist = AxisTools.FindAllAxis();
            var otherlist = AxisTools.FindOtherAxis();
            // FloorNo values are sorted as strings, so unpadded numbers order by text (for example
            // "10" comes before "9"). A copy's floor offset is counted against positions in this
            // order.
            var floorFrames = alllist.Where(x => !x.IsNull && !x.IsErased).OrderBy(x => XDataTools.GetXDataValue(x, "FloorNo")).ToList();
            // Same floor list without entries whose FloorNo is "00904-99"; SceneDIM copies count
            // floor offsets against this list, DIM copies against floorFrames.
            var floorFramesNoRoof = alllist.Where(x => !x.IsNull && !x.IsErased && !XDataTools.GetXDataValue(x, "FloorNo").Equals("00904-99")).OrderBy(x => XDataTools.GetXDataValue(x, "FloorNo")).ToList();
            var floorExt = AxisDrawingTools.GetFloorElevations(trans);
            // When the last sorted frame's FloorNo is not "00904-99", one more elevation is added
            // above it: for example, DesignHeight 12 plus FloorHeight 3 appends 15. This runs
            // outside the per-device try, so an empty frame list or a non-numeric value ends the
            // whole call.
            if (!"00904-99".Equals(XDataTools.GetXDataValue(floorFrames.Last(), "FloorNo")))
            {
                var designheightLast = double.Parse(XDataTools.GetXDataValue(floorFrames.Last(), "DesignHeight"));
                var floorheightLast = double.Parse((XDataTools.GetXDataValue(floorFrames.Last(), "FloorHeight")));
                floorExt.Add(designheightLast + floorheightLast);
            }
            // These locals are reused across selected devices; the catch block reads
            // targetFrameOid, which still holds the previous device's frame if a failure comes
            // before it is reassigned.
            List<ObjectId> ids = null;
            ObjectId targetFrameOid = ObjectId.Null;
            ObjectId targetDeviceOid = ObjectId.Null;
            ObjectId existDeviceOid = ObjectId.Null;
            ObjectId nodeFrameoid = ObjectId.Null;

            bool isdym = false;
            string existDeviceFloorNo = null;
            string nodeFloorNo = null;

            ObjectId existDeviceTargetFrameOid = ObjectId.Null;

            int sameDeviceFloorDiff = 0;   //判断同楼层楼变数

            bool isSameDevice = false;
            string  sameDeviceFloorNo = null;
            List<ObjectId> DYMDeviceIds = null;

            foreach (ObjectId myObjectId in idlist)
            {
                // 1 定位原本目标设备 楼层
                // 2 相对原本位置移动到最新位置
                //设备信息读取

                try
                {

                    if (myObjectId.IsNull || myObjectId.IsErased) continue;

                    if (!"BlockReference".Equals((myObjectId).GetType().Name) && !"ObjectId".Equals((myObjectId).GetType().Name)) continue;
                    if (!BlockTools.IsOwnerBlock(myObjectId)) continue;

                    if (!emEntityType.Device.ToString().Equals(myObjectId.GetXDataValue("DrawingType"))) continue;

                    // Other-axis properties of the selected device are updated before its linked
                    // devices are gathered.
                    ChangeOtherDeviceProp(trans, myObjectId, otherlist);
                    ids = FindAllDeviceByRefHandle(trans, myObjectId);
                    if (ids == null || ids.Count == 0) ids = new List<ObjectId>();
                    // The selected device is added so it can be picked as the source when its own
                    // style qualifies.
                    if (!ids.Contains(myObjectId)) ids.Add(myObjectId);

                    var firstDeviceids = ids.Where(x => emEntityStyle.DIM.ToString().Equals(x.GetXDataValue("DrawingStyle")) || emEntityStyle.SceneDIM.ToString().Equals(x.GetXDataValue("DrawingStyle")) || emEntityStyle.SOLO.ToString().Equals(x.GetXDataValue("DrawingStyle")));
                    if (firstDeviceids == null || firstDeviceids.Count() == 0)
                    {
                        continue;
                    }
                    // The source goes to index 0 so it is handled first in the inner loop, which
                    // lets its sameDeviceFloorDiff reach the copies that follow. A device with no
                    // DIM, SceneDIM or SOLO link is skipped.
                    existDeviceOid = firstDeviceids.First();
                    ids.Remove(existDeviceOid);
                    ids.Insert(0, existDeviceOid);

                    // The selected device is removed so it is never copied onto itself, even when
                    // it is also the source.
                    if (ids.Contains(myObjectId)) ids.Remove(myObjectId);

                    //第三步 同层/跨层
                    targetFrameOid = FindFrameBySelectDevice(trans, emEntityType.FrameMain, myObjectId, alllist);
                    if (targetFrameOid.IsNull || targetFrameOid.IsErased) continue;

                    //读取目标图框设备楼层设备楼层
                    existDeviceFloorNo = XDataTools.GetXDataValue(myObjectId, "FloorNo");
                    nodeFloorNo = XDataTools.GetXDataValue(targetFrameOid, "FloorNo");
                    int floorDiff = 0;
                    sameDeviceFloorDiff = 0;
                    isSameDevice = false;
                    sameDeviceFloorNo = string.Empty;

                    // Only DIM and SceneDIM devices get a floor difference; every other style
                    // keeps floorDiff at 0, so its copies stay on their current floors.
                    if (emEntityStyle.SceneDIM.ToString().Equals(XDataTools.GetXDataValue(myObjectId, "DrawingStyle")) ||
                         emEntityStyle.DIM.ToString().Equals(XDataTools.GetXDataValue(myObjectId, "DrawingStyle")))
                    {
                        if (emEntityStyle.DIM.ToString().Equals(XDataTools.GetXDataValue(myObjectId, "DrawingStyle")))
                        {
                            floorDiff = DeviceDrawingTools.CalcFloorDiffInFrames(trans, floorFrames, existDeviceFloorNo, nodeFloorNo);

                        }
                        if (emEntityStyle.SceneDIM.ToString().Equals(XDataTools.GetXDataValue(myObjectId, "DrawingStyle")))
                        {
                            floorDiff = DeviceDrawingTools.CalcFloorDiffInFrames(trans, floorFramesNoRoof, existDeviceFloorNo, nodeFloorNo);

                        }
                    }


                    if (emEntityStyle.DIM.ToString().Equals(XDataTools.GetXDataValue(myObjectId, "DrawingStyle")))
                    {
                        PropertyTools.AddUpdateProperty(myObjectId, "DeviceFloor", XDataTools.GetXDataValue(targetFrameOid, "DeviceFloor"));
                        PropertyTools.AddUpdateProperty(myObjectId, "Floor", XDataTools.GetXDataValue(targetFrameOid, "Floor"));
                        PropertyTools.AddUpdateProperty(myObjectId, "FloorNo", XDataTools.GetXDataValue(targetFrameOid, "FloorNo"));
                    }

                    foreach (ObjectId oid in ids)
                    {

                        if (oid == ObjectId.Null || oid.IsErased || !BlockTools.IsOwnerBlock(oid) || !emEntityType.Device.ToString().Equals(XDataTools.GetXDataValue(oid, "DrawingType"))) continue;

                        // This is the frame of the source device, which CopyDeviceToFrame uses as
                        // the origin for placement.
                        existDeviceTargetFrameOid = FindFrameBySelectDevice(trans, emEntityType.FrameMain, existDeviceOid, alllist);
                        nodeFrameoid = FindFrameBySelectDevice(trans, emEntityType.FrameMain, oid, alllist);

                        if (nodeFrameoid.IsNull || nodeFrameoid.IsErased) continue;

                        //定位相邻设备图框楼层 1
                        isdym = AxisDrawingTools.isDYM(trans, oid);
                       
                        // DIM and SceneDIM copies move by the same floorDiff within their own
                        // frame list. When no frame exists at the shifted position, the copy is
                        // skipped.
                        if (emEntityStyle.DIM.ToString().Equals(XDataTools.GetXDataValue(oid, "DrawingStyle")))
                        {
                            nodeFrameoid = DeviceDrawingTools.CalcFloorFromDiff(trans, floorFrames, XDataTools.GetXDataValue(nodeFrameoid, "FloorNo"), floorDiff);
                            if (nodeFrameoid == ObjectId.Null) continue;
                        }

                        if (emEntityStyle.SceneDIM.ToString().Equals(XDataTools.GetXDataValue(oid, "DrawingStyle")))
                        {

                            nodeFrameoid = DeviceDrawingTools.CalcFloorFromDiff(trans, floorFramesNoRoof, XDataTools.GetXDataValue(nodeFrameoid, "FloorNo"), floorDiff);
                            if (nodeFrameoid == ObjectId.Null) continue;
                        }

                        // A copy whose frame works out to the frame now holding the selected
                        // device is left alone.
                        if (targetFrameOid.Handle.Value == nodeFrameoid.Handle.Value) continue;

                        targetDeviceOid = oid;
                        // This applies when a SOLO or SceneSOLO device drives its DIM or SceneDIM
                        // source. The source's FloorNo before the copy is recorded so the floor
                        // change can be measured afterwards.
                        if ((emEntityStyle.SceneDIM.ToString().Equals(XDataTools.GetXDataValue(oid, "DrawingStyle")) || emEntityStyle.DIM.ToString().Equals(XDataTools.GetXDataValue(oid, "DrawingStyle"))) &&
                            (emEntityStyle.SceneSOLO.ToString().Equals(XDataTools.GetXDataValue(myObjectId, "DrawingStyle")) || emEntityStyle.SOLO.ToString().Equals(XDataTools.GetXDataValue(myObjectId, "DrawingStyle"))) &&
                            existDeviceOid.Handle.Value == targetDeviceOid.Handle.Value)
                        {
                            isSameDevice = true;
                            sameDeviceFloorNo = XDataTools.GetXDataValue(targetDeviceOid, "FloorNo");
                        }
                        // CopyDeviceToFrame may replace targetDeviceOid through ref, so the
                        // dynamic-property and floor reads below use the device it returns.
                        DYMDeviceIds = CopyDeviceToFrame(trans, existDeviceOid, existDeviceTargetFrameOid, myObjectId, targetFrameOid, ref targetDeviceOid, nodeFrameoid, isdym, floorExt, floorFrames, floorFramesNoRoof, sameDeviceFloorDiff);
                        // The dynamic properties of the selected device are passed on only when
                        // the caller asks for it.
                        if(isModifyDynamic) ModifyDynamicProp(trans, myObjectId, targetDeviceOid);
                        BinDrawingTools.ModifyBinDynamicProp(trans, DYMDeviceIds);
                        if (isSameDevice)
                        {
                            // The source's floor change (before versus after the copy) is stored
                            // and passed to CopyDeviceToFrame for the remaining linked copies of
                            // this device; it resets to 0 for the next selected device.
                            sameDeviceFloorDiff = DeviceDrawingTools.CalcFloorDiff(sameDeviceFloorNo, XDataTools.GetXDataValue(targetDeviceOid, "FloorNo"));
                            isSameDevice = false;
                        }

                    }

                }
                catch (Exception e)
                {
                     // The message shows the device handle and the frame handle; the loop then
                     // goes on with the next selected id.
                     FSCommon.Utilities.MsgBox(myObjectId.Handle.Value + "_" + targetFrameOid.Handle.Value + "\r\n" + e.Message);
                }
               
            }
        }
    }
}
