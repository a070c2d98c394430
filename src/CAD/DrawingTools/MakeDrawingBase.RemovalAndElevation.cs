/*
 * Removes drawing objects tied to a selection and places or moves elevation copies of plan
 * devices, floor by floor. RemoveSelDevice works in two ways: a selected floor mark erases that
 * floor's elevation axis blocks and then recalculates design heights and rebuilds the elevation
 * view; selected plan objects instead collect their linked devices and erase them after the user
 * confirms. PutAndMoveElevationDeviceByFloor maps each plan block reference to a point on an
 * elevation or section view, creating or moving the linked device and recording dynamic block data
 * as DynamicItem entries. RestoreDynamic applies such entries in its own committed transaction,
 * and the two Get…ElevationFlag methods choose the view style from rotation and mirroring.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CZStudio.CommonLibrary.GeneralLibrary.Serializer;
using ZenleVio.Model;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using CZStudio.CommonLibrary.DataBaseService;
using FSCommon;
using FSCommon.DB;

namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 绘制相关的基础设施方法。
    /// </summary>
    public partial class MakeDrawingBase
    {        
       
       /// <param name="trans">事务。不可以使用BaseTools.TransactionManager.StartTransaction()。因为此方法没有提交当前事务的功能。</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool RemoveSelDevice(Transaction trans,List<ObjectId> selids)
        {            
            // Devices linked to all selected plan objects pile up here and are erased only after
            // the loop, so the confirmation dialog is shown once for the whole selection.
            List<BlockReference> listRefDevice = new List<BlockReference>();
            List<ObjectId> ids = new List<ObjectId>();
            List<BlockReference> listDevice = new List<BlockReference>();
            // Once any floor mark is selected, the method takes the floor-height branch after the
            // loop and erases no linked devices. floorHeight keeps the value of the last floor
            // mark read.
            bool isFloorHeight = false;
            double floorHeight = 0;
            foreach (var selId in selids)
            {
                try
                {
                    // Cleared for each selection so that only this selection's devices are
                    // appended to listRefDevice.
                    listDevice.Clear();
                    //删除标高和引线
                    if (emEntityType.FloorMark.ToString().Equals(XDataTools.GetXDataValue(selId,"DrawingType", true)))
                    {
                        isFloorHeight = true;
                        // A missing or empty FloorHeight counts as 0; a non-numeric value makes
                        // double.Parse throw, and the catch below skips this selection.
                        floorHeight = string.IsNullOrEmpty(XDataTools.GetXDataValue(selId, "FloorHeight", true)) ? 0 : double.Parse(XDataTools.GetXDataValue(selId, "FloorHeight", true));

                        //找到所有标高点
                        var ax = AxisTools.FindAllAxis();
                        // Looks up the elevation axis block for the floor stored on the selected
                        // mark; its block name is the base for the names erased below.
                        var br = GetAxis(trans,ax, emEntityStyle.ELEVATIONAXIS, XDataTools.GetXDataValue(selId,"Floor", true));
                        if (br != null && !br.IsErased)
                        {                            
                            BlockReference other = null;
                            // Erases references to the "_X" block, then the "_Y" block, then the
                            // base block. Ids already erased are skipped, so an id returned by
                            // more than one query is not erased twice.
                            ids = FilterTools.ExecuteByBlockName(BlockTools.BlockName(br) + "_X");
                            if (ids != null && ids.Count > 0)
                            {                                
                                foreach (var id in ids)
                                {
                                    if (id.IsErased) continue;
                                    other = (BlockReference)trans.GetObject(id, OpenMode.ForWrite);
                                    other.Erase();
                                }
                            }
                            ids = FilterTools.ExecuteByBlockName(BlockTools.BlockName(br) + "_Y");
                            if (ids != null && ids.Count > 0)
                            {
                                foreach (var id in ids)
                                {
                                    if (id.IsErased) continue;
                                    other = (BlockReference)trans.GetObject(id, OpenMode.ForWrite);
                                    other.Erase();
                                }
                            }
                            ids = FilterTools.ExecuteByBlockName(BlockTools.BlockName(br));
                            if (ids != null && ids.Count > 0)
                            {
                                foreach (var id in ids)
                                {
                                    if (id.IsErased) continue;
                                    other = (BlockReference)trans.GetObject(id, OpenMode.ForWrite);
                                    other.Erase();
                                }
                            }                           
                        }
                    }
                    //删除关联的设备图元
                    else if (emEntityType.Plan.ToString().Equals(XDataTools.GetXDataValue(selId,"DrawingType", true)))
                    {
                        // The linked devices are opened for read only here; they are upgraded to
                        // write just before erasing.
                        ids = GetRefHandleDevice(trans, selId, false);
                        if (ids != null && ids.Count > 0)
                        {
                            foreach (var id in ids)
                            {
                                if ((id == ObjectId.Null) || id.IsErased) continue;
                                listDevice.Add((BlockReference)(trans.GetObject(id, OpenMode.ForRead)));
                            }
                        }
                        if (listDevice != null && listDevice.Count > 0) listRefDevice.AddRange(listDevice);
                    }
                }
                catch (System.Exception ex)
                {
                    // A failure on one selection is only printed, and the loop goes on with the
                    // next selection.
                    Console.WriteLine(ex.Message);
                }            
            }
            if (isFloorHeight)
            {
                int oldFixDesignHeight = -1;
                int newFixDesignHeight = -1;                
                // Order matters: the floor design heights are read before ChangeAllDesignHeight
                // and again after it, and the rebuild receives the fixed design height from before
                // the change.
                double curHigh = AxisDrawingTools.GetPickHigh(trans);                
                AxisDrawingTools.OldFloor = AxisDrawingTools.GetFloorDesignHeights(trans, ref oldFixDesignHeight);                
                // Returns false before changing anything if the current floor heights cannot be
                // read.
                if (AxisDrawingTools.OldFloor == null || oldFixDesignHeight == -1) return false;
                AxisDrawingTools.ChangeAllDesignHeight(trans, emEntityStyle.SECTIONVIEWAXIS, floorHeight, curHigh);                
                AxisDrawingTools.NewFloor = AxisDrawingTools.GetFloorDesignHeights(trans, ref newFixDesignHeight);
                AxisDrawingTools.ReBuildElevationViewForFloorHeightChanged(trans, oldFixDesignHeight);                
                return true;
            }
            else
            {
                // Nothing linked was found, so no dialog is shown and false is returned.
                if (listRefDevice.Count == 0) return false;
                // Any answer other than OK leaves every device in place and returns false.
                DialogResult dr = Utilities.SelectBox("是否确定删除所有关联设备？");
                if (dr != DialogResult.OK) return false;
                ObjectId[] sDeviceIds = null;
                foreach (var ldevice in listRefDevice)
                {
                    if (ldevice == null || ldevice.IsErased) continue;
                    // Upgrade is needed because the devices were opened ForRead when collected.
                    if (!ldevice.IsWriteEnabled) ldevice.UpgradeOpen();
                    // Devices styled as an elevation axis own a group; the other members of the
                    // group are erased first so that no leaders or blocks are left behind.
                    if (emEntityStyle.ELEVATIONAXIS.ToString().Equals(XDataTools.GetXDataValue(ldevice,"DrawingStyle")))
                    {
                        sDeviceIds = GroupTools.GetGroupItem(trans, ldevice.ObjectId);
                        if (sDeviceIds != null && sDeviceIds.Count() > 0)
                        {
                            //删除分组中的对象
                            foreach (var id in sDeviceIds)
                            {
                                // The device itself is skipped here, matched by handle value,
                                // because it is erased after this loop.
                                if (ldevice.Handle.Value == id.Handle.Value) continue;
                                object o1 = trans.GetObject(id, OpenMode.ForWrite);
                                if (o1 is MLeader)
                                {
                                    MLeader m = (MLeader)o1;
                                    if(m!=null) m.Erase();
                                }
                                else
                                {
                                    BlockReference sbr = (BlockReference)o1;
                                    if (sbr != null) sbr.Erase();
                                }
                            }
                        }
                    }
                    ldevice.Erase();
                    // Returns the erased object to read mode; it stays open within the caller's
                    // transaction.
                    ldevice.DowngradeOpen();
                }
                return true;
            }                 
        }
        /// <summary>
        /// 按楼层统一移动立面对象
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<ObjectId> PutAndMoveElevationDeviceByFloor
            (Transaction trans,emEntityStyle style,
            List<BlockReference> brs, double designHeight,
            BlockReference planBase, BlockReference elevationBase,
            ref List<DynamicItem> dynamicItems,
            bool isOnlyMove = false, bool isMakeBin = false)
        {
            // Offsets are measured from the plan base point and then applied to the elevation base
            // point, so both bases must belong to the same floor.
            Point3d pPoint = planBase.Position;
            Point3d ePoint = elevationBase.Position;
            double designHeightUsed = designHeight;
            List<ObjectId> devices = new List<ObjectId>();
            DynamicItem item = null;
            // A null list is replaced with a new one, so the caller's ref variable always comes
            // back non-null.
            if (dynamicItems == null) dynamicItems = new List<DynamicItem>();
            for (int i = 0; i < brs.Count; i++)
            {
                var pbr = brs[i];
                // Bins are skipped unless isMakeBin is set.
                if (!isMakeBin && BinDrawingTools.IsBin(pbr.ObjectId)) continue;//垃圾桶直接跳过，不做操作。
                // Objects whose IsCopyObj value reads "TRUE" in any letter case are skipped.
                if(true.ToString().ToUpper().Equals(XDataTools.GetXDataValue(pbr, "IsCopyObj").ToUpper())) continue;
                string groupName = XDataTools.GetXDataValue(pbr, "GroupName");
                Point3d ppoint = pbr.Position;
                // A negative X scale marks a mirrored plan block; this decides between left and
                // right views in the flag methods.
                bool isMirror = (pbr.ScaleFactors.X < 0);//判断平面构件镜像              
                double rotation = pbr.Rotation;
                //立面只考虑构件的高度(offset)，不再考虑构件的位置在原始基点的高度(block.Pos.Y - planBase.Pos.Y)
                EntityAttr property = (EntityAttr)PropertyTools.GetProperty(pbr.ObjectId, trans);
                double offset = property.OffsetHeight;//构件自身高度
                
                //墙内嵌图元标高为墙标高
                bool IsInnerBAndR = false;
                // For inverted embedded items, the height comes from the DesignHeight of the
                // section-view floor mark matching planBase's Floor. If no such mark is found,
                // designHeightUsed keeps the value it had before this item.
                if (IsInvertedEmbed(pbr.ObjectId))
                {
                    string floor = XDataTools.GetXDataValue(planBase, "Floor");
                    var floorBlock = FindFloor(trans,emEntityStyle.SECTIONVIEWAXIS, emEntityType.FloorMark,floor,emFindFloor.DesignHeight);
                    if (floorBlock != null) designHeightUsed = double.Parse(XDataTools.GetXDataValue(floorBlock, "DesignHeight"));
                    IsInnerBAndR = true;
                }
                else designHeightUsed = designHeight;

                Point3d cp = Point3d.Origin;
                emEntityStyle imageStyle;

                // Front section view: X follows the plan X offset. Example: plan base (100,200),
                // elevation base (1000,0), device at (150,260), offset 30, design height 3000
                // gives (1050, 3030). An embedded item instead gets Y = 0 + (3000 − 30) = 2970.
                if (style == emEntityStyle.SECTIONVIEWREFAXIS)
                {
                    if(!IsInnerBAndR) cp = new Point3d(ePoint.X + (ppoint.X - pPoint.X), ePoint.Y + offset + designHeightUsed, 0);
                    //墙内嵌，截面图标高为 墙标高 - 偏移高度              
                    else  cp = new Point3d(ePoint.X + (ppoint.X - pPoint.X), ePoint.Y + (designHeightUsed - offset), 0);
                    imageStyle = GetFrontElevationFlag(isMirror, rotation);
                }
                else
                {
                    // Side view: X follows the plan Y offset, mirrored. With the same numbers, X =
                    // 1000 − (260 − 200) = 940, and Y is worked out as in the front case.
                    if (!IsInnerBAndR) cp = new Point3d(ePoint.X - (ppoint.Y - pPoint.Y), ePoint.Y + offset + designHeightUsed, 0);
                    //墙内嵌，截面图标高为 墙标高 - 偏移高度              
                    else cp = new Point3d(ePoint.X - (ppoint.Y - pPoint.Y), ePoint.Y + (designHeightUsed - offset), 0);
                    imageStyle = GetLeftElevationFlag(isMirror, rotation);
                }                

                // Existing elevation devices that refer back to this plan block are reused. A new
                // one is created only when none exists and isOnlyMove is false.
                List<ObjectId> deviceIds = FindDeviceIdByRefHandle(trans,pbr.ObjectId, style,elevationBase);
                if (deviceIds == null || deviceIds.Count == 0)
                {
                    if (isOnlyMove) continue;
                    var imagePath = CADUtilities.GetImagePathForLocalFile(groupName, imageStyle.ToString());
                    // No image file for this group and view style means no device is made for this
                    // plan block.
                    if (string.IsNullOrEmpty(imagePath)) continue;
                    ObjectId device = PutTargetObject(trans,imagePath, groupName, pbr, cp, 0.0);
                    if (device == ObjectId.Null) continue;
                    // The plan block's property record is reused with the new device's style,
                    // handle and block name. Its RefHandle points back to the plan block, which is
                    // how FindDeviceIdByRefHandle finds this device on later calls.
                    property.DrawingStyle = style;
                    property.Handle = device.Handle.Value;
                    property.BlockName = BlockTools.BlockName(device);
                    property.RefHandle = pbr.ObjectId.Handle.Value.ToString();
                    PropertyTools.AddUpdateProperty(device, property);
                    RefHandleTools.AddRefHandle(device, pbr.ObjectId);
                    BlockTools.SetLayer(device, property);
                    if(deviceIds == null) deviceIds = new List<ObjectId>();
                    deviceIds.Add(device);
                }
                else
                {
                    BlockReference br = null;
                    foreach (var deviceId in deviceIds)
                    {
                        br = (BlockReference)trans.GetObject(deviceId, OpenMode.ForWrite);
                        // Existing devices only have their position reset to cp; rotation and
                        // scale are left as they are.
                        br.Position = cp;
                        br.DowngradeOpen();
                        br.Dispose();
                    }
                }                               
               
                //从数据库中查找构件的动态属性            
                if (deviceIds != null && deviceIds.Count > 0)
                {
                    string sqlExecuteSelect = SqlHelper.con_getcompose1_item;
                    string sqlExecute = string.Empty;
                    DataSet ds = null;
                    foreach (ObjectId deviceId in deviceIds)
                    {
                        string dynamic = string.Empty;
                        // Stored dynamic values are looked up only for elevation-styled devices
                        // whose plan block has both CompleteID and Seq. Single quotes are doubled
                        // before being placed into the query text.
                        if (XDataTools.GetXDataValue(deviceId, "DrawingStyle", false).Contains("Elevation_") &&
                            !string.IsNullOrEmpty(XDataTools.GetXDataValue(pbr, "CompleteID")) &&
                            !string.IsNullOrEmpty(XDataTools.GetXDataValue(pbr, "Seq")))
                        {
                            sqlExecute = string.Format(sqlExecuteSelect, XDataTools.GetXDataValue(pbr, "CompleteID").Replace("'", "''"), XDataTools.GetXDataValue(pbr, "Seq").Replace("'", "''"));
                            ds = FSCommon.AppInstance.localdb.Execute(sqlExecute);
                            if (ds != null && ds.Tables[0].Rows.Count > 0)
                            {
                                dynamic = ds.Tables[0].Rows[0]["DYNAMIC_JSON_F"] == DBNull.Value ? string.Empty : ds.Tables[0].Rows[0]["DYNAMIC_JSON_F"].ToString();
                            }
                        }
                        // These substrings are stripped from the stored JSON before it is
                        // deserialized.
                        if (!string.IsNullOrEmpty(dynamic)) dynamic = dynamic.Replace("null ", "").Replace("0\n", "");

                        // A dynamic target with stored JSON gets a DYNPROP entry carrying the
                        // values. Otherwise, if both blocks are dynamic, a SYSTEM entry records
                        // only the source and target handles.
                        if (DynamicBlockTools.IsDynamic(deviceId) && !string.IsNullOrEmpty(dynamic))
                        {
                            List<DynamicPropItem> dynamics = JsonHelper.DeSerializeNotNull(dynamic, typeof(List<DynamicPropItem>)) as List<DynamicPropItem>;
                            if (dynamics != null && dynamics.Count > 0)
                            {
                                item = new DynamicItem();
                                item.Source = pbr.ObjectId.Handle.Value;
                                item.Target = deviceId.Handle.Value;
                                item.DynamicType = emDynamicType.DYNPROP;
                                item.DynamicObj = dynamics;
                                dynamicItems.Add(item);
                            }                        
                        }
                        else if (DynamicBlockTools.IsDynamic(pbr.ObjectId) && DynamicBlockTools.IsDynamic(deviceId))
                        {                            
                            item = new DynamicItem();
                            item.Source = pbr.ObjectId.Handle.Value;
                            item.Target = deviceId.Handle.Value;
                            item.DynamicType = emDynamicType.SYSTEM;                            
                            dynamicItems.Add(item);
                        }

                        // Every new or moved device id is returned, whether or not it got a
                        // dynamic entry.
                        devices.Add(deviceId);
                    }
                    
                }
            }
            return devices;
        }

        /// <summary>
        /// 恢复动态块的属性
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool RestoreDynamic(List<DynamicItem> dynamicItems)
        {
            // An empty or null list returns false without opening a transaction.
            if (dynamicItems == null || dynamicItems.Count == 0) return false;
            // This method starts and commits its own transaction, so it runs apart from the
            // transaction used when the items were collected.
            using (Transaction trans = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                try
                {
                    ObjectId sourceId = ObjectId.Null;
                    ObjectId targetId = ObjectId.Null;

                    foreach (var item in dynamicItems)
                    {
                        // Items hold handle values, which are turned back into ObjectIds in the
                        // current drawing.
                        targetId = BlockTools.GetObjectId(item.Target);
                        sourceId = BlockTools.GetObjectId(item.Source);
                        switch (item.DynamicType)
                        {
                            case emDynamicType.DYNPROP:
                                // DYNPROP items first apply the stored values to the target and
                                // then call ModifyDynamicProp with the source. SYSTEM items make
                                // only that second call.
                                SetDynamicProp(trans, targetId, (List<DynamicPropItem>)(item.DynamicObj), false);
                                ModifyDynamicProp(trans, sourceId, targetId, true);
                                break;
                             case emDynamicType.SYSTEM:
                                ModifyDynamicProp(trans, sourceId, targetId, true);
                                break;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // An exception stops the remaining items but is only shown to the user. The
                    // finally block still commits whatever was changed, and the method returns
                    // true.
                    Utilities.MsgBox(ex.Message);
                }
                finally
                {
                    trans.Commit();
                    BaseTools.SetFocus();
                }
            }
            return true;
        }        
        /// <summary>
        /// 获取原始基点的朝向，立面对应的类别（从左往右）
        /// </summary> 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static emEntityStyle GetLeftElevationFlag(bool IsMirror, double Rotation)
        {
            emEntityStyle style;
            // The boundaries are π/4, 3π/4, 5π/4 and 7π/4 radians. Rotations below π/4, including
            // negative ones, and those at or above 7π/4 fall into the first case. Example: 1.5708
            // (π/2) gives ELEVATIONVIEWREF_BACK whether or not the block is mirrored.
            if (Rotation >= 5.497787143782138 || Rotation < 0.7853981633974483)
            {
                style = IsMirror ? emEntityStyle.ELEVATIONVIEWREF_RIGHT : emEntityStyle.ELEVATIONVIEWREF_LEFT;
            }
            else if (Rotation < 2.356194490192345)
            {
                style = emEntityStyle.ELEVATIONVIEWREF_BACK;
            }
            else if (Rotation < 3.9269908169872414)
            {
                style = IsMirror ? emEntityStyle.ELEVATIONVIEWREF_LEFT : emEntityStyle.ELEVATIONVIEWREF_RIGHT;
            }
            else if (Rotation < 5.497787143782138)
            {
                style = emEntityStyle.SECTIONVIEWREFAXIS;
            }
            else
            {
                throw new System.Exception("不合法的角度值(不在0~2π之内):" + Rotation);
            }
            return style;
        }
        /// <summary>
        /// 平面对应的类别（从后往前）
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static emEntityStyle GetFrontElevationFlag(bool IsMirror, double Rotation)
        {
            emEntityStyle style;
            // Uses the same quarter ranges as GetLeftElevationFlag, but shifted by one quarter
            // turn: near 0 gives SECTIONVIEWREFAXIS and near π gives BACK. Example: 1.5708 gives
            // ELEVATIONVIEWREF_LEFT, or ELEVATIONVIEWREF_RIGHT when mirrored.
            if (Rotation >= 5.497787143782138 || Rotation < 0.7853981633974483)
            {
                style = emEntityStyle.SECTIONVIEWREFAXIS;
            }
            else if (Rotation < 2.356194490192345)
            {
                style = IsMirror ? emEntityStyle.ELEVATIONVIEWREF_RIGHT : emEntityStyle.ELEVATIONVIEWREF_LEFT;
            }
            else if (Rotation < 3.9269908169872414)
            {
                style = emEntityStyle.ELEVATIONVIEWREF_BACK;
            }
            else if (Rotation < 5.497787143782138)
            {
                style = IsMirror ? emEntityStyle.ELEVATIONVIEWREF_LEFT : emEntityStyle.ELEVATIONVIEWREF_RIGHT;
            }
            else
            {
                throw new System.Exception("不合法的角度值(不在0~2π之内):" + Rotation);
            }
            return style;
        }
    }

}
