/*
 * Finds the drawing frame or floor a device sits in and the devices linked to it, working from
 * AutoCAD block references and their XData. Frames are matched by testing whether a device's
 * insertion point lies inside a frame's geometric extents. Floors are ordered by the numeric
 * "GisFloorID" XData value. Links between devices are stored in "RefHandle" XData as
 * semicolon-separated decimal handles, which are resolved through BlockTools.GetObjectId and then
 * filtered by "DrawingStyle", "DrawingType" or "FloorNo" XData. The methods that take a
 * Transaction read objects through it, so the caller must keep it open while it uses any
 * BlockReference returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Windows.Forms;
using FSCommon;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZenleVio.Model;
using ZenleVio.CAD.DrawingTools;
using Exception = System.Exception;
using CZStudio.CommonLibrary.GeneralLibrary;

namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 绘图基础类
    /// </summary>
    public partial class MakeDrawingBase
    {
        /// <summary>
        /// 根据所选取的设备，查找其对应的基准Axi或楼层框 
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="handleType"></param>
        /// <param name="deviceid"></param>
        /// <param name="frames"></param>
        /// <returns></returns>
        public static ObjectId FindFrameBySelectDevice(Transaction trans,emEntityType handleType, ObjectId deviceid, List<ObjectId> frames = null)
        {
            // Stays ObjectId.Null when there are no frames or when no frame contains the device.
            ObjectId frameId = ObjectId.Null;
            if (frames == null)
            {
                // This choice is made only when the caller passes no list. Axis searches all axis
                // frames, and any other value searches floor boards.
                if (handleType == emEntityType.Axis)
                    frames = AxisTools.FindAllAxis();
                else
                    frames = FrameBoardTools.FindAllFrameBoard();
            }
            if (frames == null || frames.Count == 0) return frameId;

            BlockReference br = null;
            Point3d deviceNewPoint;
            Point3d axisNewMinPoint, axisNewMaxPoint;
            // The explicit cast throws InvalidCastException if deviceid is not a BlockReference,
            // so callers must pass a block reference.
            br = (BlockReference)trans.GetObject(deviceid, OpenMode.ForRead, false);
            if (br == null) return frameId;

            // Only the insertion point is tested, so a device counts as inside a frame even if its
            // graphics reach past the frame's edge.
            deviceNewPoint = br.Position;
            axisNewMinPoint = Point3d.Origin;
            axisNewMaxPoint = Point3d.Origin;
            foreach (ObjectId id in frames)
            {
                br = (BlockReference)trans.GetObject(id, OpenMode.ForRead, false);
                if (br == null) continue;

                // The test uses the frame's 2D bounding box, ignores Z and includes the edges. For
                // example, with extents (0,0)-(100,50), a device at (100,20) matches.
                axisNewMinPoint = br.GeometricExtents.MinPoint;
                axisNewMaxPoint = br.GeometricExtents.MaxPoint;
                //判断设备是否在楼层内
                if (deviceNewPoint.X >= axisNewMinPoint.X && deviceNewPoint.Y >= axisNewMinPoint.Y
                    && deviceNewPoint.X <= axisNewMaxPoint.X && deviceNewPoint.Y <= axisNewMaxPoint.Y)
                {
                    // When frames overlap, the first one in list order wins.
                    frameId = id;
                    break;
                }
            }
            return frameId;
        }
        /// <summary>
        /// 判断是否是倒嵌入式的偏移坐标
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsInvertedEmbed(ObjectId id)
        {
            bool isInvertedEmbed = false;
            if (id != ObjectId.Null)
            {
                // The match trims the value and ignores case, so " TRUE " counts as true. A
                // missing value or any other text gives false.
                string strIsInvertedEmbed = XDataTools.GetXDataValue(id, "IsInvertedEmbed");
                if (!string.IsNullOrEmpty(strIsInvertedEmbed))
                {
                    isInvertedEmbed = strIsInvertedEmbed.Trim().ToLower() == "true";
                }
            }
            return isInvertedEmbed;
        }
        /// <summary>
        /// 查找楼层，根据查找方式返回当前楼层、下一层或上一层
        /// </summary>
        /// <param name="findFloor">查找方式</param>
        /// <returns></returns>
        public static BlockReference FindFloor(Transaction trans, emEntityStyle style, emEntityType handleType, string curFloor, emFindFloor findFloor = emFindFloor.DesignHeight)
        {
            List<ObjectId> axis;
            // DesignHeight, the default, and any other value fall through to the current-floor
            // branch.
            bool isFindPreviousFloor = findFloor == emFindFloor.PreviousFloor;
            bool isFindNextFloor = findFloor == emFindFloor.NextFloor;
            BlockReference br = null;
            axis = AxisTools.FindAllAxis(style, emEntityType.Axis);
            if (axis == null || axis.Count == 0) return br;
            List<ObjectId> floorIdList;
            // Floors are sorted by GisFloorID as a number, so "9" sorts before "10"; the previous
            // and next floor are neighbours in this order.
            floorIdList = axis.OrderBy(n => XDataTools.GetXDataValue(n, "GisFloorID").ToDouble()).ToList();
            ObjectId floorId = ObjectId.Null;
            if (isFindPreviousFloor)
            {
                // The floor is matched by an exact comparison of the "Floor" XData string with
                // curFloor.
                int i = floorIdList.FindIndex(n => XDataTools.GetXDataValue(n, "Floor") == curFloor);
                // A floor that is not found, or the first floor in sort order, has no previous
                // floor, and null is returned.
                if (i == -1 || i == 0) return br;
                floorId = floorIdList[i - 1];
            }
            else if (isFindNextFloor)
            {
                int j = floorIdList.FindIndex(n => XDataTools.GetXDataValue(n, "Floor") == curFloor);
                // floorIdList has the same count as axis, so j == Count - 1 is the highest floor.
                // For example, with three floors and j == 2, null is returned.
                if (j == -1 || j == axis.Count - 1) return br;
                floorId = floorIdList[j + 1];
            }
            else
            {
                int k = floorIdList.FindIndex(n => XDataTools.GetXDataValue(n, "Floor") == curFloor);
                if (k == -1)
                {
                    return br;
                }
                floorId = floorIdList[k];
            }
            // For the current-floor case the frame whose Floor matches is returned as is; if
            // several frames share the Floor, the first in sort order wins.
            br = (BlockReference)trans.GetObject(floorId, OpenMode.ForRead);
            return br;
        }

        /// <summary>
        /// 找到设备关联的楼层
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="deviceAttr"></param>
        /// <returns></returns>
        public static Dictionary<string, ObjectId> FindRefDeviceFloor(List<ObjectId> axis, BaseAttr deviceAttr)
        {
            if (axis == null)
                axis = AxisTools.FindAllAxis(emEntityStyle.Select, emEntityType.Axis);
            // When RefHandle is empty, null is returned rather than an empty dictionary.
            if (!string.IsNullOrEmpty(deviceAttr.RefHandle))
            {
                string[] relatedHandle = deviceAttr.RefHandle.Split(';');
                var floorDeviceIdList = new Dictionary<string, ObjectId>();
                ObjectId deviceObjId = ObjectId.Null;
                string floorNo = null;
                foreach (var item in relatedHandle)
                {
                    // Entries that DataTypeHelper.IsDouble rejects are skipped before long.Parse.
                    if (!DataTypeHelper.IsDouble(item))
                        continue;
                    deviceObjId = BlockTools.GetObjectId(long.Parse(item));
                    // Only linked objects with the same DrawingStyle as deviceAttr are kept.
                    if (deviceObjId == ObjectId.Null
                        || deviceAttr.DrawingStyle.ToString() != XDataTools.GetXDataValue(deviceObjId, "DrawingStyle"))
                        continue;
                    floorNo = XDataTools.GetXDataValue(deviceObjId, "FloorNo");
                    // One device is kept per floor, and the first handle in list order wins. For
                    // example, "10;20" with both on FloorNo "3" gives {"3": the id for handle 10}.
                    if (!floorDeviceIdList.ContainsKey(floorNo))
                        floorDeviceIdList.Add(floorNo, deviceObjId);
                }
                return floorDeviceIdList;
            }
            else
                return null;
        }
        /// <summary>
        /// 查找导出GIS的楼层，按GIS楼层ID排序
        /// </summary>
        /// <param name="frames"></param>
        /// <returns></returns>
        public static List<ObjectId> FindFloors(List<ObjectId> frames)
        {
            // A frame is kept only if its IsExportGis value is numeric and its GisFloorID is
            // non-zero. Frames are sorted by GisFloorID in ascending numeric order.
            var axis = frames.Where(p =>
               XDataTools.GetXDataValue(p, "IsExportGis").IsDouble()
                && XDataTools.GetXDataValue(p, "GisFloorID").ToDouble() != 0
                ).OrderBy(q => XDataTools.GetXDataValue(q, "GisFloorID").ToDouble());
            // Returns null, not an empty list, when no frame qualifies.
            if (axis == null || axis.Count() == 0) return null;
            return axis.ToList();
        }
        /// <summary>
        /// 找出所有楼层设计高度，key是GIS楼层设计高度，value是GIS楼层ID
        /// </summary>
        /// <param name="frames"></param>
        /// <param name="isShowErrMsg"></param>
        /// <returns></returns>
        public static Dictionary<double, string> FindFloorDesignHeight(List<ObjectId> frames, bool isShowErrMsg = true)
        {
            // Pairs each exported floor's design height with its GisFloorID, in GisFloorID order.
            var axis = frames.Where(p =>
                XDataTools.GetXDataValue(p, "IsExportGis").IsDouble()
                && XDataTools.GetXDataValue(p, "GisFloorID").ToDouble() != 0
                ).OrderBy(q => XDataTools.GetXDataValue(q, "GisFloorID").ToDouble()).Select(s => new
                {
                    k = XDataTools.GetXDataValue(s, "GisFloorDesignHeight").ToDouble(),
                    v = XDataTools.GetXDataValue(s, "GisFloorID")
                });
            if (axis == null || axis.Count() == 0) return null;
            try
            {
                // ToDictionary throws if two floors share a design height. The catch below then
                // shows the message (when isShowErrMsg is set) and returns null.
                var dic = axis.ToDictionary(p => p.k, p => p.v);
                var objIds = frames.Where(p => XDataTools.GetXDataValue(p, "TopDesignHeight").IsDouble());
                // The top height is taken from the first frame that has a numeric TopDesignHeight.
                // First() throws when there is none, so a missing top height also ends in the
                // catch and returns null.
                string topHeight = XDataTools.GetXDataValue(objIds.First(), "TopDesignHeight");
                if (string.IsNullOrEmpty(topHeight))
                {
                    return dic;
                }
                // The top height is added as an extra key with a null ID unless it equals the key
                // of the last entry. For example, heights 0 and 3.5 with a top height of 7 give
                // {0:"1", 3.5:"2", 7:null}. A top height equal to an earlier key makes Add throw,
                // which is caught.
                if (dic.Last().Key != double.Parse(topHeight))
                    dic.Add(double.Parse(topHeight), null);
                return dic;
            }
            catch (Exception ex)
            {
                if (isShowErrMsg)
                    CADUtilities.CADMsgBox(Internationalize.GetResourceString("ERR_NODEIGNHEIGHTORNOFLOOR")+"\r\n" +ex.Message);
                return null;
            }        
        }

        public static ObjectId FindStyleObjForRefHandle(List<string> refHandleList,emEntityStyle style)
        {
            // Same search with no floor filter.
            return FindStyleObjForRefHandle(refHandleList,style,null);
        }

        public static ObjectId FindStyleObjForRefHandle(List<string> refHandleList, emEntityStyle style,string floorNo)
        {
            if (refHandleList == null || refHandleList.Count == 0) return ObjectId.Null;
            var objectId = ObjectId.Null;
            string drawingStyle = null;
            foreach (var item in refHandleList)
            {
                // Each entry must be a decimal handle, because a non-numeric entry makes
                // long.Parse throw.
                objectId = BlockTools.GetObjectId(long.Parse(item));
                if (objectId == ObjectId.Null|| objectId.IsErased)
                {
                    continue;
                }
                // The floor filter applies only when floorNo is given.
                if (!string.IsNullOrEmpty(floorNo) && floorNo != XDataTools.GetXDataValue(objectId,"FloorNo"))
                {
                    continue;
                }
                drawingStyle = XDataTools.GetXDataValue(objectId, "DrawingStyle");
                if (style.ToString().Equals(drawingStyle))
                {
                    // The first handle in list order that passes all filters is returned.
                    return objectId;
                }
            }
            // If no handle matches the style, ObjectId.Null is returned.
            return ObjectId.Null;
        }
        /// <summary>
        /// 找出所有引用的句柄
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="source"></param>
        /// <param name="isHaveSelf"></param>
        /// <returns></returns>
        public static List<ObjectId> FindAllDeviceByRefHandle(Transaction trans,ObjectId source,bool isHaveSelf=true)
        {
            // Collects two levels of links: the source's direct references, then the references of
            // each of those.
            var deviceList= RefHandleTools.GetRefHandleIds(source,isHaveSelf);
            // When there are no direct references, the null or empty list is returned as it is, so
            // the source is not included even when isHaveSelf is true.
            if (deviceList == null || deviceList.Count == 0) return deviceList;
            List<ObjectId> objIds = new List<ObjectId>();
            if (isHaveSelf) objIds.Add(source);
            // Result order is the source (if included), then the direct references, then newly
            // found second-level references in discovery order.
            objIds.AddRange(deviceList);
            foreach (var dev in deviceList)
            {
               // Passing true includes each direct reference's own id among its links. The
               // Contains check below stops it from being added twice.
               var refHandles= RefHandleTools.GetRefHandleIds(dev, true);
                foreach (var item in refHandles)
                {
                    // When the source is excluded, it is also skipped where it shows up as a
                    // neighbour's reference, compared by handle value.
                    if (!isHaveSelf&& item.Handle.Value== source.Handle.Value)
                    {
                        continue;
                    }
                    if (!objIds.Contains(item))
                        objIds.Add(item);
                }
            }
            return objIds;
        }
        /// <summary>
        /// 沿RefHandle逐层查找所有关联的设备（块参照），追加到devices中（不重复，跳过已删除的对象）
        /// </summary>
        /// <param name="level">查找的层级：source为第0层，第0层的source自身排在首位</param>
        public static void FindAllDeviceByRefHandle(Transaction trans, ObjectId source, ref List<BlockReference> devices, int level)
        {
            if (devices == null) devices = new List<BlockReference>();
            // The source itself is added only at level 0, only when it is not erased and only when
            // it is a BlockReference.
            if (level == 0 && !source.IsErased && trans.GetObject(source, OpenMode.ForRead) is BlockReference self) devices.Add(self);
            foreach (var id in RefHandleTools.GetRefHandleIds(source, false))
            {
                // Skipping ids already in devices keeps cyclic links, such as A to B to A, from
                // recursing forever. The walk is depth-first.
                if (id.IsErased || devices.Any(d => d.ObjectId == id)) continue;
                var br = trans.GetObject(id, OpenMode.ForRead) as BlockReference;
                if (br == null) continue;
                devices.Add(br);
                // Recursing at level + 1 means the source is added only on the first call.
                FindAllDeviceByRefHandle(trans, id, ref devices, level + 1);
            }
        }
        /// <summary>
        /// 根据refhandle查找设备对象ID
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="source"></param>
        /// <param name="style">EntityStyle类型</param>
        /// <param name="isHaveSelf">是否要包含自身</param>
        /// <returns></returns>
        public static List<ObjectId> FindDeviceByRefHandle(Transaction trans, ObjectId source,emEntityStyle style,emEntityType type, bool isHaveSelf = false)
        {
            var refHandle = XDataTools.GetXDataValue(source,"RefHandle");
            if (string.IsNullOrEmpty(refHandle)) return null;
            // Empty entries from doubled or trailing semicolons are dropped before parsing.
            var relatedHandle = refHandle.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (relatedHandle == null || relatedHandle.Length == 0) return null;
            List<ObjectId> tmpIdList = new List<ObjectId>();
            ObjectId objectId = ObjectId.Null;
            foreach (var item in relatedHandle)
            {
                objectId = BlockTools.GetObjectId(long.Parse(item));
                if (objectId == ObjectId.Null || objectId.IsErased)
                {
                    continue;
                }
                // The source is skipped when it appears among its own links.
                if (objectId.Handle == source.Handle) {
                    continue;
                }

                // With style None, only DrawingType is matched; otherwise both DrawingType and
                // DrawingStyle must match.
                if (style != emEntityStyle.None)
                {
                    if (type.ToString().Equals(XDataTools.GetXDataValue(objectId, "DrawingType"))
                        && style.ToString().Equals(XDataTools.GetXDataValue(objectId, "DrawingStyle")))
                        tmpIdList.Add(objectId);
                }
                else {
                    if (type.ToString().Equals(XDataTools.GetXDataValue(objectId, "DrawingType")))
                        tmpIdList.Add(objectId);
                }
            }
            if (style != emEntityStyle.None)
            {
                // The source is added as a fallback only when isHaveSelf is true, nothing else
                // matched and the source itself matches the filters.
                if (isHaveSelf && tmpIdList.Count == 0
                && style.ToString().Equals(XDataTools.GetXDataValue(source, "DrawingStyle"))
                && type.ToString().Equals(XDataTools.GetXDataValue(source, "DrawingType")))
                {
                    tmpIdList.Add(source);
                }
            }
            else {
                if (isHaveSelf && tmpIdList.Count == 0  
                && type.ToString().Equals(XDataTools.GetXDataValue(source, "DrawingType")))
                {
                    tmpIdList.Add(source);
                }
            }
            // Returns an empty list, not null, when handles exist but none match.
            return tmpIdList;
        }

        public static List<ObjectId> FindDeviceIdByRefHandle(Transaction trans, ObjectId source, emEntityStyle style, BlockReference framebr)
        {
            // Starts at level 0, so the called overload also follows links through Select-style
            // devices. Its block references are turned into ids, and null is returned when nothing
            // is found.
            var brList = FindDeviceByRefHandle(trans, source, style, 0, framebr);
            if (brList != null && brList.Count > 0)
            {
                var ids = new List<ObjectId>();
                foreach (var br in brList)
                {
                    ids.Add(br.ObjectId);
                }
                return ids;
            }
            return null;
        }

        /// <summary>
        /// 根据refhandle查找设备对象ID
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="source"></param>
        /// <param name="style">EntityStyle类型</param>
        /// <param name="level"></param>
        /// <param name="framebr"></param>
        /// <returns></returns>
        public static List<BlockReference> FindDeviceByRefHandle(Transaction trans, ObjectId source, emEntityStyle style, int level = 0, BlockReference framebr = null)
        {
            var refHandle = XDataTools.GetXDataValue(source, "RefHandle");
            if (string.IsNullOrEmpty(refHandle)) return null;
            var relatedHandle = refHandle.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (relatedHandle == null || relatedHandle.Length == 0) return null;
            List<BlockReference> tmpIdList = new List<BlockReference>();
            string drawingStyle = null;
            ObjectId objectId = ObjectId.Null;
            foreach (var item in relatedHandle)
            {
                objectId = BlockTools.GetObjectId(long.Parse(item));
                if (objectId == ObjectId.Null || objectId.IsErased)
                {
                    continue;
                }
                drawingStyle = XDataTools.GetXDataValue(objectId, "DrawingStyle");
                // At level 0, when Select itself is requested, the first Select-style link (inside
                // framebr if one is given) is returned alone.
                if (level == 0 && style == emEntityStyle.Select && drawingStyle == style.ToString())
                {
                    var br = (BlockReference)trans.GetObject(objectId, OpenMode.ForRead);
                    if (framebr != null)
                    {
                        // With a one-item frame list, this only checks that the device's insertion
                        // point lies within framebr's extents; the Axis argument is not used.
                        if (FindFrameBySelectDevice(trans, emEntityType.Axis, br.ObjectId, new List<ObjectId> { framebr.ObjectId })!=ObjectId.Null)
                        {
                            tmpIdList.Add(br);
                            return tmpIdList;
                        }
                    }
                    else
                    {
                        tmpIdList.Add(br);
                        return tmpIdList;
                    }
                }
                else if (level == 0 && drawingStyle == emEntityStyle.Select.ToString())
                {
                    var br = FindDeviceByRefHandle(trans, objectId, style, 1, framebr);
                    if (br != null && br.Count > 0) return br;
                }
                else if (drawingStyle == style.ToString())
                {
                    var br = (BlockReference)trans.GetObject(objectId, OpenMode.ForRead);
                    if (framebr != null)
                    {
                        if (FindFrameBySelectDevice(trans, emEntityType.Axis, br.ObjectId, new List<ObjectId> { framebr.ObjectId })!=ObjectId.Null)
                            tmpIdList.Add(br);
                    }
                    else
                        tmpIdList.Add(br);
                }
            }
            // May be empty when no link matched.
            return tmpIdList;
        }
    }
}
