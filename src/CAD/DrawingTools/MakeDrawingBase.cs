/*
 * Static helpers that keep linked drawing elements consistent: they propagate an "IsOtherDevice"
 * flag from an axis to a device and the devices attached to it, erase and rebuild opening tags,
 * and push offset-height changes across elements linked by handle. Links are stored as element
 * properties: RefHandle holds handles, and elements are found back from them with
 * BlockTools.GetObjectId and FindRootObjByRefHandle. Offset-height changes also move block
 * references along Y, which serves as the elevation axis. CalcFloorIndexInElevation maps such a Y
 * value onto a storey index. Every method works inside the caller's open Transaction and writes
 * nothing until that transaction commits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using FSCommon;
using ZenleVio.Model;

namespace ZenleVio.CAD.DrawingTools
{
    public partial class MakeDrawingBase : BaseTools
    {
        #region 数据重算

        /// <summary>
        /// 重新计算标高值
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="ids"></param>
        /// <param name="calcFloorPosition"></param>
        public static void ReCalcFloorPosition(Transaction trans, List<ObjectId> ids, emCalcFloorPosition calcFloorPosition)
        {
            // Passes false to MoveObject, and the calcFloorPosition argument is not passed on to
            // it.
            MoveObject(trans, ids, false);
        }

        #endregion

        #region 数据更改

        /// <summary>
        /// 修改设备类型是否与轴线类型一样
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="id"></param>
        /// <param name="otherAxes"></param>
        public static void ChangeOtherDeviceProp(Transaction trans, ObjectId id, List<ObjectId> otherAxes = null)
        {
            // Only elements whose DrawingType XData equals the name of emEntityType.烟感 are
            // handled; a null id or any other type returns without changes.
            if (id == ObjectId.Null || !emEntityType.烟感.ToString().Equals(XDataTools.GetXDataValue(id, "DrawingType", false)))
                return;
            // A caller that already has the axis list can pass it in to skip the FindOtherAxis
            // search.
            var axes = otherAxes ?? AxisTools.FindOtherAxis();
            object isOtherAxis;
            //检查与之相关的轴线对象是否为跨层轴线
            if (axes != null && axes.Count > 0)
            {
                // If axes exist but none is found for this device, the method returns before
                // writing any property, so earlier IsOtherDevice values stay unchanged.
                var axis = FindFrameBySelectDevice(trans, emEntityType.划弧剪力墙, id, axes);
                if (axis == ObjectId.Null)
                    return;
                isOtherAxis = XDataTools.GetXDataValue(axis, "IsOtherAxis", false);
                if (isOtherAxis == null) isOtherAxis = false;
            }
            else
            {
                isOtherAxis = false;
            }

            // The comparison ignores case, so "true" or "True" gives true, while a missing value,
            // "1" or any other text gives false.
            var newValue = true.ToString().ToUpper().Equals(isOtherAxis.ToString().ToUpper());

            PropertyTools.AddUpdateProperty(id, "IsOtherDevice", newValue.ToString());
            //获取与之关联的设备
            var devs = GetRefHandleDevice(trans, id, false);
            if (devs == null || devs.Count == 0)
                return;
            foreach (var dev in devs)
            {
                // The same flag is copied to every device referenced by this one, so the group
                // always shares a single value.
                PropertyTools.AddUpdateProperty(dev, "IsOtherDevice", newValue.ToString());
            }
        }

        #endregion

        #region 信息重建

        /// <summary>
        /// 重建开洞名称
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="br"></param>
        protected static void RemoveAndRebuildHoleTag(Transaction trans, BlockReference br)
        {
            RemoveHoleTagFromGroup(trans, br);

            // This overload always rebuilds with the Plat tag style, whatever style the removed
            // tag had.
            RebuildHoleTag(trans, new List<BlockReference> { br }, emHoleTagStyle.Plat);
        }

        /// <summary>
        /// 重新生成开洞标记
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="objid"></param>
        /// <param name="tagStyle"></param>
        public static void RemoveAndRebuildHoleTag(Transaction trans, ObjectId objid, emHoleTagStyle tagStyle = emHoleTagStyle.Plat)
        {
            // The cast throws if objid is not a block reference.
            var br = (BlockReference)trans.GetObject(objid, OpenMode.ForRead);
            RemoveHoleTagFromGroup(trans, br);

            RebuildHoleTag(trans, new List<BlockReference> { br }, tagStyle);
        }

        /// <summary>
        /// 删除开洞标记从组
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="br"></param>
        /// <returns></returns>
        protected static void RemoveHoleTagFromGroup(Transaction trans, BlockReference br)
        {
            // Only plate openings carry tag members in their group; for any other DrawingStyle
            // nothing is erased.
            var isPlateOpening = emEntityStyle.板开洞.ToString().Equals(XDataTools.GetXDataValue(br.ObjectId, "DrawingStyle", false));
            if (!isPlateOpening)
                return;
            var lst = GroupTools.GetGroupItem(trans, br.ObjectId);
            if (lst != null && lst.Count() > 0)
            {
                for (int index = 0; index < lst.Length; index++)
                {
                    var id = lst[index];
                    // The opening itself is in its own group and is skipped by handle so that only
                    // its tags are erased.
                    if (br.Handle.Value == id.Handle.Value)
                        continue;
                    var txtEntObj = trans.GetObject(id, OpenMode.ForWrite);
                    if (txtEntObj is MLeader)
                    {
                        var txtent = (MLeader)txtEntObj;
                        if (txtent != null)
                            txtent.Erase();
                    }
                    else
                    {
                        // Any group member that is not an MLeader is cast directly, so it must be
                        // a BlockReference or the cast throws.
                        var tagBr = (BlockReference)txtEntObj;
                        if (tagBr != null)
                            tagBr.Erase();
                    }
                }
            }

        }
        #endregion

        #region 标高相关


        /// <summary>
        /// 修改内嵌墙上洞口的偏移标高
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trans"></param>
        public static void ModifyOffsetHeightForInvertedEmbed(ObjectId id, Transaction trans)
        {
            var refId = FindRootObjByRefHandle(id);
            if (refId.IsNull || refId.IsErased)
                return;

            var attr = (EntityAttr)PropertyTools.GetProperty(refId, trans);

            // The stored offset is taken as measured from one end of the wall height, and the step
            // below turns it into the offset from the other end.
            var val = attr.OffsetHeight;

            var ids = AxisTools.FindAllAxis();

            // The host wall axis is looked up by the root element's Remark among all axes.
            var br = GetAxis(trans, ids, emEntityStyle.Wall, attr.Remark);
            var otherAttr = (AxisAttr)PropertyTools.GetProperty(br.ObjectId, trans);
            var hasNoAxisAttr = otherAttr == null;
            if (hasNoAxisAttr)
                return;

            var oldVal = otherAttr.DesignHeight;
            // Example: DesignHeight 3000 and OffsetHeight 900 give 2100; running the method again
            // gives 3000 - 2100 = 900, the original value.
            var tempVal = oldVal - val;

            attr.OffsetHeight = tempVal;
            PropertyTools.AddUpdateProperty(refId, "OffsetHeight", tempVal.ToString());

            // Devices linked to the root element get the same converted offset, so the whole group
            // stays aligned.
            var bIds = FindAllDeviceByRefHandle(trans, refId, false);

            if (bIds == null || bIds.Count == 0)
                return;

            foreach (var bid in bIds)
            {
                PropertyTools.AddUpdateProperty(bid, "OffsetHeight", tempVal.ToString());
            }
        }

        /// <summary>
        /// 柱/门窗偏移值更改 更新
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="id"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public static void ModifyOffsetHeight(Transaction trans, ObjectId id, object oldValue, object newValue)
        {
            var attr = (EntityAttr)PropertyTools.GetProperty(id, trans);
            // The old and new values are parsed from their string form; for example, old "500" and
            // new "800" move elements up 300 units along Y.
            var matrix3D = Matrix3d.Displacement(new Vector3d(0, Convert.ToDouble(newValue.ToString()) - Convert.ToDouble(oldValue.ToString()), 0));

            // A wall does not move itself; it passes the new offset to its attached elements and
            // moves only those that are Plat or External blocks.
            var findRef = attr.DrawingStyle == emEntityStyle.Wall;
            if (findRef)
            {
                // RefHandle holds ';'-separated handles of attached elements, and empty entries
                // are dropped.
                var lstRef = attr.RefHandle.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                foreach (var refData in lstRef)
                {
                    // Each entry is parsed as a decimal Int64 handle; text that is not a number
                    // throws FormatException.
                    var objId = BlockTools.GetObjectId(Convert.ToInt64(refData));
                    if (objId.IsNull || objId.IsErased)
                        continue;
                    PropertyTools.AddUpdateProperty(objId, "OffsetHeight", newValue.ToString());
                    var refAttr = (BaseAttr)PropertyTools.GetProperty(objId, trans);
                    if (refAttr.DrawingStyle != emEntityStyle.Plat && refAttr.DrawingStyle != emEntityStyle.External)
                        continue;
                    var brRef = trans.GetObject(objId, OpenMode.ForWrite) as BlockReference;
                    if (brRef != null)
                    {
                        brRef.TransformBy(matrix3D);
                    }
                }
                // Walls stop here, so the non-wall branch below never runs for them.
                return;
            }

            // Apart from walls, only Plat and External elements are updated; other styles keep
            // their position and properties.
            if (attr.DrawingStyle != emEntityStyle.Plat && attr.DrawingStyle != emEntityStyle.External)
                return;

            var br = trans.GetObject(id, OpenMode.ForWrite) as BlockReference;
            if (br != null)
            {
                br.TransformBy(matrix3D);
            }

            // For a non-wall element, RefHandle must hold a single numeric handle, because it is
            // converted whole; a ';'-separated list would throw here.
            ObjectId otherId = FindRootObjByRefHandle(BlockTools.GetObjectId(Convert.ToInt64(attr.RefHandle)));
            PropertyTools.AddUpdateProperty(otherId, "OffsetHeight", newValue.ToString());

            var otherAttr = (BaseAttr)PropertyTools.GetProperty(otherId, trans);
            var lstId = otherAttr.RefHandle.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (var data in lstId)
            {
                // The entry equal to this element's RefHandle string is skipped; every other
                // listed element gets the new offset and is moved if Plat or External.
                if (data.Equals(attr.RefHandle.ToString()))
                    continue;
                var dataRef = BlockTools.GetObjectId(Convert.ToInt64(data));
                if (dataRef.IsNull || dataRef.IsErased) continue;
                PropertyTools.AddUpdateProperty(dataRef, "OffsetHeight", newValue.ToString());
                var refData = (BaseAttr)PropertyTools.GetProperty(dataRef, trans);
                if (refData.DrawingStyle != emEntityStyle.Plat && refData.DrawingStyle != emEntityStyle.External)
                    continue;
                var refBr = trans.GetObject(dataRef, OpenMode.ForWrite) as BlockReference;
                if (refBr != null)
                {
                    refBr.TransformBy(matrix3D);
                }
            }
        }


        /// <summary>
        /// 计算标高位于轴网中层高的索引位置和内部偏移值
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="br"></param>
        /// <param name="Grid"></param>
        /// <param name="floors"></param>
        /// <param name="offheight"></param>
        /// <returns></returns>
        public static int CalcFloorIndexInElevation(Transaction trans, BlockReference br, BlockReference Grid, List<double> floors, ref double offheight)
        {
            // Grid must be given because its base height sets the zero level for the floor list.
            if (Grid == null) throw new Exception("传入的轴网不能为空!");
            // The floor levels are shifted into grid-relative values in a new list, so the
            // caller's list is not modified.
            floors = floors.Select(z => z - StoreyTools.GetBaseHeight(Grid)).ToList();

            // The insertion point's Y is the default reference, and it stays in use when
            // IsCopyVirtical is "true".
            var val = br.Position.Y;
            var attr = (EntityAttr)PropertyTools.GetProperty(br.Id, trans);

            //构件计算标高方式转换
            if (XDataTools.GetXDataValue(br.ObjectId, "IsCopyVirtical", false).ToLower() != "true")
            {
                if (attr.CalcFloorPosition == emCalcFloorPosition.底部)
                {
                    // Dynamic blocks use BlockTools.CalcExtents instead of GeometricExtents to get
                    // the bottom, centre or top.
                    if (!br.IsDynamicBlock)
                    {
                        val = br.GeometricExtents.MinPoint.Y;
                    }
                    else
                    {
                        val = BlockTools.CalcExtents(br.ObjectId, trans).MinPoint.Y;
                    }
                }
                else if (attr.CalcFloorPosition == emCalcFloorPosition.中心)
                {
                    if (!br.IsDynamicBlock)
                    {
                        val = (br.GeometricExtents.MaxPoint.Y + br.GeometricExtents.MinPoint.Y) / 2;
                    }
                    else
                    {
                        Extents3d extents = BlockTools.CalcExtents(br.ObjectId, trans);
                        val = (extents.MaxPoint.Y + extents.MinPoint.Y) / 2;
                    }
                }
                else if (attr.CalcFloorPosition == emCalcFloorPosition.顶部)
                {
                    if (!br.IsDynamicBlock)
                    {
                        val = br.GeometricExtents.MaxPoint.Y;
                    }
                    else
                    {
                        val = BlockTools.CalcExtents(br.ObjectId, trans).MaxPoint.Y;
                    }
                }
            }

            // Floors are searched from the top down, so with ascending levels the highest level at
            // or below val wins.
            for (int i = floors.Count - 1; i >= 0; i--)
            {
                // Example: levels [0, 3000, 6000] and val 3500 give index 1; val -200 matches no
                // level and falls to index 0 by the i == 0 check.
                if (val >= floors[i] || i == 0)
                {
                    // The offset is always measured from the insertion point, even when val came
                    // from the bottom, centre or top, so it can differ from val - floors[i].
                    offheight = br.Position.Y - floors[i];
                    return i;
                }
            }

            // Reached only when the floor list is empty.
            return 0;
        }
        #endregion
    }
}
