/*
 * Places axis grid blocks and axis tag blocks, and regenerates existing axis grids after their
 * spacing changes. PutAxis and PutAxisTag share one pattern: build an attribute object through
 * PropertyTools, insert the block with BlockTools.PutBlock, then store the attributes on the new
 * reference. EditAndPutAxisNew gathers the axes to redraw and sorts them by drawing style. Within
 * one loop it regenerates block names per style, erases the old blocks and inserts the new axis
 * with its tags at the old position. State carried across that loop (per-floor block names, new
 * and first old widths and depths, the isEdit flag) links later axes to earlier ones. Devices
 * inside each redrawn main axis are moved afterwards.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CZStudio.CommonLibrary.DataBaseService.Model;
using CZStudio.CommonLibrary.GeneralLibrary;
using ZenleVio.Model;
using FSCommon;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenleVio.CAD.DrawingTools
{
    public partial class AxisDrawingTools : MakeDrawingBase
    {
        /// <summary>
        /// 绘制轴
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="blockName"></param>
        /// <param name="basePosition"></param>
        /// <param name="style"></param>
        /// <param name="axisName"></param>
        /// <returns></returns>
        public static ObjectId PutAxis(Transaction trans, string blockName, Point3d basePosition, emEntityStyle style, string axisName, bool isSteel, bool isOtherAxis, double colWidth, string wDirection, string hDirection)
        {
            //查找数据库预先定义的属性
            BaseAttr baseAttr = null;
            // With isOtherAxis set, NewAxisOtherAttr is used, and it receives no axisName,
            // wDirection or hDirection, so those arguments have no effect in that case.
            if (!isOtherAxis)
            {
                baseAttr = PropertyTools.NewAxisAttr(style, blockName, axisName, GetWidths(trans), GetDepths(trans), isSteel, colWidth, wDirection, hDirection);
            }
            else
            {
                baseAttr = PropertyTools.NewAxisOtherAttr(style, blockName, GetWidths(trans), GetDepths(trans), isSteel, colWidth);
            }
            // The block name is assigned again after the attribute is built, so the stored
            // attributes name the block that is actually inserted.
            baseAttr.BlockName = blockName;
            // Insertion uses a zero Scale3d and zero rotation; a null id is passed straight back
            // and no properties are written.
            ObjectId objId = BlockTools.PutBlock(baseAttr, basePosition, new Scale3d(0, 0, 0), 0);
            if (objId == ObjectId.Null)
                return objId;
            PropertyTools.AddUpdateProperty(objId, baseAttr);

            return objId;
        }


        /// <summary>
        /// 绘制轴标
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="blockName"></param>
        /// <param name="basePosition"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public static ObjectId PutAxisTag(Transaction trans, string blockName, Point3d basePosition, emEntityStyle style)
        {
            //查找数据库预先定义的属性
            AxisTagAttr baseAttr = PropertyTools.NewAxisTagAttr(style, blockName);
            // Same sequence as PutAxis: set the block name, insert, and skip the property write
            // when insertion returns a null id.
            baseAttr.BlockName = blockName;
            ObjectId objId = BlockTools.PutBlock(baseAttr, basePosition, new Scale3d(0, 0, 0), 0);
            if (objId == ObjectId.Null)
                return objId;
            PropertyTools.AddUpdateProperty(objId, baseAttr);

            return objId;
        }


        /// <summary>
        /// 修改并重绘轴线
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="ids"></param>
        /// <param name="isEdit"></param>
        /// <param name="isEditAll"></param>
        public static List<ObjectId> EditAndPutAxisNew(Transaction trans, List<ObjectId> ids, bool isEdit = true, bool isEditAll = false)
        {
            // An empty or null selection is only accepted when isEditAll is set, because that mode
            // replaces ids with every axis in the drawing.
            if ((ids == null || ids.Count == 0) && !isEditAll)
                return null;
            //清除当前设置下所有的轴线
            List<ObjectId> axisObjIds = ZenleVio.CAD.AxisTools.FindAllAxis();
            if (isEditAll)
            {
                // Editing all discards the caller's list; every axis returned by FindAllAxis is
                // redrawn, sorted by drawing style.
                ids = axisObjIds.OrderBy(t => t.GetXDataValue<emEntityStyle>(DxfCodeXdata.DrawingStyle)).ToList();
            }
            else
            {
                List<ObjectId> otherAxisIds = new List<ObjectId>();
                foreach (ObjectId id in ids)
                {
                    // The DrawingStyle test reads the first entry of ids, so a list whose first
                    // entry is not a main axis ends the method with null.
                    if (!emEntityStyle.Axis.ToString().Equals(XDataTools.GetXDataValue(ids.First(), "DrawingStyle")))
                        return null;
                    //获取同楼层施工轴线
                    var axisBlockRef = GetAxis(trans, axisObjIds, emEntityStyle.ConstructAxis, XDataTools.GetXDataValue(id, "Floor"));
                    //施工轴线存在时一并重绘
                    if (axisBlockRef != null)
                    {
                        // A construction axis is added once, even when several selected axes share
                        // its floor or it was already selected.
                        if (!ids.Contains(axisBlockRef.ObjectId) && !otherAxisIds.Contains(axisBlockRef.ObjectId))
                        {
                            otherAxisIds.Add(axisBlockRef.ObjectId);
                        }
                    }
                }
                // The extra ids are appended after the foreach, because adding to ids while
                // enumerating it would throw InvalidOperationException.
                if(otherAxisIds.Count > 0)
                    ids.AddRange(otherAxisIds);
            }
            // After merging, the first entry must still carry the Axis drawing type, otherwise
            // nothing is redrawn.
            if (!emEntityType.Axis.ToString().Equals(XDataTools.GetXDataValue(ids.First(), "DrawingType")))
            {
                return null;
            }
            // Sorting by drawing style decides whether a construction axis comes after the main
            // axis of its floor. One that comes first finds no entry in constructFloorDict and is
            // skipped.
            ids = ids.OrderBy(t => t.GetXDataValue<emEntityStyle>(DxfCodeXdata.DrawingStyle)).ToList();
            //获取第一个轴线的信息
            BlockReference blockRef = (BlockReference)trans.GetObject(ids.First(), OpenMode.ForRead);
            AxisAttr proAttr = (AxisAttr)PropertyTools.GetProperty(ids.First(), trans);
            // Column width comes from the first axis only. When DataTypeHelper.IsDouble rejects
            // the stored text, 800 is used, so a value such as "abc" becomes 800.0.
            string width = XDataTools.GetXDataValue(ids.First(t => t != null), "ColWidth");
            if (!DataTypeHelper.IsDouble(width))
                width = "800";
            double colWidth = double.Parse(width);
            // A missing IsSteel value counts as false; bool.Parse accepts "True" or "False" in any
            // case and throws FormatException on other text.
            var now = XDataTools.GetXDataValue(ids.First(), "IsSteel"); if (string.IsNullOrEmpty(now)) now = false.ToString();
            var isSteel = bool.Parse(now);
            // These flags, read from the first axis, apply to every axis in the loop. isSteel and
            // colWidth are also passed by ref to MakeAxis, so one call can change them for the
            // axes after it.
            now = XDataTools.GetXDataValue(ids.First(), "IsOtherAxis"); if (string.IsNullOrEmpty(now)) now = false.ToString();
            var isOtherAxis = bool.Parse(now);
            //刷新前的总数量与位置
            List<ObjectId> list = new List<ObjectId>();
            list.AddRange(ids);
            // The keys of this floor dictionary are passed as levels when the zero construction
            // axes are drawn.
            var allLevelDict = FindFloorDesignHeight(axisObjIds, false);
            //记录当次生成的轴线对象
            ObjectId obj = ObjectId.Null;
            List<ObjectId> retObjIds = new List<ObjectId>();
            //记录施工层信息
            Dictionary<emFloor, List<string>> constructFloorDict = new Dictionary<emFloor, List<string>>();
            //记录需移动设备的轴线信息
            List<AxisStatusAttr> otherAxisAttrs = new List<AxisStatusAttr>();
            BlockReference blockRefX = null;
            AxisStatusAttr axisStatusAttr = null;
            List<string> blockNames = null;
            List<ObjectId> idsX = null;
            // 生成的进深数据
            List<int> newDepths = null;
            // 第一个主轴网重绘前的进深数据
            List<int> firstOldDepths = null;
            // 生成的开间数据
            List<int> newWidths = null;
            // 第一个主轴网重绘前的开间数据
            List<int> firstOldWidths = null;
            // 重绘前的开间数据
            List<int> oldWidths = null;
            // 重绘前的进深数据
            List<int> oldDepths = null;
            BlockReference blockRefY = null;
            Point3d basePosition = Point3d.Origin;
            // This set is passed by ref into every MoveDevicesForGridChanged call, so all the
            // calls share it.
            HashSet<long> alreadyMoveDevices = new HashSet<long>();
            //避免重复循环多次
            foreach (var objId in list)
            {
                if (objId.IsNull)
                    continue;
                // Ids that are null or are not of the Axis drawing type are skipped rather than
                // aborting the redraw.
                if (!emEntityType.Axis.ToString().Equals(XDataTools.GetXDataValue(objId, "DrawingType")))
                {
                    continue;
                }
                proAttr = (AxisAttr)PropertyTools.GetProperty(objId, trans);
                // Without stored properties, a default AxisAttr is used, and its DrawingStyle then
                // holds the enum's default value.
                if (proAttr == null)
                    proAttr = new AxisAttr();
                blockRef = (BlockReference)trans.GetObject(objId, OpenMode.ForRead);
                string wDirection = XDataTools.GetXDataValue(objId, "WDirection");
                if (string.IsNullOrEmpty(wDirection))
                    wDirection = CZStudio.CommonLibrary.DataBaseService.Model.OrthogonalDirections.Bottom.ToString();
                string hDirection = XDataTools.GetXDataValue(objId, "HDirection");
                if (string.IsNullOrEmpty(hDirection))
                    hDirection = CZStudio.CommonLibrary.DataBaseService.Model.OrthogonalDirections.Left.ToString();

                switch (proAttr.DrawingStyle)
                {
                    // A construction axis generates nothing itself; it reuses the block names
                    // recorded for its floor by a main axis earlier in the loop, and is skipped
                    // when there are none.
                    case emEntityStyle.ConstructAxis:
                        //图层为空，无需再进行创建
                        if (constructFloorDict == null || constructFloorDict.Count == 0 || !constructFloorDict.ContainsKey(proAttr.DeviceFloor))
                            continue;
                        var floor = proAttr.DeviceFloor;
                        blockNames = constructFloorDict[floor];
                        if (blockNames == null || blockNames.Count == 0)
                            continue;
                        break;
                    case emEntityStyle.Axis:
                        // For steel grids the floor selects the type: F1 or F2 gives NoUseGrid, F3
                        // gives UseGrid, F21 gives Basement and any other floor NoFloor. Non-steel
                        // grids only distinguish F21 (Basement) from the rest (NoFloor).
                        if (isSteel)
                        {
                            if (proAttr.DeviceFloor == emFloor.F1 || proAttr.DeviceFloor == emFloor.F2)
                                blockNames = MakeAxis(trans, null, ref colWidth, ref isSteel, isOtherAxis, emFloorType.NoUseGrid, true, isEdit, ref oldWidths, ref oldDepths, ref newWidths, ref newDepths, ref wDirection, ref hDirection);
                            else if (proAttr.DeviceFloor == emFloor.F3)
                                blockNames = MakeAxis(trans, null, ref colWidth, ref isSteel, isOtherAxis, emFloorType.UseGrid, true, isEdit, ref oldWidths, ref oldDepths, ref newWidths, ref newDepths, ref wDirection, ref hDirection);
                            else if (proAttr.DeviceFloor == emFloor.F21)
                                blockNames = MakeAxis(trans, null, ref colWidth, ref isSteel, isOtherAxis, emFloorType.Basement, true, isEdit, ref oldWidths, ref oldDepths, ref newWidths, ref newDepths, ref wDirection, ref hDirection);
                            else
                                blockNames = MakeAxis(trans, null, ref colWidth, ref isSteel, isOtherAxis, emFloorType.NoFloor, true, isEdit, ref oldWidths, ref oldDepths, ref newWidths, ref newDepths, ref wDirection, ref hDirection);
                        }
                        else
                        {
                            if (proAttr.DeviceFloor == emFloor.F21)
                                blockNames = MakeAxis(trans, null, ref colWidth, ref isSteel, isOtherAxis, emFloorType.Basement, true, isEdit, ref oldWidths, ref oldDepths, ref newWidths, ref newDepths, ref wDirection, ref hDirection);
                            else
                                blockNames = MakeAxis(trans, null, ref colWidth, ref isSteel, isOtherAxis, emFloorType.NoFloor, true, isEdit, ref oldWidths, ref oldDepths, ref newWidths, ref newDepths, ref wDirection, ref hDirection);
                        }
                        // Only the first main axis sets these old spacings, and every later status
                        // record reuses them as its old grid.
                        if (firstOldDepths == null)
                        {
                            firstOldDepths = oldDepths;
                            firstOldWidths = oldWidths;
                        }
                        // A second main axis on the same floor replaces the entry, so the
                        // construction axis takes the blocks of the last main axis redrawn.
                        constructFloorDict[proAttr.DeviceFloor] = blockNames;
                        // Clearing isEdit means only the first main axis is generated with the
                        // caller's isEdit value; later ones get false.
                        isEdit = false;
                        break;
                    // The zero construction Y axis is drawn from newDepths and the X axis from
                    // newWidths, both left by the most recent MakeAxis call. Its block name is the
                    // style name plus a suffix from Utilities.GuidTo16String.
                    case emEntityStyle.ZeroConstructAxisY:
                        if (allLevelDict != null)
                            blockNames = DrawMainAxis(trans, newDepths, allLevelDict.Keys.ToList(), isSteel, emEntityStyle.ZeroConstructAxisY.ToString() + "_" + Utilities.GuidTo16String(), proAttr.Name, wDirection, hDirection);
                        break;
                    case emEntityStyle.ZeroConstructAxisX:
                        if (allLevelDict != null)
                            blockNames = DrawMainAxis(trans, newWidths, allLevelDict.Keys.ToList(), isSteel, emEntityStyle.ZeroConstructAxisX.ToString() + "_" + Utilities.GuidTo16String(), proAttr.Name, wDirection, hDirection);
                        break;
                    default:
                        break;
                }
                // A style that yields no block names stops the whole method with null, and the ids
                // collected in retObjIds so far are not returned.
                if (blockNames == null || blockNames.Count == 0)
                    return null;
                // The old block's position, name, attributes and grid data are captured before
                // erasure, because the new block is placed from this record.
                axisStatusAttr = new AxisStatusAttr();
                axisStatusAttr.AxisPosition = blockRef.Position;
                axisStatusAttr.Name = BlockTools.BlockName(blockRef);
                axisStatusAttr.Attr = (AxisAttr)PropertyTools.GetProperty(blockRef.ObjectId, trans) ?? proAttr;
                axisStatusAttr.oldDepths = firstOldDepths;
                axisStatusAttr.oldWidths = firstOldWidths;
                axisStatusAttr.newGridWidths = newWidths;
                axisStatusAttr.newGridDepths = newDepths;
                // Devices are the DeviceTag references found within the bounding box of the old
                // axis block.
                axisStatusAttr.Devices = FilterTools.ExecuteBlockReferenceByPolygon(trans, "DeviceTag", blockRef.GeometricExtents.MinPoint, blockRef.GeometricExtents.MaxPoint);
                //轴线另外加入处理
                if (axisStatusAttr.Attr.DrawingStyle == emEntityStyle.Axis)
                    otherAxisAttrs.Add(axisStatusAttr);
                //施工轴线只有一层，直接进入下一步工作
                if (proAttr.DrawingStyle != emEntityStyle.ConstructAxis)
                {
                    //同时删除轴线明细
                    //清除轴线明细X
                    idsX = FilterTools.ExecuteByBlockName(BlockTools.BlockName(blockRef) + "_X");
                    if (idsX != null && idsX.Count > 0)
                    {
                        foreach (var id in idsX)
                        {
                            blockRefX = (BlockReference)trans.GetObject(id, OpenMode.ForWrite);
                            blockRefX.Erase();
                        }
                    }
                    //清除轴线明细Y
                    idsX = FilterTools.ExecuteByBlockName(BlockTools.BlockName(blockRef) + "_Y");
                    if (idsX != null && idsX.Count > 0)
                    {
                        foreach (var id in idsX)
                        {
                            blockRefY = (BlockReference)trans.GetObject(id, OpenMode.ForWrite);
                            blockRefY.Erase();
                        }
                    }
                    //清除轴主体
                    idsX = FilterTools.ExecuteByBlockName(BlockTools.BlockName(blockRef));
                    if (idsX != null && idsX.Count > 0)
                    {
                        foreach (var id in idsX)
                        {
                            blockRefY = (BlockReference)trans.GetObject(id, OpenMode.ForWrite);
                            blockRefY.Erase();
                        }
                    }
                }
                // The first generated name is the axis body; the remaining names are tags placed
                // at the body's base position.
                foreach (string blockName in blockNames)
                {
                    //轴线
                    if (blockName == blockNames[0])
                    {
                        obj = PutAxis(trans, blockName, axisStatusAttr.AxisPosition, axisStatusAttr.Attr.DrawingStyle, string.Empty, isSteel, isOtherAxis, colWidth, wDirection, hDirection);
                        // A failed insertion stops the loop over names, so none of this axis's
                        // remaining tags are placed.
                        if (obj == ObjectId.Null)
                            break;
                        basePosition = axisStatusAttr.AxisPosition;
                        //赋值相关属性
                        axisStatusAttr.Attr.BlockName = BlockTools.BlockName(obj);
                        axisStatusAttr.Attr.Handle = obj.Handle.Value;
                        axisStatusAttr.Attr.Widths = newWidths;
                        axisStatusAttr.Attr.Depths = newDepths;
                        axisStatusAttr.Attr.IsSteel = isSteel;
                        axisStatusAttr.Attr.ColWidth = colWidth;
                        axisStatusAttr.Attr.WDirection = wDirection;
                        axisStatusAttr.Attr.HDirection = hDirection;
                        //记录当次生成的轴线对象
                        axisStatusAttr.NewAxisObj = obj;
                        if (string.IsNullOrEmpty(proAttr.Name))
                            axisStatusAttr.Attr.Name = EnumUtilities.GetEnumDescriptionString(typeof(emEntityStyle), axisStatusAttr.Attr.DrawingStyle.ToString()) + "_" + obj.Handle.Value.ToString();
                        else
                            axisStatusAttr.Attr.Name = proAttr.Name;
                        // The drawing style is read back from the old object's XData, replacing
                        // the value carried in the attributes.
                        axisStatusAttr.Attr.DrawingStyle = (emEntityStyle)Enum.Parse(typeof(emEntityStyle), XDataTools.GetXDataValue(objId, "DrawingStyle", true));
                        //更新主体属性数据
                        PropertyTools.AddUpdateProperty(obj, axisStatusAttr.Attr);
                        //记录未添加标高楼层的总数量
                        retObjIds.Add(obj);
                    }
                    else
                    {
                        //轴标
                        PutAxisTag(trans, blockName, basePosition, axisStatusAttr.Attr.DrawingStyle);
                    }
                }
                // Resetting the position keeps the next axis's tags from inheriting this axis's
                // location.
                basePosition = Point3d.Origin;
            }
            //轴网变化后移动设备
            var movedAxisAttrs = otherAxisAttrs.Where(t => t.NewAxisObj != ObjectId.Null);
            if (movedAxisAttrs == null || movedAxisAttrs.Count() == 0)
                return retObjIds;
            foreach (var item in movedAxisAttrs)
            {
                // Each device list is shifted from the old grid (the first main axis's old
                // spacings) to the new grid spacings, relative to the axis position.
                MoveDevicesForGridChanged(trans, item.Devices, null, item.AxisPosition, item.oldWidths, item.oldDepths, item.newGridWidths, item.newGridDepths, ref alreadyMoveDevices);
            }
            return retObjIds;
        }
    }
}
