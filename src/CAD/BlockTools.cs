/*
 * Static extension helpers for an AutoCAD drawing database. They read block references and object
 * ids from model space, measure a block reference's bounds, move entities, resolve block names,
 * classify objects as blocks, and find or create entries in the named objects dictionary. The
 * three property getters and both BlockName overloads start their own transaction on CADDB and
 * commit it in a finally, so a failure is written to debug output and turned into a null or empty
 * result. CalcExtents, IsBlock and the dictionary helpers use the transaction the caller passes
 * in. The ObjectId Move opens through the current top transaction, so one must already be running;
 * the Entity Move falls back to it when the entity is not open for write.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using static ZenleVio.CAD.BaseTools;

namespace ZenleVio.CAD
{
    public static partial class BlockTools
    {
        /// <summary>
        /// Reads the block references in model space inside a fresh transaction. If the lookup
        /// throws, the message goes to debug output and null is returned, not an empty list, so
        /// callers must check for null.
        /// </summary>
        public static List<BlockReference> Blocks
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<BlockReference> blocks = null;
                using (var trans = CADDB.TransactionManager.StartTransaction())
                {
                    try
                    {
                        blocks = CADDB.GetEntsInModelSpace<BlockReference>();
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.Message);
                    }
                    finally
                    {
                        // Committing in finally ends the transaction whether or not the read
                        // succeeded; it only read, so there is nothing to roll back.
                        trans.Commit();
                    }
                }
                return blocks;
            }
        }

        /// <summary>
        /// Same pattern as Blocks, but each result pairs a block with its dictionary data; null on
        /// failure.
        /// </summary>
        public static List<BlockDict> BlockAndDicts
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<BlockDict> blocks = null;
                using (var trans = CADDB.TransactionManager.StartTransaction())
                {
                    try
                    {
                        blocks = GetEntsAndDictInModelSpace(CADDB);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.Message);
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }
                return blocks;
            }
        }

        // 获取模型空间中所有对象
        public static ObjectIdCollection ObjectIds
        {
            // Returns null rather than an empty collection when the model space read throws.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                ObjectIdCollection objectIds = null;
                using (Transaction trans = CADDB.TransactionManager.StartTransaction())
                {
                    try
                    {
                        objectIds = CADDB.GetDbModelSpaceEntities();
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.Message);
                    }                   
                    finally
                    {
                        trans.Commit();
                    }
                }
                return objectIds;
            }
        }

        /// <summary>
        /// Finds a block reference's bounds in drawing coordinates. It merges the extents of the
        /// definition's visible children in block-local space, then maps the four corners of that
        /// box through BlockTransform. Example: children spanning (0,0)-(10,5), in a reference at
        /// (100,0) rotated 90° at unit scale with base point at origin, give corners (100,0),
        /// (100,10), (95,0) and (95,10), so the result is (95,0)-(100,10).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Extents3d CalcExtents(this ObjectId id, Transaction trans)
        {
            // The running bounds start empty (min at the largest value, max at the smallest), so
            // the box holds the children's extents only and not the block's origin.
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            Extents3d extents;
            // The cast throws if the id is not a block reference; nothing here catches it, so the
            // caller sees the exception.
            BlockReference block = (BlockReference)trans.GetObject(id, OpenMode.ForRead);
            BlockTableRecord record = (BlockTableRecord)block.BlockTableRecord.GetObject(OpenMode.ForRead);

            //枚举图块内的图元
            BlockTableRecordEnumerator enumer = record.GetEnumerator();
            try
            {
                while (enumer.MoveNext())
                {
                    ObjectId childId = enumer.Current;
                    // Opened once here only to test its type; each branch opens the child again
                    // through the same transaction to get a typed reference.
                    DBObject dBObject = trans.GetObject(childId, OpenMode.ForRead);
                    Point3d pt;
                    Extents3d ext;
                    bool isCurve = dBObject is Curve;
                    if (isCurve)
                    {
                        //线
                        Curve curve = (Curve)trans.GetObject(childId, OpenMode.ForRead);
                        // Invisible children are skipped so hidden geometry does not widen the
                        // box.
                        if (!curve.Visible)
                            continue;
                        ext = curve.GeometricExtents;
                    }
                    else if (dBObject is DBText)
                    {
                        //还是文字
                        DBText text = (DBText)trans.GetObject(childId, OpenMode.ForRead);
                        if (!text.Visible)
                            continue;
                        ext = text.GeometricExtents;
                    }
                    else if (dBObject is MText)
                    {
                        //还是文字
                        MText text = (MText)trans.GetObject(childId, OpenMode.ForRead);
                        if (!text.Visible)
                            continue;
                        ext = text.GeometricExtents;
                    }
                    else if (dBObject is BlockReference)
                    {
                        BlockReference blockReference = (BlockReference)trans.GetObject(childId, OpenMode.ForRead);
                        if (!blockReference.Visible)
                            continue;
                        ext = blockReference.GeometricExtents;
                    }
                    else
                    {
                        // Child types other than curves, texts and block references are left out
                        // of the box, and invisibility is not checked for them.
                        continue;
                    }

                    // Only X and Y are merged; the children's Z values are dropped, so the result
                    // is a flat box.
                    pt = ext.MinPoint;
                    if (pt.X < minX)
                        minX = pt.X;
                    if (pt.Y < minY)
                        minY = pt.Y;

                    pt = ext.MaxPoint;
                    if (pt.X > maxX)
                        maxX = pt.X;
                    if (pt.Y > maxY)
                        maxY = pt.Y;
                }
            }
            finally
            {
                // The enumerator is disposed even when GetObject or GeometricExtents throws
                // partway through the loop.
                if (enumer != null)
                    ((IDisposable)enumer).Dispose();
            }
            // A block with nothing measured in it keeps a box at its local origin.
            if (minX > maxX)
                minX = minY = maxX = maxY = 0.0;
            // The corners of the block-local bounds are carried through the reference's transform
            // (base point, insertion point, rotation and scale); Z is always set to 0.
            Point3d[] corners = new[] { new Point3d(minX, minY, 0), new Point3d(maxX, minY, 0), new Point3d(minX, maxY, 0), new Point3d(maxX, maxY, 0) }
                .Select(p => p.TransformBy(block.BlockTransform)).ToArray();
            // The axis-aligned box around the transformed corners can be larger than the block's
            // tight bounds when the reference is rotated.
            extents = new Extents3d(new Point3d(corners.Min(p => p.X), corners.Min(p => p.Y), 0), new Point3d(corners.Max(p => p.X), corners.Max(p => p.Y), 0));
            return extents;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Move(this ObjectId id, Point3d sourcePt, Point3d targetPt)
        {
            // The displacement runs from source to target, e.g. source (1,2,0) and target (4,6,0)
            // give a shift of (3,4,0).
            Vector3d v3d = sourcePt.GetVectorTo(targetPt);
            Matrix3d matrix = Matrix3d.Displacement(v3d);
            // GetObject on an ObjectId goes through the top transaction and fails when none is
            // active. Downgrading afterwards leaves the entity open for read within that
            // transaction.
            Entity ent = (Entity)id.GetObject(OpenMode.ForWrite);
            ent.TransformBy(matrix);
            ent.DowngradeOpen();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Move(this Entity ent, Point3d sourcePt, Point3d targetPt)
        {
            Vector3d v3d = sourcePt.GetVectorTo(targetPt);
            Matrix3d matrix = Matrix3d.Displacement(v3d);

            // 判断实体是否可写
            bool isWriteEnabled = ent.IsWriteEnabled;
            // An entity already open for write is moved in place. Otherwise the ObjectId overload
            // reopens it for write, which needs an active top transaction.
            if (isWriteEnabled)
            {
                ent.TransformBy(matrix);
            }
            else
            {
                ent.ObjectId.Move(sourcePt, targetPt);
            }

        }

        /// <summary>
        /// Opens its own transaction, nested in any that is running, and does not open erased
        /// objects. A non-block object makes the cast throw, so the result is null. This differs
        /// from the BlockReference overload, which returns empty on failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BlockName(this ObjectId obj)
        {
            using var trans = CADDB.TransactionManager.StartTransaction();
            try
            {
                BlockReference br =
                    (BlockReference)trans.GetObject(obj, OpenMode.ForRead, false);
                if (br == null)
                    return string.Empty;
                // 动态块取其动态块定义的名称（不取匿名块名*U）
                return br.BlockName();
            }
            catch(Exception ex)
            {
                Debug.WriteLine(ex.Message);
                // Callers can tell a failure (null) from a null reference (empty string).
                return null;
            }
            finally
            {
                trans.Commit();
            }
        }

        /// <summary>
        /// Resolves a reference's display name. Dynamic references take the name of their dynamic
        /// definition record; other references take the record they point to. A null reference or
        /// any exception gives an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BlockName(this BlockReference ent)
        {
            using var trans = CADDB.TransactionManager.StartTransaction();
            try
            {
                //判断块引用对象是否为null
                if (ent == null)
                    return string.Empty;//返回块名为异常，块为null
                ObjectId id;
                BlockTableRecord record;
                var isDynamic = ent.IsDynamicBlock;
                // The dynamic branch opens the record through the top transaction, not the local
                // one. It returns before the ordinary record is read.
                if (isDynamic)
                {
                    //判断当前图块是否为动态图块
                    id = ent.DynamicBlockTableRecord;

                    //打开动态图块块表记录对象，读模式
                    record = (BlockTableRecord)id.GetObject(OpenMode.ForRead);

                    //返回动态块的名称
                    return record.Name;
                }
                //打开块表记录对象，如果为空表示异常跳出
                var blockRecord = (BlockTableRecord)trans.GetObject(ent.BlockTableRecord, OpenMode.ForRead);
                if (blockRecord == null)
                    return string.Empty;
                return blockRecord.Name;//返回图块名称                
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                return string.Empty;
            }
            finally
            {
                trans.Commit();
            }
        }

        /// <summary>
        /// True only when the object is not flagged by IsOwnerPreview and carries a non-empty XData
        /// value under "BlockName". The XData is read only for objects that pass the preview check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOwnerBlock(this ObjectId obj)
        {
            bool isPreview = obj.IsOwnerPreview();
            if (!isPreview)
            {
                string blockName = obj.GetXDataValue("BlockName", false);
                if (!string.IsNullOrEmpty(blockName))
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsBlock(this ObjectId obj, Transaction trans)
        { 
            //判断选取的对象是否具有 图块功能的对象类型
            bool isTrue = false;
            // Opened through the caller's transaction, which must be active, without allowing
            // erased objects.
            var entity = trans.GetObject(obj, OpenMode.ForRead, false);
            // The type of the opened object decides, so only block references pass.
            string typeName = entity.GetType().Name;
            if (typeName == "BlockReference" || typeName == "ObjectId")
            {
                //排除基本图元类型
                if (!(entity is Line || entity is Circle || entity is Polyline || entity is DBText || entity is MText))
                {
                    isTrue = true;
                }
            }
            return isTrue;
        }
        /// <summary>
        /// Returns the id stored under name in the named objects dictionary. If there is none,
        /// creation is left to CreateBasePos, which is given the database and name but not this
        /// transaction. The dictionary is only opened for read here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ObjectId GetOrCreateBasePos(this Database db, Transaction trans, string name)
        {
            ObjectId pos;
            DBDictionary dict = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
            bool isContains = dict.Contains(name);
            if (isContains)
            {
                // Whatever object is stored under the name is returned as is; its type is not
                // checked.
                pos = dict.GetAt(name);
            }
            else
            {
                pos = db.CreateBasePos(name);
            }
            return pos;
        }

        /// <summary>
        /// 命名对象字典中名为name的字典，没有时新建
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ObjectId GetNameDictionary(Database db, Transaction trans, string name)
        {
            // An existing entry is returned unchanged, even if it is not a dictionary.
            DBDictionary nod = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
            if (nod.Contains(name))
            {
                return nod.GetAt(name);
            }
            // Write access is requested only on the create path, so a plain lookup leaves the
            // named objects dictionary read-only.
            nod.UpgradeOpen();
            DBDictionary dict = new DBDictionary();
            ObjectId id = nod.SetAt(name, dict);
            // Registers the new dictionary with the transaction so it is saved when the caller
            // commits and discarded on abort. The caller owns that commit.
            trans.AddNewlyCreatedDBObject(dict, true);
            return id;
        }
    }
}
