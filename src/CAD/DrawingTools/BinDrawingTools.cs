/*
 * Turns selected polylines or circles into bin blocks, places hopper blocks for bins drawn into
 * elevation frames, and keeps the sizes and heights of these blocks in step. The drawing methods
 * work inside AutoCAD transactions and read or write per-entity values through XDataTools and
 * PropertyTools. Block sizes and drawing ids come from the first matching BASE_DRAWING row in the
 * local database. MakeBinDynamicAttr supplies that row as a dynamic-property list to both the
 * conversion path and RestoreElevationDynamic, while GetBinGroupName and GetImageName turn a bin
 * type, or a bin and hopper pair, into the group or image name the lookups use. MakeBin and
 * RestoreElevationDynamic raise the shared IsDBEventEnd flag while they edit blocks and lower it
 * in a finally block.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZenleVio.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using FSCommon;
using System.Data;


namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// Holds only static methods; the unqualified members it calls, such as SetDynamicProp,
    /// PutOtherBlock, CADDB and IsDBEventEnd, are inherited from MakeDrawingBase or its bases.
    /// </summary>
    public class BinDrawingTools : MakeDrawingBase
    {
        /// <summary>
        /// 判断是否是圆鹰嘴
        /// </summary>
        public static bool IsBin(ObjectId id)
        {
            //如果为空、被删除或者不是自有图块
            if (id == ObjectId.Null || id.IsErased || !BlockTools.IsOwnerBlock(id))
            {
                // An id that is null, erased or fails the BlockTools.IsOwnerBlock test is never
                // treated as a bin.
                return false;
            }

            // A BinType value in the entity's dictionary record decides first: any non-empty value
            // other than VALVE marks a bin.
            var binValue = DictTools.GetXrecord_value(id, "BinType");
            if (!string.IsNullOrEmpty(binValue) && binValue != emBinType.VALVE.ToString())
            {
                return true;
            }

            // Without such a value the block name decides by substring, so any name containing
            // "cang" anywhere matches, including hopper names such as "Fcangdou_2".
            string name = BlockTools.BlockName(id);
            if (name.Contains("cang") || name.Contains("Fcang") || name.Contains("cangdou") || name.Contains("Fcangdou"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 取得圆鹰嘴动态块属性集合
        /// </summary>
        /// <param name="style">视图方向</param>
        /// <param name="binType">鹰嘴类型</param>
        /// <param name="drawingID">图元ID</param>
        /// <param name="isOnlyHeight">是否只放置高度</param>
        public static List<DynamicBlockAttr> MakeBinDynamicAttr(emEntityStyle style, emBinType binType, ref string drawingID, bool isOnlyHeight = false,
            bool isNotHeight = false)
        {
            //动态属性的SQL
            string DynamicAttributeSQL = "SELECT DRAWING_ID, IMG_NAME || '_' || DRAWING_VERSION NAME, DY_LENGTH, DY_WIDTH, DY_HEIGHT, DY_OFFSET FROM BASE_DRAWING WHERE STATUS = '0' AND DRAW_STYLE = '{1}' AND GROUP_NAME = '{0}' AND ISCURVER = 'Y'";

            // Argument {0} is the group prefix from GetBinGroupName and {1} is the view name.
            // Neither comes from user text, so string.Format builds the whole query.
            DynamicAttributeSQL = string.Format(DynamicAttributeSQL, GetBinGroupName(binType), style.ToString());

            //取得图元动态属性信息
            DataSet DyDs = FSCommon.AppInstance.localdb.Execute(DynamicAttributeSQL);
            //如果没有动态属性，则直接返回
            if (DyDs == null || DyDs.Tables[0].Rows.Count == 0) return null;

            //动态属性集合
            List<DynamicBlockAttr> DyAttrList = new List<DynamicBlockAttr>();
            // Only the first row of the result is read, so if several drawings share the group and
            // view, the database order picks one. Entries are added in the order DY_LENGTH,
            // DY_WIDTH, DY_OFFSET, DY_HEIGHT. Each carries the column text in Name, or null for a
            // NULL column, which lets callers skip properties this drawing does not have.
            DynamicBlockAttr DyAttr = null;
            // isOnlyHeight drops the three plan sizes, so with isNotHeight left false the list is
            // just DY_HEIGHT; RestoreElevationDynamic relies on that when it writes the height
            // into the first entry.
            if (!isOnlyHeight)
            {
                DyAttr = new DynamicBlockAttr();
                DyAttr.PropType = emDynamicPropType.RANGE;
                DyAttr.BName = "DY_LENGTH";
                DyAttr.Name = (DyDs.Tables[0].Rows[0]["DY_LENGTH"] == DBNull.Value ? null : DyDs.Tables[0].Rows[0]["DY_LENGTH"].ToString());
                DyAttrList.Add(DyAttr);

                DyAttr = new DynamicBlockAttr();
                DyAttr.PropType = emDynamicPropType.RANGE;
                DyAttr.BName = "DY_WIDTH";
                DyAttr.Name = (DyDs.Tables[0].Rows[0]["DY_WIDTH"] == DBNull.Value ? null : DyDs.Tables[0].Rows[0]["DY_WIDTH"].ToString());
                DyAttrList.Add(DyAttr);

                DyAttr = new DynamicBlockAttr();
                DyAttr.PropType = emDynamicPropType.RANGE;
                DyAttr.BName = "DY_OFFSET";
                DyAttr.Name = DyDs.Tables[0].Rows[0]["DY_OFFSET"] == DBNull.Value ? null : DyDs.Tables[0].Rows[0]["DY_OFFSET"].ToString();
                DyAttrList.Add(DyAttr);
            }

            // isNotHeight drops DY_HEIGHT; passing both flags as true yields an empty list but
            // still sets drawingID.
            if (!isNotHeight)
            {
                DyAttr = new DynamicBlockAttr();
                DyAttr.PropType = emDynamicPropType.RANGE;
                DyAttr.BName = "DY_HEIGHT";
                DyAttr.Name = DyDs.Tables[0].Rows[0]["DY_HEIGHT"] == DBNull.Value ? null : DyDs.Tables[0].Rows[0]["DY_HEIGHT"].ToString();
                DyAttrList.Add(DyAttr);
            }

            // drawingID is only written when a row was found; on the null return the caller's
            // value is left as it was.
            drawingID = DyDs.Tables[0].Rows[0]["DRAWING_ID"].ToString();
            return DyAttrList;
        }

        /// <summary>
        /// 把选中的PolyLine转换为圆角鹰嘴类型的风口
        /// </summary>
        public static List<ObjectId> TransPolyLine2Bin(Transaction trans, List<ObjectId> ids, ref emBinType binType)
        {
            // shapes keeps the accepted polylines and circles in selection order; objects of any
            // other type are ignored.
            List<DBObject> shapes = new List<DBObject>();
            DBObject obj = null;

            // binType doubles as the running result: VALVE means nothing has been accepted yet, a
            // polyline sets BIG_SMALL and a circle sets ROUND.
            binType = emBinType.VALVE;

            #region 转换PolyLine为RefHead类型的图元

            foreach (ObjectId id in ids)
            {
                //取得当前选取图元
                obj = trans.GetObject(id, OpenMode.ForRead, false);
                //如果是PolyLine
                if (obj is Polyline)
                {
                    // A polyline after a circle, or a circle after a polyline, throws with the
                    // ERR_BINTYPENOTMATCH resource text, so a selection must be all polylines or
                    // all circles.
                    if (binType != emBinType.VALVE && binType == emBinType.ROUND)
                        throw new Exception(Internationalize.GetResourceString("ERR_BINTYPENOTMATCH"));

                    binType = emBinType.BIG_SMALL;
                    shapes.Add(obj);
                }
                else if (obj is Circle)
                {
                    if (binType != emBinType.VALVE && binType == emBinType.BIG_SMALL)
                        throw new Exception(Internationalize.GetResourceString("ERR_BINTYPENOTMATCH"));

                    binType = emBinType.ROUND;
                    shapes.Add(obj);
                }
            }

            #endregion

            // A selection with no polyline or circle gives a null result, and binType is then
            // still VALVE.
            if (shapes == null || shapes.Count == 0) return null;

            //风口绘制编码
            string drawingID = string.Empty;
            //取得 圆角鹰嘴起步风口动态属性的物理图元参数
            List<DynamicBlockAttr> DyAttrList = MakeBinDynamicAttr(emEntityStyle.ALLDIRECT, binType, ref drawingID);

            // The sizes come from the ALLDIRECT row of the bin group ("cang" for ROUND, "Fcang"
            // otherwise). Every shape reuses the same list entries, so each pass overwrites the
            // Values set for the previous shape.
            BlockReference BlockRef = null;
            List<ObjectId> rtnids = new List<ObjectId>();
            Curve curve = null;
            Point3d TargetPoint = Point3d.Origin;
            Point3d minPoint = Point3d.Origin;
            ObjectId ret = ObjectId.Null;
            BaseAttr attr = null;
            // Device height used when no floor frame is found around the new block.
            double Height = 1500;
            List<DynamicItem> dyItem = null;

            foreach (DBObject cur in shapes)
            {
                curve = cur as Curve;
                // The block is inserted at the lower-left corner of the shape's extents; for a
                // polyline spanning (100,200) to (700,500) that is (100,200).
                minPoint = curve.GeometricExtents.MinPoint;

                attr = PropertyTools.NewAttr(drawingID);
                ret = BlockTools.PutBlock(attr, minPoint, new Scale3d(0, 0, 0), 0);
                // A failed insert skips the shape, leaving it in the drawing and out of the
                // returned ids.
                if (ret == ObjectId.Null) continue;

                // The frame found around the new block supplies floor data; its FloorHeight must
                // then parse as a number, or double.Parse throws out of the method.
                ObjectId floorFrame = FindFrameBySelectDevice(trans, emEntityType.DEVICE, ret, null);

                if (floorFrame != ObjectId.Null)
                {
                    //从图框读取楼层信息写入风口属性表
                    string Floor = XDataTools.GetXDataValue(floorFrame, "Floor");
                    string FloorNo = XDataTools.GetXDataValue(floorFrame, "FloorNo");
                    // An empty DeviceFloor value means MAIN; otherwise it must be an emFloor
                    // member name, or Enum.Parse throws.
                    emFloor DeviceFloor = string.IsNullOrEmpty(XDataTools.GetXDataValue(floorFrame, "DeviceFloor")) ? emFloor.MAIN :
                        (emFloor)Enum.Parse(typeof(emFloor), XDataTools.GetXDataValue(floorFrame, "DeviceFloor"));

                    attr.Floor = Floor;
                    attr.FloorNo = FloorNo;
                    attr.DeviceFloor = DeviceFloor;

                    //取出楼层高度
                    Height = double.Parse(XDataTools.GetXDataValue(floorFrame, "FloorHeight"));
                }

                ((EntityAttr)attr).BinType = binType;
                ((EntityAttr)attr).DeviceHeight = Height;

                //添加XDATA数据
                PropertyTools.AddUpdateProperty(ret, attr);

                BlockRef = (BlockReference)trans.GetObject(ret, OpenMode.ForRead, false);

                //取得风口插入时候的定位点
                TargetPoint = BlockRef.GeometricExtents.MinPoint;

                //修改动态属性
                var DycList = DyAttrList.Where(p => p.Name != null);
                // Only entries with a Name, that is columns that had a value, are applied.
                // DY_LENGTH and DY_WIDTH take the shape's extent along X and Y, so the polyline
                // above gives 600 and 300; DY_OFFSET and DY_HEIGHT keep whatever Value their
                // entries already hold.
                if (DycList != null && DycList.Count() > 0)
                {
                    foreach (DynamicBlockAttr item in DycList)
                    {
                        if (item.BName == "DY_LENGTH")
                            item.Value = curve.GeometricExtents.MaxPoint.X - curve.GeometricExtents.MinPoint.X;
                        else if (item.BName == "DY_WIDTH")
                            item.Value = curve.GeometricExtents.MaxPoint.Y - curve.GeometricExtents.MinPoint.Y;
                    }
                    SetDynamicProp(trans, ret, DycList.ToList());
                }

                SortedDictionary<string, string> mapAttribute = new SortedDictionary<string, string>();
                mapAttribute.Add("TEXT", "CODE");
                BlockTools.UpdateAttributesInBlock(ret, mapAttribute, trans);


                // The attributes now carry floor, bin type and height when passed on; dyItem is
                // shared by every shape of the loop.
                DeviceDrawingTools.CopyDeviceForFloor(trans, attr, ref dyItem);


                //记录风口的ObjectId
                rtnids.Add(ret);

                //删除PolyLine图元
                if (!curve.IsWriteEnabled) curve.UpgradeOpen();
                // The source shape was opened for read, so it is upgraded before it is erased.
                curve.Erase();
            }

            return rtnids;
        }

        /// <summary>
        /// 还原鹰嘴
        /// </summary>
        public static bool MakeBin(Dictionary<ObjectId, List<ObjectId>> allsrcFrame, ObjectId targetFrame,
                List<ObjectId> ids, emBinType binType, emBinType hopperType)
        {
            #region 图元解析


            // dicOtherDrawing and style are declared outside the transaction because the values
            // left by the last source block are used again after the commit.
            Dictionary<ObjectId, BaseAttr> dicAttr = null;
            Dictionary<long, List<ObjectId>> dicOtherDrawing = null;
            Dictionary<ObjectId, List<ObjectId>> dicGroup = new Dictionary<ObjectId, List<ObjectId>>();
            emEntityStyle style = emEntityStyle.None;
            BlockReference BlockRef = null;
            string drawingID = string.Empty;
            List<DynamicItem> dyItem = null;


            // The document stays locked for the whole first pass, and every placement shares one
            // transaction that the finally block commits.
            using (ActiveDocument.LockDocument())
            {
                using (Transaction trans = CADDB.TransactionManager.StartTransaction())
                {
                    IsDBEventEnd = true;

                    try
                    {
                        //找到鹰嘴的OBJECTID
                        var binObjects = ids.Where(p => BlockTools.IsOwnerBlock(p) && GetBinGroupName(binType).Equals(XDataTools.GetXDataValue(p, "GroupName")));
                        // Only owner blocks whose GroupName equals the bin group of binType count;
                        // with none, the method returns false before drawing anything.
                        if (binObjects == null || binObjects.Count() == 0) return false;
                        ids = binObjects.ToList();

                        BlockReference targetBlockRef = (BlockReference)trans.GetObject(targetFrame, OpenMode.ForRead);
                        Dictionary<string, string> convertMap = new Dictionary<string, string>();
                        List<DynamicItem> copyItem = null;
                        BaseAttr attr = null;

                        // Each key is opened as a block reference and passed with targetFrame to
                        // PutOtherBlock, after the properties of the ids in its list are gathered
                        // into dicAttr. The view is read from targetFrame's DrawingStyle, so it is
                        // the same for every key and must parse as an emEntityStyle name.
                        foreach (ObjectId id in allsrcFrame.Keys)
                        {
                            dicAttr = new Dictionary<ObjectId, BaseAttr>();

                            foreach (ObjectId frame in allsrcFrame[id])
                                dicAttr.Add(frame, PropertyTools.GetProperty(frame, trans));

                            //取得绘制方向
                            style = (emEntityStyle)Enum.Parse(typeof(emEntityStyle), XDataTools.GetXDataValue(targetFrame, "DrawingStyle"));

                            BlockRef = (BlockReference)trans.GetObject(id, OpenMode.ForRead, false);

                            //绘制风口以外的对象
                            dicOtherDrawing = PutOtherBlock(trans, BlockRef, targetBlockRef, dicAttr, style, ref dyItem, true);

                            // PutOtherBlock returns root handles mapped to the blocks drawn for
                            // them; their heights are reset here inside the transaction and again
                            // after the commit.
                            RestoreElevationDynamic(trans, dicOtherDrawing, style);

                            string BinSearch = GetImageName(binType, hopperType);

                            //遍历被修改过尺寸的图块
                            foreach (KeyValuePair<long, List<ObjectId>> kvp in dicOtherDrawing)
                            {
                                // A handle that no longer resolves to an object is skipped.
                                ObjectId hook = BlockTools.GetObjectId(kvp.Key);
                                if (hook == ObjectId.Null) continue;

                                var hookAttr = PropertyTools.GetProperty(hook, trans);
                                DeviceDrawingTools.CopyDeviceForFloor(trans, hookAttr, ref copyItem);
                            }

                            // convertMap is cleared for each source block, so name mappings set
                            // for one key never carry into the next.
                            convertMap.Clear();

                            //遍历被修改过尺寸的图块
                            foreach (KeyValuePair<long, List<ObjectId>> kvp in dicOtherDrawing)
                            {
                                //找到对于绘制方向的直径图块
                                ObjectId hook = BlockTools.GetObjectId(kvp.Key);
                                if (hook == ObjectId.Null) continue;
                                foreach (var hookItem in kvp.Value)
                                {
                                    var hookBlk = (BlockReference)trans.GetObject(hookItem, OpenMode.ForRead, false);

                                    // Unlike MakeBinDynamicAttr, this lookup uses the GetImageName
                                    // result as GROUP_NAME, e.g. "YuanFcangdou" for a ROUND bin
                                    // with a BIG_SMALL hopper; without a row the hook item gets no
                                    // hopper.
                                    string sql = "SELECT DRAWING_ID, IMG_NAME || '_' || DRAWING_VERSION NAME, DY_LENGTH, DY_WIDTH, DY_HEIGHT, DY_OFFSET FROM BASE_DRAWING WHERE STATUS = '0' AND DRAW_STYLE = '{1}' AND GROUP_NAME = '{0}' AND ISCURVER = 'Y'";
                                    sql = string.Format(sql, GetImageName(binType, hopperType), style.ToString());
                                    DataSet ds = FSCommon.AppInstance.localdb.Execute(sql);
                                    if (ds == null || ds.Tables[0].Rows.Count == 0) continue;

                                    drawingID = ds.Tables[0].Rows[0]["DRAWING_ID"].ToString();

                                    BlockReference RefBlockRef = (BlockReference)trans.GetObject(hook, OpenMode.ForRead, false);

                                    // A negative X scale marks a mirrored root block; mirror state
                                    // and rotation then choose the image variant for Left and Top
                                    // views, while any other view uses ALLDIRECT.
                                    bool isMirror = RefBlockRef.ScaleFactors.X < 0;
                                    double rotate = RefBlockRef.Rotation;

                                    emEntityStyle refStyle = emEntityStyle.ALLDIRECT;
                                    if (style == emEntityStyle.Left)
                                    {
                                        refStyle = GetLeftElevationFlag(isMirror, rotate);
                                    }
                                    else if (style == emEntityStyle.Top)
                                    {
                                        refStyle = GetFrontElevationFlag(isMirror, rotate);
                                    }

                                    // With no local image file for that name and variant, this
                                    // hook item is skipped.
                                    string img = CADUtilities.GetImagePathForLocalFile(BinSearch, refStyle.ToString());
                                    if (string.IsNullOrEmpty(img))
                                    {
                                        continue;
                                    }
                                    //放置鹰嘴
                                    ObjectId hopperId = PutTargetObject(trans, img, GetImageName(binType, hopperType), hookBlk, hookBlk.Position);
                                    // The hopper is placed at the hook block's insertion point; a
                                    // failed placement skips the item.
                                    if (hopperId == ObjectId.Null)
                                    {
                                        continue;
                                    }


                                    // The hopper's attributes use the DRAWING_ID from the query,
                                    // its own block name and handle, and record hopperType, not
                                    // binType, as its BinType.
                                    attr = PropertyTools.NewAttr(drawingID);
                                    attr.BlockName = BlockTools.BlockName(hopperId);
                                    attr.Handle = hopperId.Handle.Value;
                                    ((EntityAttr)attr).BinType = hopperType;

                                    //添加XDATA数据
                                    PropertyTools.AddUpdateProperty(hopperId, attr);


                                    #region "添加刑头与直径的对应关系"


                                    // convertMap pairs dynamic-property names of the root and
                                    // hopper for ModifyDynamicProp. For a BIG_SMALL bin and
                                    // hopper, Top view maps "长" to "直径" and Left view maps "宽" to
                                    // "直径"; a ROUND bin with a BIG_SMALL hopper maps "直径" to "长"
                                    // or "宽". Other pairs and views leave the map empty, and the
                                    // ContainsKey checks keep the first entry for the current key.
                                    if (binType == emBinType.BIG_SMALL && hopperType == emBinType.BIG_SMALL)
                                    {
                                        if (style == emEntityStyle.Top)
                                        {
                                            if (!convertMap.ContainsKey("长")) convertMap.Add("长", "直径");
                                        }
                                        else if (style == emEntityStyle.Left)
                                        {
                                            if (!convertMap.ContainsKey("宽")) convertMap.Add("宽", "直径");
                                        }
                                    }
                                    else if (binType == emBinType.ROUND && hopperType == emBinType.BIG_SMALL)
                                    {
                                        if (style == emEntityStyle.Top)
                                        {
                                            if (!convertMap.ContainsKey("直径")) convertMap.Add("直径", "长");
                                        }
                                        else if (style == emEntityStyle.Left)
                                        {
                                            if (!convertMap.ContainsKey("直径")) convertMap.Add("直径", "宽");
                                        }
                                    }

                                    //调整动态属性
                                    ModifyDynamicProp(trans, hook, hopperId, true, convertMap);

                                    // dicGroup gathers, for each hook item, the item itself
                                    // followed by every hopper placed on it; each list becomes one
                                    // group later.
                                    if (!dicGroup.Keys.Contains(hookItem))
                                    {
                                        dicGroup.Add(hookItem, new List<ObjectId>());
                                        dicGroup[hookItem].Add(hookItem);
                                    }
                                    dicGroup[hookItem].Add(hopperId);
                                    #endregion

                                }
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        Utilities.MsgBox(e.Message);
                        return false;
                    }
                    finally
                    {
                        IsDBEventEnd = false;
                        trans.Commit();
                    }
                }
            }

            // After the commit, the dynamic items gathered by PutOtherBlock are restored, then
            // heights are reset once more from the dicOtherDrawing and style left by the last
            // source block, in a transaction that RestoreElevationDynamic starts itself.
            RestoreDynamic(dyItem);

            //最后一次还原刑头图块动态属性
            if (dicOtherDrawing != null && dicOtherDrawing.Count > 0)
                RestoreElevationDynamic(null, dicOtherDrawing, style);

            #endregion

            #region 分组
            // Grouping runs in a second transaction after the drawing pass has committed; each
            // group gets a unique name, "H_" plus a 32-digit hex GUID. A failure here shows a
            // message and returns false, while the blocks placed in the first pass stay committed.
            if (dicGroup.Count > 0)
            {
                using (Transaction trans = CADDB.TransactionManager.StartTransaction())
                {
                    IsDBEventEnd = true;
                    try
                    {
                        foreach (var kvp in dicGroup)
                        {
                            GroupTools.AddGroup(trans, "H_" + Guid.NewGuid().ToString("N"), kvp.Value);
                        }
                    }
                    catch (Exception e)
                    {
                        Utilities.MsgBox(e.Message);
                        return false;
                    }
                    finally
                    {
                        IsDBEventEnd = false;
                        trans.Commit();
                    }
                }
            }
            #endregion

            return true;
        }

        /// <summary>
        /// 根据选中鹰嘴图块，修改直径图块的动态属性
        /// </summary>
        public static bool ModifyBinDynamicProp(Transaction trans, List<ObjectId> rtnids)
        {
            if (rtnids == null || rtnids.Count == 0) return false;

            // Keeps only ids with a non-VALVE BinType drawn in the Left, Elevation_Right, Top or
            // Elevation_Left view; a BinType that is not an emBinType name makes Enum.Parse throw
            // out of the method.
            List<ObjectId> binObjects = rtnids.Where(p =>
            {
                string binValue = XDataTools.GetXDataValue(p, "BinType");
                if (string.IsNullOrEmpty(binValue) || (emBinType)Enum.Parse(typeof(emBinType), binValue) == emBinType.VALVE) return false;

                string drawingStyle = XDataTools.GetXDataValue(p, "DrawingStyle");
                return drawingStyle == emEntityStyle.Left.ToString()
                    || drawingStyle == emEntityStyle.Elevation_Right.ToString()
                    || drawingStyle == emEntityStyle.Top.ToString()
                    || drawingStyle == emEntityStyle.Elevation_Left.ToString();
            }).ToList();
            if (binObjects == null || binObjects.Count == 0) return false;

            ObjectId[] GroupIds = null;
            string blockName = string.Empty;
            BlockReference binBlockRef = null;
            BlockReference cangdouBlockRef = null;

            // The "长" and "宽" entries stay for every pair, while the "直径" entry is replaced for
            // each hopper to match its view.
            Dictionary<string, string> convertMap = new Dictionary<string, string>();
            convertMap.Add("长", "直径");
            convertMap.Add("宽", "直径");

            foreach (ObjectId bin in binObjects)
            {
                blockName = BlockTools.BlockName(bin);
                // Only blocks whose name starts with cang or Fcang act as sources, but not the hoppers
                // (cangdou, Fcangdou), which start so too: they are picked up through their group.
                if (!blockName.StartsWith("cang") && !blockName.StartsWith("Fcang") || blockName.StartsWith("cangdou") || blockName.StartsWith("Fcangdou")) continue;

                binBlockRef = (BlockReference)trans.GetObject(bin, OpenMode.ForRead, false);

                //找到该鹰嘴对应的直径绘图模块
                GroupIds = GroupTools.GetGroupItem(trans, bin);
                // Hoppers are found through the group that holds the bin; a bin in no group is
                // skipped.
                if (GroupIds == null || GroupIds.Count() == 0)
                {
                    continue;
                }
                else
                {
                    foreach (ObjectId item in GroupIds)
                    {
                        // The bin itself, null or erased ids and non-owner blocks in the group are
                        // skipped, and only names starting with cangdou, Fcangdou or YuanFcangdou
                        // are handled as hoppers.
                        if (item == ObjectId.Null || item.IsErased || item.Handle.Value == bin.Handle.Value || !BlockTools.IsOwnerBlock(item)) continue;

                        blockName = BlockTools.BlockName(item);
                        if (!blockName.StartsWith("cangdou") && !blockName.StartsWith("Fcangdou") && !blockName.StartsWith("YuanFcangdou")) continue;

                        cangdouBlockRef = (BlockReference)trans.GetObject(item, OpenMode.ForRead, false);

                        //更新MAP
                        if (convertMap != null && convertMap.ContainsKey("直径")) convertMap.Remove("直径");

                        //更新MAP
                        if (emEntityStyle.Top.ToString().Equals(XDataTools.GetXDataValue(item, "DrawingStyle"))
                            || emEntityStyle.Elevation_Left.ToString().Equals(XDataTools.GetXDataValue(item, "DrawingStyle")))
                            convertMap.Add("直径", "长");
                        else if (emEntityStyle.Left.ToString().Equals(XDataTools.GetXDataValue(item, "DrawingStyle"))
                            || emEntityStyle.Elevation_Right.ToString().Equals(XDataTools.GetXDataValue(item, "DrawingStyle")))
                            convertMap.Add("直径", "宽");

                        // Called once per hopper, with the map just rebuilt for that hopper's
                        // view.
                        ModifyDynamicProp(trans, bin, item, true, convertMap);

                        cangdouBlockRef.Position = binBlockRef.Position;
                    }
                }
            }
            // Returns true once any bin has passed the filter, even if no group or hopper was
            // found.
            return true;
        }

        /// <summary>
        /// 刷新鹰嘴图块绘制方向
        /// </summary>
        public static bool UpdateElevationBinStyle(Transaction trans, List<ObjectId> vids)
        {
            #region 参数初始化

            List<ObjectId> ret = null;
            string binValue = null;
            ObjectId hookerRoot = ObjectId.Null;
            Dictionary<long, List<ObjectId>> vEntityList = null;
            Dictionary<long, List<ObjectId>> hEntityList = null;
            Dictionary<long, List<ObjectId>> otherEntityList = null;

            List<ObjectId> pipeIds = null;
            List<DynamicItem> dyItem = null;
            BaseAttr baseAttr = null;

            #endregion

            try
            {
                // Each selected owner block with a non-VALVE BinType is handled through its root
                // block; the three maps are rebuilt for every id, so one id's results never reach
                // the next.
                foreach (var id in vids)
                {
                    //如果不是自有图块
                    if (!BlockTools.IsOwnerBlock(id))  continue;

                    //如果不是刑头图块，则跳过
                    binValue = XDataTools.GetXDataValue(id, "BinType");
                    if (string.IsNullOrEmpty(binValue)) continue;
                    emBinType binType = (emBinType)Enum.Parse(typeof(emBinType), binValue);
                    if (binType == emBinType.VALVE) continue;

                    vEntityList = new Dictionary<long, List<ObjectId>>();
                    hEntityList = new Dictionary<long, List<ObjectId>>();
                    otherEntityList = new Dictionary<long, List<ObjectId>>();

                    //找到鹰嘴图块的根图块
                    hookerRoot = FindRootObjByRefHandle(id);
                    // If no root is found through the reference handle, the id is skipped.
                    if (hookerRoot == ObjectId.Null) continue;

                    //取得鹰嘴高度
                    if (id != hookerRoot)
                    {
                        //取得风口高度
                        var binHeight = DynamicBlockTools.GetDynBlockValue(id, "高");
                        // When a non-root block was selected, its dynamic "高" value becomes the
                        // root's DeviceHeight, unless it is missing or the text "0".
                        if (binHeight != null && !"0".Equals(binHeight))
                            PropertyTools.AddUpdateProperty(hookerRoot, "DeviceHeight", binHeight);
                    }

                    var height = XDataTools.GetXDataValue(hookerRoot, "DeviceHeight");

                    // A root without DeviceHeight is skipped; a value that is not a number makes
                    // double.Parse throw, which ends the whole loop in the catch.
                    if (height == null) continue;
                    double height_value = double.Parse(XDataTools.GetXDataValue(hookerRoot, "DeviceHeight"));

                    //查询对该图元的关联图元
                    pipeIds = FindAllDeviceByRefHandle(trans, hookerRoot);
                    // Every device related to the root gets the same DeviceHeight, written in the
                    // default double-to-string format.
                    if (pipeIds != null && pipeIds.Count > 0)
                    {
                        foreach (var item in pipeIds)
                            PropertyTools.AddUpdateProperty(item, "DeviceHeight", height_value.ToString());
                    }


                    // Top-view and Left-view REFHEAD blocks linked to the root are collected under
                    // the root's handle, and the root alone is listed for ALLDIRECT, so each set
                    // is resized with the height row for its own view.
                    vEntityList.Add(hookerRoot.Handle.Value, new List<ObjectId>());
                    ret = FindDeviceByRefHandle(trans, hookerRoot, emEntityStyle.Top, emEntityType.REFHEAD);

                    if (ret != null && ret.Count > 0 && vEntityList.ContainsKey(hookerRoot.Handle.Value))
                        vEntityList[hookerRoot.Handle.Value].AddRange(ret);

                    hEntityList.Add(hookerRoot.Handle.Value, new List<ObjectId>());
                    ret = FindDeviceByRefHandle(trans, hookerRoot, emEntityStyle.Left, emEntityType.REFHEAD);
                    if (ret != null && ret.Count > 0 && hEntityList.ContainsKey(hookerRoot.Handle.Value))
                        hEntityList[hookerRoot.Handle.Value].AddRange(ret);

                    if (!otherEntityList.ContainsKey(hookerRoot.Handle.Value))
                    {
                        otherEntityList.Add(hookerRoot.Handle.Value, new List<ObjectId>());
                        otherEntityList[hookerRoot.Handle.Value].Add(hookerRoot);
                    }

                    //纠正顶视图图块动态属性
                    RestoreElevationDynamic(trans, vEntityList, emEntityStyle.Top, height_value);

                    //纠正左视图图块动态属性
                    RestoreElevationDynamic(trans, hEntityList, emEntityStyle.Left, height_value);

                    //纠正根图块动态属性
                    RestoreElevationDynamic(trans, otherEntityList, emEntityStyle.ALLDIRECT, height_value);

                    // Only a root whose IsCopyVirtical value is exactly "True", the text of
                    // true.ToString(), is passed to CopyDeviceForFloor again.
                    if (true.ToString().Equals(XDataTools.GetXDataValue(hookerRoot, "IsCopyVirtical")))
                    {
                        baseAttr = PropertyTools.GetProperty(hookerRoot, trans);
                        DeviceDrawingTools.CopyDeviceForFloor(trans, baseAttr, ref dyItem);
                    }
                }
                return true;
            }
            catch (Exception error)
            {
                // Any exception is shown in a message box and stops the remaining ids; changes
                // made before it are left in the caller's transaction.
                Utilities.MsgBox(error.Message);
                return false;
            }
        }

        #region 内部使用函数

        /// <summary>
        /// Sets DeviceHeight and the DY_HEIGHT dynamic property on every block listed under each
        /// root handle. With trans null it starts and commits its own transaction; otherwise it
        /// works in the caller's and leaves committing to the caller.
        /// </summary>
        static bool RestoreElevationDynamic(Transaction trans, Dictionary<long, List<ObjectId>> list, emEntityStyle style, double height = 0)
        {
            Transaction BLTrans = null;
            if (trans == null)
                BLTrans = CADDB.TransactionManager.StartTransaction();
            else
                BLTrans = trans;

            // The flag is lowered in finally on every exit, including the early false return.
            IsDBEventEnd = true;

            try
            {
                // An empty map, or a first entry with no blocks, returns false at once.
                if (list == null || list.Count == 0 || list.First().Value == null || list.First().Value.Count == 0) return false;

                // The bin type for the height row is read from the first block of the first entry
                // and used for every entry; it must be a valid emBinType name.
                emBinType binType = (emBinType)Enum.Parse(typeof(emBinType), XDataTools.GetXDataValue(list.First().Value.First(), "BinType"));

                string BlockName = string.Empty;
                // isOnlyHeight set to true makes the list hold just DY_HEIGHT for this view and
                // bin group; BlockName receives that row's DRAWING_ID, which is not used further
                // here.
                List<DynamicBlockAttr> dyAttrs = MakeBinDynamicAttr(style, binType, ref BlockName, true);

                ObjectId hookerRoot = ObjectId.Null;

                object hookHeight = null;
                foreach (KeyValuePair<long, List<ObjectId>> item in list)
                {
                    if (item.Value == null || item.Value.Count == 0)
                    {
                        continue;
                    }

                    hookerRoot = BlockTools.GetObjectId(item.Key);

                    // A height of 0 means none was passed in, so the root's DeviceHeight is read;
                    // a root without one is skipped.
                    if (height == 0)
                    {
                        hookHeight = XDataTools.GetXDataValue(hookerRoot, "DeviceHeight");
                        if (hookHeight != null)
                            height = double.Parse(hookHeight.ToString());
                        else
                            height = 0;
                    }

                    if (height == 0)
                    {
                        continue;
                    }

                    //如果没有鹰嘴图块
                    var binValue = item.Value.Where(p => BlockTools.IsOwnerBlock(p) && GetBinGroupName(binType).Equals(XDataTools.GetXDataValue(p, "GroupName")));
                    // An entry is only changed if at least one of its blocks is an owner block in
                    // the bin group for binType, e.g. "Fcang" for BIG_SMALL.
                    if (binValue == null || binValue.Count() == 0)
                    {
                        continue;
                    }

                    // Every block of the entry gets the height, not just the bin-group members
                    // found above; the same DY_HEIGHT entry is overwritten for each block.
                    foreach (ObjectId hook in item.Value)
                    {
                        PropertyTools.AddUpdateProperty(hook, "DeviceHeight", height.ToString());
                        dyAttrs.First().Value = height;
                        SetDynamicProp(BLTrans, hook, dyAttrs);
                    }
                }
            }
            catch (Exception error)
            {
                Utilities.MsgBox(error.Message);
                return false;
            }
            finally
            {
                IsDBEventEnd = false;
                // Only a transaction started here is committed; a caller's transaction is left
                // open.
                if (trans == null) BLTrans.Commit();
            }

            return true;
        }

        /// <summary>
        /// ROUND maps to the prefix "cang"; every other type, VALVE included, maps to "Fcang".
        /// </summary>
        static string GetBinGroupName(emBinType binType)
        {
            string preFix = "Fcang";
            switch (binType)
            {
                case emBinType.ROUND:
                    preFix = "cang";
                    break;
                default:
                    break;
            }
            return preFix;
        }

        /// <summary>
        /// 通过类型获得图片名称
        /// </summary>
        private static string GetImageName(emBinType bin, emBinType hopper)
        {
            // A ROUND bin with a ROUND hopper gives "cangdou", a ROUND bin with any other hopper
            // gives "YuanFcangdou", any other bin with a ROUND hopper gives "Fcangdou", and every
            // remaining pair keeps "cangdou".
            string BinSearch = "cangdou";
            if (bin == emBinType.ROUND)
            {
                if (hopper != emBinType.ROUND)
                {
                    BinSearch = "YuanFcangdou";
                }
            }
            else
            {
                if (hopper == emBinType.ROUND)
                {
                    BinSearch = "Fcangdou";
                }
            }

            return BinSearch;
        }


        #endregion
    }
}
