/*
 * Extension helpers over the AutoCAD database that place entities on layers, look up block table
 * records, attach attribute definitions to blocks, add entities to model space, copy and erase by
 * id, resolve handles to ids and entities, and highlight a selection. The ObjectId-based SetLayer
 * overloads start their own transaction on the working database, open the entity for write and
 * hand it to the Entity overloads, which create the LayerTools.LayerNames layers when the target
 * layer is missing before assigning it. GetBlockTableRecord, AddAttsToBlock, Copy and Erase open
 * objects through ObjectId.GetObject without a transaction argument, so they need a transaction
 * already running in the caller. GetEntity builds on GetObjectId, and Copy builds on AppendEntity.
 */
using Autodesk.AutoCAD.DatabaseServices;
using ZenleVio;
using ZenleVio.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 图块工具类
    /// </summary>
    public static partial class BlockTools
    {
        /// <summary>
        /// 设置对象的图层属性
        /// </summary>
        /// <param name="id"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLayer(this ObjectId id)
        {
            // Erased or invalid ids are skipped silently, and no transaction or layer is created
            // for them.
            if (!id.IsErased && id.IsValid)
            {
                using (var trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    // The layer set is created up front, whichever layer the attribute will name.
                    LayerTools.CreateLayers(LayerTools.LayerNames);
                    // The result is cast to BaseAttr on the next line, so a value of any other
                    // type throws there.
                    object attr = PropertyTools.GetProperty(id, trans);
                    // Starts a second transaction nested inside this one; the inner commit runs
                    // first and the outer commit below completes the change.
                    id.SetLayer((BaseAttr)attr);
                    trans.Commit();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLayer(this ObjectId id , BaseAttr attr)
        {
            using (var trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                // Passing false for openErased means an erased id is not opened as a live object;
                // the cast throws if the id refers to a non-entity.
                Entity ent = (Entity)trans.GetObject(id, OpenMode.ForWrite, false);
                if (ent != null)
                {
                    // The Entity overload resolves the layer name from the attribute and creates
                    // layers when it is missing.
                    ent.SetLayer(attr);
                }
                trans.Commit();
            }
        }

        //
        // 摘要:
        //     设置对象到指定图层名上
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLayer(this ObjectId id, string layerName)
        {
            using (var trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                Entity ent = (Entity)trans.GetObject(id, OpenMode.ForWrite, false);
                if (ent != null)
                {
                    // The Entity overload checks that the layer exists before assigning it.
                    ent.SetLayer(layerName);
                }
                trans.Commit();
            }
        }

        //
        // 摘要:
        //     设置对象到指定图层名上
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLayer(this Entity ent, string layerName)
        {
            // A missing layer triggers creation of the whole LayerTools.LayerNames set, not of
            // layerName alone.
            if (!layerName.LayerExists())
            {
                LayerTools.CreateLayers(LayerTools.LayerNames);
            }
            ent.Layer = layerName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLayer(this Entity ent, BaseAttr attr)
        {
            // The attribute object decides the layer, so entities carrying different attributes
            // can end up on different layers.
            string layerName = attr.GetLayerName();
            if (!layerName.LayerExists())
            {
                LayerTools.CreateLayers(LayerTools.LayerNames);
            }
            ent.Layer = layerName;
        }

        //
        // 摘要:
        //     通过图块名称获取到图块表记录
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BlockTableRecord GetBlockTableRecord(string blockName)
        {
            Database database = HostApplicationServices.WorkingDatabase;
            BlockTableRecord result;
            // Opened without an explicit transaction, so the table and record belong to the
            // caller's top transaction.
            BlockTable blockTable = (BlockTable)database.BlockTableId.GetObject(OpenMode.ForRead);
            // A missing name returns null here, unlike the id lookup GetBlockTableRecordId, which
            // returns ObjectId.Null.
            if (!blockTable.Has(blockName))
            {
                result = null;
            }
            else
            {
                ObjectId blockId = blockTable[blockName];
                BlockTableRecord record = (BlockTableRecord)blockId.GetObject(OpenMode.ForRead);
                result = record;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddAttsToBlock(this ObjectId blockId, List<AttributeDefinition> atts)
        {
            // The database comes from the block id itself, not from the working database.
            Database database = blockId.Database;
            BlockTableRecord record = (BlockTableRecord)blockId.GetObject(OpenMode.ForWrite);
            foreach (AttributeDefinition item in atts)
            {
                // Each definition is appended to the record first and then registered with the
                // transaction, in that order.
                record.AppendEntity(item);
                database.TransactionManager.AddNewlyCreatedDBObject(item, add: true);
            }
            // Puts the record back in read mode once all definitions are appended.
            record.DowngradeOpen();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddAttsToBlock(this ObjectId blockId, params AttributeDefinition[] atts)
        {
            // The params array is turned into a list and passed to the list overload.
            blockId.AddAttsToBlock(atts.ToList());
        }

        //
        // 摘要:
        //     添加Entity对象到数据库(将Entity对象加入到数据库的ModelSpace块表记录中)
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ObjectId AppendEntity(this Entity ent)
        {
            ObjectId id;
            // The target is always the model space of the working database.
            Database database = HostApplicationServices.WorkingDatabase;
            using (Transaction trans = database.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable)trans.GetObject(database.BlockTableId, OpenMode.ForRead);
                BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                id = blockTableRecord.AppendEntity(ent);
                // Registers the new entity so the commit below makes it part of the database.
                trans.AddNewlyCreatedDBObject(ent, true);
                trans.Commit();
            }
            return id;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ObjectId Copy(this ObjectId id, Autodesk.AutoCAD.Geometry.Point3d sourcePt, Autodesk.AutoCAD.Geometry.Point3d targetPt)
        {
            Entity ent = (Entity)id.GetObject(OpenMode.ForRead);
            // Example: source (0,0,0) and target (10,5,0) give vector (10,5,0), so the copy sits
            // 10 units along X and 5 along Y.
            Autodesk.AutoCAD.Geometry.Vector3d vec = sourcePt.GetVectorTo(targetPt);
            var mat = Autodesk.AutoCAD.Geometry.Matrix3d.Displacement(vec);
            // The original is only read; the copy is a new entity that is not yet in the database.
            Entity ent2 = (Entity)ent.GetTransformedCopy(mat);
            // The copy goes into model space through AppendEntity's own transaction, and its new
            // id is returned.
            return ent2.AppendEntity();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Erase(this ObjectId id)
        {
            // Opening for write needs an active transaction in the caller.
            DBObject entity = id.GetObject(OpenMode.ForWrite);
            entity.Erase();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Erase(List<Entity> ents)
        {
            if (ents.Count == 0)
                return;
            for (int i = 0; i < ents.Count; i++)
            {
                // Null entries and entities already erased are skipped.
                if (ents[i] == null || ents[i].IsErased)
                    continue;
                Erase(ents[i].Id);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ObjectId GetObjectId(long handle)
        {
            ObjectId id;
            try
            {
                Handle dbHandle = new Handle(handle);
                // The false argument means no id is created when the handle is unknown.
                ObjectId foundId = HostApplicationServices.WorkingDatabase.GetObjectId(false, dbHandle, 0);
                // An erased object counts as not found, so callers see the same ObjectId.Null as
                // for a missing handle.
                if (foundId == ObjectId.Null || foundId.IsErased)
                {
                    id = ObjectId.Null;
                }
                else
                {
                    id = foundId;
                }
            }
            catch (System.Exception e)
            {
                // Any exception is printed to the console and turned into ObjectId.Null, so
                // callers only need to check for Null.
                Console.WriteLine(e.Message);
                id = ObjectId.Null;
            }
            return id;
        }

        // 通过句柄和事务获取实体
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Entity GetEntity(Transaction trans, long handle, OpenMode openMode = OpenMode.ForRead)
        {
            Entity ent;
            try
            {
                ObjectId id = GetObjectId(handle);
                if (id == ObjectId.Null || id.IsErased)
                {
                    ent = null;
                }
                else
                {
                    // Opened in the caller's transaction with the requested mode, so write access
                    // lasts until that transaction ends.
                    DBObject entity = trans.GetObject(id, openMode);
                    if (entity == null || entity.IsErased)
                    {
                        ent = null;
                    }
                    else
                    {
                        // The as cast yields null for objects that are not entities, such as table
                        // records.
                        ent = entity as Entity;
                    }
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.Message);
                ent = null;
            }
            return ent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HighlightEntities(this Autodesk.AutoCAD.EditorInput.SelectionSet selectionSet)
        {
            ObjectIdCollection ids;
            // A null selection returns without doing anything.
            if (selectionSet == null)
                return;
            // The ids are wrapped in an ObjectIdCollection so the collection's HighlightEntities
            // extension can be called.
            ids = new ObjectIdCollection(selectionSet.GetObjectIds());
            ids.HighlightEntities();
        }
    }
}
