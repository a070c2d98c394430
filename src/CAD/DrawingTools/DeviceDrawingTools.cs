using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FSCommon;
using ZenleVio.Model;

namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 设备绘制：设备楼层、孔洞图、跨楼层复制与楼层差计算
    /// </summary>
    public class DeviceDrawingTools : MakeDrawingBase
    {
        /// <summary>
        /// 按设备所在的图框更新设备的楼层信息（DeviceFloor、Floor、FloorNo）
        /// </summary>
        public static void UpdateDeviceFloor(Transaction trans, List<ObjectId> ids)
        {
            if (ids == null || ids.Count == 0) return;
            List<ObjectId> frames = AxisTools.FindAllAxis();
            if (frames == null) return;
            foreach (ObjectId id in ids)
            {
                if (id.IsNull || id.IsErased) continue;
                ObjectId frame = FindFrameBySelectDevice(trans, emEntityType.FrameMain, id, frames);
                // 不在任何图框内的设备保留原楼层信息
                if (frame.IsNull) continue;
                CopyFloor(frame, id);
            }
        }

        /// <summary>
        /// 生成设备的孔洞图：把设备转化到与其所在图框同一楼层(Floor)的孔洞图框（HoleVFrmae、HoleV、HoleH）
        /// </summary>
        public static void MakeDeviceHoleDrawing(Transaction trans, List<ObjectId> ids, ref List<DynamicItem> dynamicItems)
        {
            if (ids == null || ids.Count == 0) return;
            List<ObjectId> frames = AxisTools.FindAllAxis();
            if (frames == null) return;
            List<string> holeStyles = new List<string> { emEntityStyle.HoleVFrmae.ToString(), emEntityStyle.HoleV.ToString(), emEntityStyle.HoleH.ToString() };
            // 设备按所在图框分组；已在孔洞图框中的设备不再转化
            Dictionary<ObjectId, Dictionary<ObjectId, BaseAttr>> devicesByFrame = new Dictionary<ObjectId, Dictionary<ObjectId, BaseAttr>>();
            foreach (ObjectId id in ids)
            {
                if (id.IsNull || id.IsErased) continue;
                ObjectId frame = FindFrameBySelectDevice(trans, emEntityType.Frame, id, frames);
                if (frame.IsNull || holeStyles.Contains(XDataTools.GetXDataValue(frame, "DrawingStyle"))) continue;
                if (!devicesByFrame.ContainsKey(frame)) devicesByFrame.Add(frame, new Dictionary<ObjectId, BaseAttr>());
                devicesByFrame[frame][id] = PropertyTools.GetProperty(id, trans);
            }
            foreach (KeyValuePair<ObjectId, Dictionary<ObjectId, BaseAttr>> pair in devicesByFrame)
            {
                BlockReference frameBr = (BlockReference)trans.GetObject(pair.Key, OpenMode.ForRead);
                string floor = XDataTools.GetXDataValue(pair.Key, "Floor");
                foreach (ObjectId target in frames)
                {
                    string style = XDataTools.GetXDataValue(target, "DrawingStyle");
                    if (!holeStyles.Contains(style) || floor != XDataTools.GetXDataValue(target, "Floor")) continue;
                    BlockReference targetBr = (BlockReference)trans.GetObject(target, OpenMode.ForRead);
                    PutOtherBlock(trans, frameBr, targetBr, pair.Value, (emEntityStyle)Enum.Parse(typeof(emEntityStyle), style), ref dynamicItems);
                }
            }
        }

        /// <summary>
        /// 按立面图中的高度更新立面对象的楼层信息与偏移标高：高度落在哪个楼层标高之上即属于该楼层
        /// </summary>
        /// <param name="floors">楼层标高标记及其设计标高</param>
        public static void UpdateDeviceFloorByElevation(Transaction trans, List<ObjectId> ids, Dictionary<BlockReference, double> floors)
        {
            if (ids == null || ids.Count == 0 || floors == null || floors.Count == 0) return;
            List<ObjectId> frames = AxisTools.FindAllAxis();
            if (frames == null) return;
            List<KeyValuePair<BlockReference, double>> levels = floors.OrderBy(p => p.Value).ToList();
            List<double> heights = levels.Select(p => p.Value).ToList();
            foreach (ObjectId id in ids)
            {
                if (id.IsNull || id.IsErased) continue;
                ObjectId frame = FindFrameBySelectDevice(trans, emEntityType.ImageFrame, id, frames);
                if (frame.IsNull) continue;
                BlockReference br = (BlockReference)trans.GetObject(id, OpenMode.ForRead);
                double offset = 0;
                int index = CalcFloorIndexInElevation(trans, br, (BlockReference)trans.GetObject(frame, OpenMode.ForRead), heights, ref offset);
                CopyFloor(levels[index].Key.ObjectId, id);
                PropertyTools.AddUpdateProperty(id, "OffsetHeight", offset.ToString());
            }
        }

        /// <summary>
        /// 跨楼层复制设备：设备（IsCopyVirtical）按其高度穿过的其它楼层，在各层同类图框的相同位置放置复制对象（IsCopyObj），
        /// 已有的复制对象移到新位置，不再穿过的楼层上的复制对象删除。复制对象的动态块属性加入dynamicItems，事务提交后恢复
        /// </summary>
        public static void CopyDeviceForFloor(Transaction trans, BaseAttr attr, ref List<DynamicItem> dynamicItems)
        {
            EntityAttr entityAttr = attr as EntityAttr;
            if (entityAttr == null || !entityAttr.IsCopyVirtical || entityAttr.IsCopyObj) return;
            ObjectId id = BlockTools.GetObjectId(attr.Handle);
            if (id.IsNull) return;
            List<ObjectId> frames = AxisTools.FindAllAxis();
            if (frames == null) return;
            ObjectId frameId = FindFrameBySelectDevice(trans, emEntityType.FrameMain, id, frames);
            if (frameId.IsNull) return;
            if (dynamicItems == null) dynamicItems = new List<DynamicItem>();

            BlockReference frame = (BlockReference)trans.GetObject(frameId, OpenMode.ForRead);
            BlockReference device = (BlockReference)trans.GetObject(id, OpenMode.ForRead);
            string frameStyle = XDataTools.GetXDataValue(frameId, "DrawingStyle");
            string frameFloorNo = XDataTools.GetXDataValue(frameId, "FloorNo");
            // 设备底部与顶部标高。例：楼层标高3000、偏移500、设备高6000，则穿过标高在3500~9500之间的楼层
            double bottom = XDataTools.GetXDataDouble(frameId, "DesignHeight") + entityAttr.OffsetHeight;
            double top = bottom + entityAttr.DeviceHeight;
            List<ObjectId> floorFrames = frames.Where(f => frameStyle == XDataTools.GetXDataValue(f, "DrawingStyle")
                && frameFloorNo != XDataTools.GetXDataValue(f, "FloorNo")
                && XDataTools.GetXDataDouble(f, "DesignHeight") > bottom
                && XDataTools.GetXDataDouble(f, "DesignHeight") < top).ToList();
            // 已有的复制对象：关联对象中绘图样式相同、标记为复制的对象
            List<ObjectId> copies = RefHandleTools.GetRefHandleIds(id, false).Where(c => !c.IsErased
                && "true".Equals(XDataTools.GetXDataValue(c, "IsCopyObj"), StringComparison.OrdinalIgnoreCase)
                && attr.DrawingStyle.ToString() == XDataTools.GetXDataValue(c, "DrawingStyle")).ToList();

            foreach (ObjectId floorId in floorFrames)
            {
                BlockReference floorFrame = (BlockReference)trans.GetObject(floorId, OpenMode.ForRead);
                string floorNo = XDataTools.GetXDataValue(floorId, "FloorNo");
                // 复制对象相对图框的位置与设备相对其图框的位置相同
                Point3d position = floorFrame.Position + (device.Position - frame.Position);
                ObjectId copyId = copies.FirstOrDefault(c => floorNo == XDataTools.GetXDataValue(c, "FloorNo"));
                if (copyId.IsNull)
                {
                    copyId = BlockTools.Copy(id, device.Position, position);
                }
                else
                {
                    copies.Remove(copyId);
                    BlockReference copy = (BlockReference)trans.GetObject(copyId, OpenMode.ForWrite);
                    copy.BlockTransform = device.BlockTransform;
                    copy.Position = position;
                }
                EntityAttr copyAttr = (EntityAttr)PropertyTools.GetProperty(id, trans);
                BaseAttr floorAttr = PropertyTools.GetProperty(floorId, trans);
                copyAttr.Handle = copyId.Handle.Value;
                copyAttr.IsCopyObj = true;
                copyAttr.RefHandle = id.Handle.Value.ToString();
                copyAttr.Floor = floorAttr.Floor;
                copyAttr.FloorNo = floorAttr.FloorNo;
                copyAttr.DeviceFloor = floorAttr.DeviceFloor;
                PropertyTools.AddUpdateProperty(copyId, copyAttr);
                RefHandleTools.AddRefHandle(id, copyId);
                if (DynamicBlockTools.IsDynamic(id) && DynamicBlockTools.IsDynamic(copyId))
                {
                    dynamicItems.Add(new DynamicItem { Source = id.Handle.Value, Target = copyId.Handle.Value, DynamicType = emDynamicType.SYSTEM });
                }
            }
            // 设备不再穿过的楼层上的复制对象
            foreach (ObjectId copyId in copies)
            {
                RefHandleTools.RemoveRefHandle(id, copyId);
                trans.GetObject(copyId, OpenMode.ForWrite).Erase();
            }
        }

        /// <summary>
        /// 楼层高度变化后，重新生成图纸中所有跨楼层复制设备的复制对象
        /// </summary>
        public static void ReSetAllCopyVirtualDevice(Transaction trans, ref List<DynamicItem> dynamicItems)
        {
            List<ObjectId> ids = FilterTools.Execute(ActiveEditor, FilterTools.FilterByXData("IsCopyVirtical"));
            if (ids == null) return;
            foreach (ObjectId id in ids)
            {
                if (id.IsErased || !"true".Equals(XDataTools.GetXDataValue(id, "IsCopyVirtical"), StringComparison.OrdinalIgnoreCase)) continue;
                CopyDeviceForFloor(trans, PropertyTools.GetProperty(id, trans), ref dynamicItems);
            }
        }

        /// <summary>
        /// 两个楼层编号（数据字典00904-xx）相差的层数：to − from；编号无法解析时为0
        /// </summary>
        public static int CalcFloorDiff(string fromFloorNo, string toFloorNo)
        {
            int from, to;
            if (!int.TryParse(FloorSerial(fromFloorNo), out from) || !int.TryParse(FloorSerial(toFloorNo), out to)) return 0;
            return to - from;
        }

        /// <summary>
        /// 两个楼层编号在楼层图框列表（按FloorNo排序）中相差的层数：to − from；任一楼层不在列表中时为0
        /// </summary>
        public static int CalcFloorDiffInFrames(Transaction trans, List<ObjectId> floors, string fromFloorNo, string toFloorNo)
        {
            List<string> floorNos = FloorNos(floors);
            int from = floorNos.IndexOf(fromFloorNo);
            int to = floorNos.IndexOf(toFloorNo);
            if (from == -1 || to == -1) return 0;
            return to - from;
        }

        /// <summary>
        /// 楼层图框列表（按FloorNo排序）中与floorNo相差diff层的楼层的第一个图框；超出列表时为Null
        /// </summary>
        public static ObjectId CalcFloorFromDiff(Transaction trans, List<ObjectId> floors, string floorNo, int diff)
        {
            List<string> floorNos = FloorNos(floors);
            int index = floorNos.IndexOf(floorNo);
            if (index == -1) return ObjectId.Null;
            index += diff;
            if (index < 0 || index >= floorNos.Count) return ObjectId.Null;
            return floors.First(f => floorNos[index] == XDataTools.GetXDataValue(f, "FloorNo"));
        }

        /// <summary>
        /// 把楼层对象（图框或楼层标记）的DeviceFloor、Floor、FloorNo写到目标对象
        /// </summary>
        private static void CopyFloor(ObjectId floor, ObjectId target)
        {
            PropertyTools.AddUpdateProperty(target, "DeviceFloor", XDataTools.GetXDataValue(floor, "DeviceFloor"));
            PropertyTools.AddUpdateProperty(target, "Floor", XDataTools.GetXDataValue(floor, "Floor"));
            PropertyTools.AddUpdateProperty(target, "FloorNo", XDataTools.GetXDataValue(floor, "FloorNo"));
        }

        /// <summary>
        /// 图框列表中依次出现的楼层编号（不重复）
        /// </summary>
        private static List<string> FloorNos(List<ObjectId> floors)
        {
            return floors.Select(f => XDataTools.GetXDataValue(f, "FloorNo")).Distinct().ToList();
        }

        /// <summary>
        /// 楼层编号中"-"之后的序号，如"00904-07"为"07"
        /// </summary>
        private static string FloorSerial(string floorNo)
        {
            return string.IsNullOrEmpty(floorNo) ? string.Empty : floorNo.Substring(floorNo.LastIndexOf('-') + 1);
        }
    }
}
