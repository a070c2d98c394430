/*
 * Keeps device blocks in the elevation, vertical, section and cross-section drawing views in step
 * when one of them is moved, all inside the caller's open transaction. Each public method starts
 * from the moved blocks and reaches their counterparts, either through RefHandle links or through
 * axis blocks whose insertion point matches a block's position. It then finds the drawing frame
 * that holds each counterpart, repositions the counterpart from the source block's place relative
 * to its own frame, and copies the "OffsetHeight" extended data to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using FSCommon;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Geometry;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.Runtime;
using ZenleVio.CAD;
using System.Security;
using CZStudio.CommonLibrary.GeneralLibrary;
using System.Net.Mail;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Forms;


namespace ZenleVio.CAD.DrawingTools
{
    public partial class MakeDrawingBase
    {
        #region
        /// <summary>
        /// 当标高视图中的设备发生移动时，同步移动原点设备到本楼层标高相同高度
        /// </summary>
        /// <param name="trans">事务</param>
        /// <param name="frame">带入的图框</param>
        /// <param name="style">绘图样式</param>
        /// <param name="targetStyle"></param>
        /// <param name="ids">需要修改的id列表</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MoveElevationDeviceByElevationView(Transaction trans, ObjectId frame, emEntityStyle style, emEntityStyle targetStyle, List<ObjectId> ids)
        {
            #region 检查参数
            List<BlockReference> objs = BlockTools.OpenBlockReferences(trans, ids);//获取传入的定位轴、设备、图框对象列表
            if (objs == null || objs.Count == 0) return;
            BlockReference frameBr = (BlockReference)trans.GetObject(frame, OpenMode.ForRead);
            List<ObjectId> axisIds = AxisTools.FindAllAxis();//获取所有定位轴
            // Only axes of the target drawing style take part; with none there is no frame to map
            // onto, so nothing is moved.
            List<BlockReference> axes = GetAxis(trans, axisIds, targetStyle);
            if (axes == null || axes.Count == 0) return;
            #endregion

            List<BlockReference> deviceList = new List<BlockReference>();
            List<BlockReference> deviceListByRefHandle = null;
            List<BlockReference> objNewList = new List<BlockReference>();
            // Builds two parallel lists so that objs[i] is always the moved source for
            // deviceList[i]. A source with no linked target-style devices is paired with itself; a
            // source with three linked devices is added three times.
            foreach (BlockReference obj in objs)
            {
                deviceListByRefHandle = FindDeviceByRefHandle(trans, obj.ObjectId, targetStyle);
                if (deviceListByRefHandle == null || deviceListByRefHandle.Count == 0)
                {
                    deviceList.Add(obj);
                    objNewList.Add(obj);
                }
                else
                {
                    deviceList.AddRange(deviceListByRefHandle);
                    foreach (var item in deviceListByRefHandle)
                    {
                        objNewList.Add(obj);
                    }
                }
            }
            objs = objNewList;
            double deltaY = 0, deltaX = 0;
            ObjectId findFrameId;
            BlockReference findFrame = null;

            for (int i = 0; i < deviceList.Count; i++)//响应修改设备列表获取对应轴，通过轴找图框，计算增量，重定位标高位置
            {
                if (deviceList[i] == null) { continue; }
                // The frame is searched among the target-style axes only.
                findFrameId = FindFrameBySelectDevice(trans, emEntityType.ImageFrame, deviceList[i].ObjectId, axes.ConvertAll(x => x.ObjectId));
                // Devices with no frame found are skipped without stopping the loop, as in
                // MoveVerticalViewByElevationDevice.
                if (findFrameId == ObjectId.Null) continue;
                findFrame = (BlockReference)trans.GetObject(findFrameId, OpenMode.ForRead);
                if (!deviceList[i].IsWriteEnabled) deviceList[i].UpgradeOpen();
                // The delta is the source block's offset from the frame passed in, e.g. source
                // (1050, 2300) minus frame (1000, 2000) gives (50, 300).
                deltaY = objs[i].Position.Y - frameBr.Position.Y;
                deltaX = objs[i].Position.X - frameBr.Position.X;
                // When both frames carry the same "DrawingStyle" value, both offsets are applied,
                // so a found frame at (5000, 2000) puts the device at (5050, 2300).
                if (XDataTools.GetXDataValue(frameBr, "DrawingStyle") == XDataTools.GetXDataValue(findFrame, "DrawingStyle"))
                {
                    deviceList[i].Position = new Point3d(findFrame.Position.X + deltaX, findFrame.Position.Y + deltaY, 0);
                }
                else
                {
                    // For frames of different styles only the vertical offset carries over and the
                    // device keeps its own X.
                    deviceList[i].Position = new Point3d(deviceList[i].Position.X, findFrame.Position.Y + deltaY, 0);
                }

                // The source's height value is copied both to the device and to every object
                // linked to it, so the linked objects keep the same "OffsetHeight".
                XDataTools.ModXData(deviceList[i], "OffsetHeight", XDataTools.GetXDataValue(objs[i], "OffsetHeight"));
                List<ObjectId> linkedIds = RefHandleTools.GetRefHandleIds(deviceList[i].ObjectId, true);
                if (linkedIds != null && linkedIds.Count > 0)
                {
                    foreach (ObjectId item in linkedIds) XDataTools.ModXData(item, "OffsetHeight", XDataTools.GetXDataValue(objs[i], "OffsetHeight"));
                }
                deviceList[i].DowngradeOpen();

                // Dynamic block properties are copied only when both the source and the device are
                // dynamic blocks.
                if (DynamicBlockTools.IsDynamic(objs[i].ObjectId) && DynamicBlockTools.IsDynamic(deviceList[i].ObjectId))
                    ModifyDynamicProp(trans, objs[i].ObjectId, deviceList[i].ObjectId, true);
            }
        }

        /// <summary>
        /// 当竖向视图中的设备发生移动时，同步移动原点设备到上下楼层标高位置相同
        /// </summary>
        /// <param name="trans">事务</param>
        /// <param name="frame">图框</param>
        /// <param name="style">绘图样式</param>
        /// <param name="ids">需要修改的定位轴、设备、图框id列表</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MoveVerticalDeviceByVerticalView(Transaction trans, ObjectId frame, emEntityStyle style, List<ObjectId> ids)
        {
            // Only elevation-view axes are candidates. An empty set raises an exception rather
            // than returning silently, unlike the other three methods.
            List<ObjectId> axisIds = AxisTools.FindAllAxis(emEntityStyle.ElevationView, emEntityType.ImageFrame);//获取所有标高定位轴
            if (axisIds.Count == 0) throw new System.Exception(Internationalize.GetResourceString("ERR_NOTFRAME"));

            List<ObjectId> deviceIds = null;
            BlockReference targetFrame = null;
            BlockReference deviceFrame = null;

            foreach (var item in ids)
            {
                #region 竖向视图修改只同步修改标高视图设备，非标高视图不处理
                // An axis counts as the item's frame when its insertion point equals the item's
                // position under Point3d ==. The query is lazy, so Count() and First() each open
                // and compare the axes again.
                IEnumerable<ObjectId> deviceFrames = axisIds.Where(_ => ((BlockReference)trans.GetObject(_, OpenMode.ForRead)).Position == ((BlockReference)trans.GetObject(item, OpenMode.ForRead)).Position);
                if (deviceFrames == null || deviceFrames.Count() == 0)
                {
                    continue;
                }
                else
                {
                    targetFrame = (BlockReference)trans.GetObject(deviceFrames.First(), OpenMode.ForRead);
                }
                #endregion

                #region 查找标高对应RefHandle
                deviceIds = RefHandleTools.GetRefHandleIds(item, true);
                if (deviceIds == null || deviceIds.Count == 0)
                {
                    continue;
                }
                // Only linked objects whose "DrawingStyle" is the elevation view are kept; links
                // into any other view are ignored here.
                deviceIds = deviceIds.Where(_ => XDataTools.GetXDataValue(_, "DrawingStyle") == emEntityStyle.ElevationView.ToString()).ToList();
                #endregion

                #region 通过RefHandle定位图框，并对比图框位置计算
                foreach (var id in deviceIds)
                {
                    // The item itself is skipped if it appears among its own links.
                    if ((item.Handle.Value == id.Handle.Value)) continue;
                    // Comparing "FloorNo" keeps the change from being pushed onto elevation
                    // devices on the item's own floor.
                    if ((XDataTools.GetXDataValue(item, "FloorNo", false) == XDataTools.GetXDataValue(id, "FloorNo", false))) continue;//如果是本层的标高设备不同步修改
                    // The linked device's frame is found by the same position match, so a device
                    // that does not sit exactly on an axis insertion point is left alone.
                    IEnumerable<ObjectId> axis = axisIds.Where(_ => ((BlockReference)trans.GetObject(_, OpenMode.ForRead)).Position == ((BlockReference)trans.GetObject(id, OpenMode.ForRead)).Position);//查找跟标高设备连接的图面对应轴
                    if (axis == null || axis.Count() == 0) continue;

                    //添加带入轴信息
                    deviceFrame = (BlockReference)trans.GetObject(axis.First(), OpenMode.ForRead);

                    //更新标高设备的坐标信息
                    UpdateObjectPosition(trans, item, id, targetFrame.Position, deviceFrame.Position);


                }
                #endregion
            }
        }

        /// <summary>
        /// 当竖向视图中的设备发生移动时，同步移动标高视图对象同层高度
        /// </summary>
        /// <param name="trans">事务</param>
        /// <param name="frame">带入的图框</param>
        /// <param name="style">绘图样式</param>
        /// <param name="ids">需要修改的id列表</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MoveElevationDeviceByVerticalView(Transaction trans, ObjectId frame, emEntityStyle style, List<ObjectId> ids, List<DynamicItem> dynamicItems, bool isOnlyMove = false)
        {
            #region 检查参数
            // The frame must carry a "DesignHeight" value. The value is parsed with double.Parse
            // further down, so a non-numeric value throws there instead of returning.
            string designHeightValue = XDataTools.GetXDataValue(frame, "DesignHeight");//检查设标高的值
            if (string.IsNullOrEmpty(designHeightValue)) return;
            List<ObjectId> axisIds = AxisTools.FindAllAxis();//找到所有标高视图的轴
            List<BlockReference> axes = GetAxis(trans, axisIds, style);
            if (axes == null || axes.Count == 0) return;
            BlockReference vframe = (BlockReference)trans.GetObject(frame, OpenMode.ForRead);
            List<BlockReference> objs = BlockTools.OpenBlockReferences(trans, ids);
            if (objs == null || objs.Count == 0) return;
            #endregion


            // Every axis of the given style is processed with the same source blocks and design
            // height, so the placement is repeated once per matching axis.
            foreach (BlockReference item in axes)//响应修改设备列表获取对应轴，通过轴找图框，计算重新定位标高位置
            {
                // dynamicItems is passed by ref on the local parameter. A list the callee swaps in
                // is seen by later iterations but not by this method's caller.
                PutAndMoveElevationDeviceByFloor(trans, style, objs, double.Parse(designHeightValue), vframe, item, ref dynamicItems, isOnlyMove);
            }
        }

        /// <summary>
        /// 当标高视图中的对象发生变化时，反向移动竖向视图中的设备对象
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="frame"></param>
        /// <param name="style"></param>
        /// <param name="ids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MoveVerticalViewByElevationDevice(Transaction trans, ObjectId frame, emEntityStyle style, emEntityStyle targetStyle, List<ObjectId> ids)
        {
            List<ObjectId> axisIds = AxisTools.FindAllAxis();//获取所有定位轴
            List<BlockReference> axes = GetAxis(trans, axisIds, targetStyle);
            if (axes == null || axes.Count == 0) return;
            BlockReference frameBr = (BlockReference)trans.GetObject(frame, OpenMode.ForRead);
            List<BlockReference> objs = BlockTools.OpenBlockReferences(trans, ids);
            if (objs == null || objs.Count == 0) return;

            // Same pairing as in the elevation-to-elevation move: objs[i] is replaced by a list
            // aligned index for index with deviceList.
            List<BlockReference> deviceList = new List<BlockReference>();
            List<BlockReference> deviceListByRefHandle = null;
            List<BlockReference> objNewList = new List<BlockReference>();
            foreach (BlockReference obj in objs)
            {
                deviceListByRefHandle = FindDeviceByRefHandle(trans, obj.ObjectId, targetStyle);
                if (deviceListByRefHandle == null || deviceListByRefHandle.Count == 0)
                {
                    deviceList.Add(obj);
                    objNewList.Add(obj);
                }
                else
                {
                    deviceList.AddRange(deviceListByRefHandle);
                    foreach (var item in deviceListByRefHandle)
                    {
                        objNewList.Add(obj);
                    }
                }
            }
            objs = objNewList;
            // The passed frame's insertion point is the reference from which each source block's
            // movement is measured.
            Point3d frameAxisPosition = frameBr.Position;
            Point3d framePosition = Point3d.Origin;//竖向视图位置
            ObjectId findFrameId = ObjectId.Null;
            BlockReference findFrame = null;
            double[] movedResult = null;
            Point3d deviceNewPosition = Point3d.Origin;
            double offset = 0;
            for (int i = 0; i < deviceList.Count; i++)//响应修改设备列表获取对应轴，通过轴找图框，计算增量，重定位标高位置
            {
                if (deviceList[i] == null) { continue; }
                // The cross-section view uses the left-view calculation; every other style falls
                // back to the front-view calculation.
                if (style == emEntityStyle.CrossSectionView)
                    movedResult = DeviceInLeftViewMovedResult(objs[i].Position, frameAxisPosition);
                else
                    movedResult = DeviceInFrontViewMovedResult(objs[i].Position, frameAxisPosition);


                findFrameId = FindFrameBySelectDevice(trans, emEntityType.ImageFrame, deviceList[i].ObjectId, axes.ConvertAll(x => x.ObjectId));
                if (findFrameId == ObjectId.Null) continue;
                findFrame = (BlockReference)trans.GetObject(findFrameId, OpenMode.ForRead);
                framePosition = findFrame.Position;
                // By default the design height comes from the frame that holds the device.
                var designHeightValue = XDataTools.GetXDataValue(findFrame, "DesignHeight");//检查设标高的值

                // For section or cross-section frames the design height is taken instead from the
                // elevation frame of the floor named in the device's "Floor" data. If no such
                // frame exists, the found frame's own value is kept.
                if (emEntityStyle.SectionView.ToString().Equals(XDataTools.GetXDataValue(findFrame, "DrawingStyle")) || emEntityStyle.CrossSectionView.ToString().Equals(XDataTools.GetXDataValue(findFrame, "DrawingStyle")))
                {
                    var frameNew = FindFloor(trans, emEntityStyle.ElevationView, emEntityType.ImageFrame, XDataTools.GetXDataValue(deviceList[i], "Floor"));
                    if (frameNew != null)
                        designHeightValue = XDataTools.GetXDataValue(frameNew, "DesignHeight");//检查设标高的值
                }

                // A device without a design height is skipped; later devices are still moved.
                if (string.IsNullOrEmpty(designHeightValue)) continue;
                // The new position and the offset height both come from the device's current
                // position, its frame's insertion point, the measured movement and the numeric
                // design height.
                deviceNewPosition = GetDeviceNewPositionForElevationMoved(deviceList[i].Position, framePosition, movedResult, double.Parse(designHeightValue), out offset);
                if (!deviceList[i].IsWriteEnabled) deviceList[i].UpgradeOpen();
                deviceList[i].Position = deviceNewPosition;
                // The computed offset replaces "OffsetHeight" on the device and on every object
                // linked to it, keeping the linked objects' height data equal to the device's.
                XDataTools.ModXData(deviceList[i], "OffsetHeight", offset);
                List<ObjectId> linkedIds = RefHandleTools.GetRefHandleIds(deviceList[i].ObjectId, true);
                if (linkedIds != null && linkedIds.Count > 0)
                {
                    foreach (ObjectId item in linkedIds) XDataTools.ModXData(item, "OffsetHeight", offset);
                }
                // The device goes back to read-only before the next pair, so each device is open
                // for write only while it is changed.
                deviceList[i].DowngradeOpen();
            }
        }

        #endregion
    }
}
