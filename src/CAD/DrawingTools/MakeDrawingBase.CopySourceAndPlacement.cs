/*
 * Resolves which model-space blocks belong together when a drawing is copied, then places or moves
 * block copies relative to a frame anchor. Objects are tagged with XData flags (IsCopyVirtical,
 * IsCopyObj, DrawingStyle, GroupName, Floor) and linked to each other by reference handles.
 * GetParentDeviceForCopyObj and GetRefHandleDevice follow those handles to gather a group.
 * GetFrameBoard and GetAxis pick frame or axis blocks out of a group by style and floor. The
 * anchor helpers and the PutTargetObject overloads offset each device from one anchor to another.
 * New copies are built as anonymous blocks from dwg files and inserted into CADDB's model space.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZenleVio.CAD.DrawingTools
{
    public partial class MakeDrawingBase
    {
        /// <summary>
        /// Returns the 电气原理图 source object for a copy, or the id itself. Each flag check lowercases
        /// both sides, so XData of "True" or "true" both match the lowercase text of isCopy.
        /// </summary>
        public static ObjectId GetParentDeviceForCopyObj(ObjectId id)
        {
            // 判断该对象是否为复制行为附加的对象，是：查找其复制源对象
            bool isCopy = true;
            FSCommon.emEntityStyle style;
            ObjectId copySource = ObjectId.Null;
            // First case: IsCopyVirtical is true but the object is not itself a copy, and its
            // style is 电气原理图. It is then its own source. DrawingStyle is compared case-sensitively
            // with the enum name.
            if (isCopy.ToString().ToLower().Equals(XDataTools.GetXDataValue(id, "IsCopyVirtical", true).ToLower()))
            {
                isCopy = false;
                if (isCopy.ToString().ToLower().Equals(XDataTools.GetXDataValue(id, "IsCopyObj", true).ToLower()))
                {
                    style = FSCommon.emEntityStyle.电气原理图;
                    if (style.ToString().Equals(XDataTools.GetXDataValue(id, "DrawingStyle", true)))
                    {
                        return id;
                    }
                }
            }

            // Second case: the object is a copy. Its source is the first referenced object that is
            // not a copy and has style 电气原理图.
            isCopy = true;
            if (isCopy.ToString().ToLower().Equals(XDataTools.GetXDataValue(id, "IsCopyVirtical", true).ToLower()))
            {
                if (isCopy.ToString().ToLower().Equals(XDataTools.GetXDataValue(id, "IsCopyObj", true).ToLower()))
                {
                    List<ObjectId> sourceIds = RefHandleTools.GetRefHandleIds(id, false);
                    if (sourceIds == null || sourceIds.Count == 0) return ObjectId.Null;
                    foreach (var t in sourceIds)
                    {
                        isCopy = false;
                        if (isCopy.ToString().ToLower().Equals(XDataTools.GetXDataValue(t, "IsCopyObj", true).ToLower()))
                        {
                            style = FSCommon.emEntityStyle.电气原理图;
                            if (style.ToString().Equals(XDataTools.GetXDataValue(t, "DrawingStyle", true)))
                            {
                                copySource = t;
                                break;
                            }
                        }
                    }
                    // This is ObjectId.Null when no referenced object qualifies, so callers must
                    // check for Null as well as for a valid id.
                    return copySource;
                }
            }
            // Reached when neither flag combination matched, including when IsCopyVirtical is not
            // true. The input id is treated as its own source.
            return id;
        }

        #region 处理复制对象

        /// <summary>
        /// 根据引用关系查找异形柜中的其余图纸图框和图注
        /// </summary>
        public static List<ObjectId> GetRefHandleDevice(Transaction trans, ObjectId id, bool isHaveSelf)
        {
            List<ObjectId> ids = null;
            List<ObjectId> tempIds = null;
            // Only objects with IsCopyVirtical true are resolved through the source's handle
            // links. All others go through FindAllDeviceByRefHandle.
            if (bool.TrueString.ToLower().Equals(XDataTools.GetXDataValue(id, "IsCopyVirtical", true).ToLower()))
            {
                ids = RefHandleTools.GetRefHandleIds(id, false);
                if (ids == null || ids.Count == 0) return null;
                // A null return here, or from either handle lookup, aborts with null rather than
                // an empty list.
                ObjectId parent = GetParentDeviceForCopyObj(id);
                if (parent == ObjectId.Null) return null;
                List<ObjectId> parentIds = RefHandleTools.GetRefHandleIds(parent, false);
                if (parentIds == null || parentIds.Count == 0) return null;
                // The merged result starts as the source's references plus the source itself. When
                // isHaveSelf is false, the queried id is excluded both here and by the handle
                // checks below.
                parentIds.Add(parent);
                if (!isHaveSelf) parentIds.Remove(id);
                foreach (var t in ids)
                {
                    if (!parentIds.Contains(t))
                    {
                        if (!isHaveSelf && t.Handle.Value == id.Handle.Value)
                        {
                            continue;
                        }
                        parentIds.Add(t);

                        // This method writes to the drawing. Each newly merged id makes the source
                        // and the queried id reference each other, unless the queried id is
                        // erased. The next run then finds the link directly.
                        if (!id.IsErased)
                        {
                            RefHandleTools.AddRefHandle(parent, id);
                            RefHandleTools.AddRefHandle(id, parent);
                        }
                    }

                    // Second level: references of each of the queried object's references are
                    // merged too. Each new one links the source and t both ways. Ids already
                    // present are skipped, so nothing is added twice from these lists.
                    tempIds = RefHandleTools.GetRefHandleIds(t, false);
                    if (tempIds != null && tempIds.Count > 0)
                    {
                        foreach (var t1 in tempIds)
                        {
                            if (!parentIds.Contains(t1))
                            {
                                if (!isHaveSelf && t1.Handle.Value == id.Handle.Value)
                                {
                                    continue;
                                }
                                parentIds.Add(t1);
                                RefHandleTools.AddRefHandle(parent, t);
                                RefHandleTools.AddRefHandle(t, parent);
                            }
                        }
                    }
                }
                ids = parentIds;
            }
            else
            {
                // FindAllDeviceByRefHandle fills a BlockReference list starting at depth 0. Its
                // ObjectIds are copied out, and ids stays null when it finds nothing.
                List<BlockReference> parentIds = new List<BlockReference>();
                FindAllDeviceByRefHandle(trans, id, ref parentIds, 0);
                if (parentIds != null && parentIds.Count > 0)
                {
                    if (ids == null) ids = new List<ObjectId>();
                    foreach (var t in parentIds)
                        ids.Add(t.ObjectId);
                }
            }
            return ids;
        }

        /// <summary>
        /// Returns null for null or empty input. When isInverted is false, it also returns null if
        /// nothing is left after filtering.
        /// </summary>
        public static List<ObjectId> FilterDeviceList(List<ObjectId> sources, bool isInverted = false)
        {
            if (sources == null || sources.Count == 0) return null;
            if (!isInverted)
            {
                // Keeps objects whose IsCopyObj is not exactly "True". This comparison is
                // case-sensitive, unlike the lowercased checks in GetParentDeviceForCopyObj.
                var result = sources.Where(x => !bool.TrueString.Equals(XDataTools.GetXDataValue(x, "IsCopyObj", true)));
                if (result == null || result.Count() == 0) return null;
                return result.ToList();
            }
            else
            {
                // Inverted mode collects the GroupName of every copy. If there are no copies,
                // groupNames is empty and the method returns null.
                var targetResult = sources.Where(x => bool.TrueString.Equals(XDataTools.GetXDataValue(x, "IsCopyObj", true)));
                var groupNames = targetResult.Select(x => XDataTools.GetXDataValue(x, "GroupName", true));
                if (groupNames == null || groupNames.Count() == 0) return null;

                // Builds a quoted SQL list, with each single quote doubled. For example, names A
                // and O'B become 'A','O''B'. A null name becomes an empty entry, since string.Join
                // writes null as empty.
                string targetValues = string.Join("','", groupNames.Select(x => x == null ? null : x.Replace("'", "''")).ToArray());
                targetValues = "'" + targetValues + "'";
                // The SqlHelper template receives the quoted list through string.Format
                // placeholder {0}. It runs against the local database.
                string sqlTarget = FSCommon.DB.SqlHelper.con_getdrawinginverted;
                sqlTarget = string.Format(sqlTarget, targetValues);
                DataSet targetDs = FSCommon.AppInstance.localdb.Execute(sqlTarget);

                if (targetDs == null || targetDs.Tables.Count == 0 || targetDs.Tables[0].Rows.Count == 0)
                    return null;

                var temp = new List<string>();
                foreach (DataRow row in targetDs.Tables[0].Rows)
                    temp.Add(row["GROUP_NAME"].ToString());
                // Returns every source, copy or not, whose GroupName appears in the GROUP_NAME
                // column. This can be an empty list rather than null.
                var result = sources.Where(x => temp.Contains(XDataTools.GetXDataValue(x, "GroupName", true)));
                return result.ToList();
            }
        }
        #endregion

        /// <summary>
        /// Anchor is the top-left corner of the frame's geometric extents, at the lowest Z. For
        /// extents (0,0,0)-(420,297,0) it returns (0,297,0).
        /// </summary>
        public static Point3d GetFrameAnchorPoint(BlockReference frame)
        {
            Extents3d extents = frame.GeometricExtents;
            Point3d pointMax = extents.MaxPoint;
            Point3d pointMin = extents.MinPoint;
            Point3d point = new Point3d(pointMin.X, pointMax.Y, pointMin.Z);
            return point;
        }

        /// <summary>
        /// 获取轴标注锚点坐标(已知轴标注的几何定义原点相对于轴标注图块的默认位置)
        /// </summary>
        /// <param name="frame">已知单个轴标注图块对象</param>
        public static Point3d GetAxisAnchorPoint(BlockReference frame)
        {
            // Anchor is simply the insertion point of the axis block.
            return frame.Position;
        }

        #region 获取框类型的图框
        /// <summary>
        /// 根据类型获取图框标注集合
        /// </summary>
        public static List<BlockReference> GetFrameBoard(
            Transaction trans, List<ObjectId> ids, FSCommon.emEntityStyle style)
        {
            // Returns null for empty input, but an empty list when no id has a matching
            // DrawingStyle. Every match is opened read-only in the caller's transaction.
            if (ids == null || ids.Count == 0) return null;
            string xdataStyle = style.ToString();
            string xdataStyleCurrent = null;
            List<BlockReference> tempBr = new List<BlockReference>();
            foreach (var t in ids)
            {
                xdataStyleCurrent = XDataTools.GetXDataValue(t, "DrawingStyle", false);
                if (xdataStyle.Equals(xdataStyleCurrent))
                    tempBr.Add((BlockReference)trans.GetObject(t, OpenMode.ForRead, false));
            }
            return tempBr;
        }

        /// <summary>
        /// 根据类型获取图框标注
        /// </summary>
        public static BlockReference GetFrameBoard(
            Transaction trans, List<ObjectId> ids, FSCommon.emEntityStyle style, string floor)
        {
            // Returns the first id whose style and Floor both match. Later matches are ignored.
            if (ids == null || ids.Count == 0) return null;
            string xdataStyle = style.ToString();
            string xdataStyleCurrent = null, floorCurrent = null;
            foreach (var t in ids)
            {
                xdataStyleCurrent = XDataTools.GetXDataValue(t, "DrawingStyle", false);
                floorCurrent = XDataTools.GetXDataValue(t, "Floor", false);
                if (xdataStyle.Equals(xdataStyleCurrent) && floor.Equals(floorCurrent))
                    // 此处应直接返回结果，不需要while续遍历
                    return (BlockReference)trans.GetObject(t, OpenMode.ForRead, false);
            }
            return null;
        }

        /// <summary>
        /// 根据类型获取图框轴标注集合
        /// </summary>
        public static List<BlockReference> GetAxis(
            Transaction trans, List<ObjectId> ids, FSCommon.emEntityStyle style)
        {
            if (ids == null || ids.Count == 0) return null;
            string xdataStyle = style.ToString();
            string xdataStyleCurrent = null;
            List<BlockReference> tempBr = new List<BlockReference>();
            foreach (var t in ids)
            {
                xdataStyleCurrent = XDataTools.GetXDataValue(t, "DrawingStyle", false);
                if (xdataStyle.Equals(xdataStyleCurrent))
                    tempBr.Add((BlockReference)trans.GetObject(t, OpenMode.ForRead, false));
            }
            return tempBr;
        }

        /// <summary>
        /// 根据类型获取图框轴标注
        /// </summary>
        public static BlockReference GetAxis(
            Transaction trans, List<ObjectId> ids, FSCommon.emEntityStyle style, string floor)
        {
            // Unlike GetFrameBoard with a floor, an empty or null floor returns null here before
            // any lookup.
            if (ids == null || ids.Count == 0 || string.IsNullOrEmpty(floor)) return null;
            string xdataStyle = style.ToString();
            string xdataStyleCurrent = null, floorCurrent = null;
            foreach (var t in ids)
            {
                xdataStyleCurrent = XDataTools.GetXDataValue(t, "DrawingStyle", false);
                floorCurrent = XDataTools.GetXDataValue(t, "Floor", false);
                if (xdataStyle.Equals(xdataStyleCurrent) && floor.Equals(floorCurrent))
                    // 此处应直接返回结果，不需要while续遍历
                    return (BlockReference)trans.GetObject(t, OpenMode.ForRead, false);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 复制单个模型空间的匿名图块对象[数据表中获取信息]
        /// </summary>
        public static ObjectId PutTargetObject(
            Transaction trans, DataRow row, string groupName, BlockReference source, Point3d offsetPoint, double rotate = -1)
        {
            // The DataRow is turned into a file path by SaveImageFromDB. Placement is then the
            // same as the path overload.
            string path = CADUtilities.SaveImageFromDB(row);
            return PutTargetObject(trans, path, groupName, source, offsetPoint, rotate);
        }

        /// <summary>
        /// 复制单个模型空间的匿名图块对象
        /// </summary>
        public static ObjectId PutTargetObject(
            Transaction trans, string path, string groupName, BlockReference source, Point3d offsetPoint, double rotate = -1)
        {
            string targetLayer = "已选配图层";
            ObjectId targetId = GetAnonymousBlock(path);
            if (targetId.IsNull) return ObjectId.Null;

            // -1 marks "no rotation given", and the copy then takes the source's rotation. A
            // rotation of exactly -1 radian therefore cannot be requested.
            if (rotate == -1)
            {
                rotate = source.Rotation;
            }
            // The copy always goes on layer 已选配图层. It takes the source's scale and visibility,
            // while its position comes from offsetPoint rather than from the source.
            return PasteBlock(targetLayer, groupName, targetId, offsetPoint, source.ScaleFactors, rotate, source.Visible);
        }

        /// <summary>
        /// 把图块文件(dwg)的模型空间作为匿名块定义插入当前图纸；文件不存在或读取失败时为Null
        /// </summary>
        public static ObjectId GetAnonymousBlock(string path)
        {
            // Returns Null for a missing path or file and for any exception while reading or
            // cloning. Only the exception message is printed.
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path)) return ObjectId.Null;
            try
            {
                using (Database db = new Database(false, true))
                {
                    db.ReadDwgFile(path, System.IO.FileShare.Read, true, null);
                    // CloseInput(true) loads the whole side database so the file can be released
                    // before cloning.
                    db.CloseInput(true);
                    ObjectIdCollection ids = db.GetDbModelSpaceEntities();
                    // 名称"*U"使块表为新记录取一个匿名块名
                    BlockTableRecord record = new BlockTableRecord { Name = "*U", Origin = db.Insbase };
                    // The empty definition is committed in its own transaction on CADDB. This
                    // gives it an ObjectId before the source drawing's model-space entities are
                    // cloned into it.
                    using (Transaction trans = CADDB.TransactionManager.StartTransaction())
                    {
                        BlockTable table = (BlockTable)trans.GetObject(CADDB.BlockTableId, OpenMode.ForWrite);
                        table.Add(record);
                        trans.AddNewlyCreatedDBObject(record, true);
                        trans.Commit();
                    }
                    // Entities from the side database are cloned into the new definition. Records
                    // whose names already exist in CADDB are kept rather than overwritten.
                    db.WblockCloneObjects(ids, record.ObjectId, new IdMapping(), DuplicateRecordCloning.Ignore, false);
                    return record.ObjectId;
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
                return ObjectId.Null;
            }
        }

        /// <summary>
        /// 在模型空间插入块定义的参照：指定图层、位置、比例、旋转与可见性，并记录组名GroupName
        /// </summary>
        public static ObjectId PasteBlock(string layerName, string groupName, ObjectId blockId, Point3d position, Scale3d scale, double rotation, bool visible)
        {
            BlockReference br = new BlockReference(position, blockId);
            br.ScaleFactors = scale;
            br.Rotation = rotation;
            br.Visible = visible;
            br.SetLayer(layerName);
            ObjectId id = LinqToCAD.AddToModelSpace(CADDB, br);
            // The GroupName tag is written after the reference is added to model space, because
            // XData needs its ObjectId.
            XDataTools.ModXData(id, "GroupName", groupName);
            return id;
        }

        /// <summary>
        /// 变换单个对象的位置(依靠已知的两个坐标)
        /// </summary>
        protected static ObjectId PutTargetObject(
            Transaction trans, DataRow row, string groupName, ObjectId source, Point3d sourcePoint, Point3d targetPoint)
        {
            //此处判断是否为柜孔
            if (XDataTools.GetXDataValue(source, "IsMakeHole", false) != null &&
                !bool.TrueString.ToLower().Equals(XDataTools.GetXDataValue(source, "IsMakeHole", false).ToLower()))
            {
                // Only an IsMakeHole value present and other than true skips the copy. An object
                // with no IsMakeHole XData is still copied.
                return ObjectId.Null;
            }

            BlockReference sourceBr = (BlockReference)trans.GetObject(source, OpenMode.ForRead, false);
            Point3d insertPoint = sourceBr.Position;
            // The device keeps its offset from the anchor. Example: source anchor (0,297), device
            // at (100,200), vector (100,-97), target anchor (500,297), new position (600,200).
            Vector3d vector = sourcePoint.GetVectorTo(insertPoint);
            Point3d offsetPoint = targetPoint + vector;

            // Passing -1 makes the copy inherit the source's rotation, together with its scale and
            // visibility.
            ObjectId objId = PutTargetObject(trans, row, groupName, sourceBr, offsetPoint, -1);
            return objId;
        }

        /// <summary>
        /// 变换单个图块对象的位置(依靠已知的两个坐标)
        /// </summary>
        /// <param name="source">原始对象Id</param>
        /// <param name="target">目标对象Id</param>
        public static void UpdateObjectPosition(
            Transaction trans, ObjectId source, ObjectId target, Point3d sourcePoint, Point3d targetPoint)
        {
            // Uses the same anchor-offset rule as the protected PutTargetObject. Here an existing
            // target is moved instead of a new block being inserted.
            BlockReference sourceBr = (BlockReference)trans.GetObject(source, OpenMode.ForRead, false);
            Point3d insertPoint = sourceBr.Position;
            Vector3d vector = sourcePoint.GetVectorTo(insertPoint);

            // The target must be writable in the caller's transaction. Its scale and rotation are
            // overwritten with the source's, but its visibility and layer are left unchanged.
            BlockReference targetBr = (BlockReference)trans.GetObject(target, OpenMode.ForWrite, false);
            Point3d offsetPoint = targetPoint + vector;
            targetBr.Position = offsetPoint;
            targetBr.ScaleFactors = sourceBr.ScaleFactors;
            targetBr.Rotation = sourceBr.Rotation;
        }
    }
}
