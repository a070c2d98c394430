/*
 * Extension helpers for AutoCAD drawings: they highlight entities, read the pickfirst selection,
 * collect model-space objects, and move content between the current drawing and DWG files. The
 * selection helpers read the implied selection with SelectImplied. When isOwner is set, they keep
 * only ids that pass IsOwnerBlock. ImportFileFromDwg inserts a DWG as a block definition unless
 * BlockExist reports one, and SaveDrawing writes chosen ids to a new DWG through Wblock.
 * ImportFileForPaste clones a file's model space into the current drawing and finds the new
 * entities by comparing before and after lists. It then passes them to CopyCore, which lets the
 * user drag copies into place before the pasted entities are erased.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;


namespace ZenleVio.CAD
{
    public static partial class BlockTools
    {
        /// <summary>
        /// 高亮实体元素
        /// </summary>
        /// <param name="ids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HighlightEntities(this ObjectIdCollection ids)
        {
            // Null or empty input returns at once. Otherwise the database of the first id supplies
            // the transaction manager for every id, so all ids must come from that one database.
            if (ids == null || ids.Count <= 0)
            {
                return;
            }
            TransactionManager tm = ids[0].Database.TransactionManager;
            foreach (ObjectId objId in ids)
            {
                // TransactionManager.GetObject works through the transaction already open on that
                // database, so the caller must have one started. Ids that are not entities come
                // back null from the as-cast and are skipped.
                Entity ent = tm.GetObject(objId, OpenMode.ForRead) as Entity;
                if (ent == null)
                {
                    continue;
                }

                ent.Highlight();
            }
        }

        /// <summary>
        /// 取消实体高亮
        /// </summary>
        /// <param name="ids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnHighlightEntities(this ObjectIdCollection ids)
        {
            if (ids == null || ids.Count <= 0)
            {
                return;
            }
            TransactionManager tm = ids[0].Database.TransactionManager;
            foreach (ObjectId objId in ids)
            {
                Entity ent = tm.GetObject(objId, OpenMode.ForRead) as Entity;
                if (ent == null)
                {
                    continue;
                }
                ent.Unhighlight();
            }
        }

        /// <summary>
        /// 取消实体高亮
        /// </summary>
        /// <param name="ents"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnHighlightEntities(List<Entity> ents)
        {
            // The entity list is turned into ids first, so an empty list returns here before
            // ids[0] is read.
            ObjectIdCollection ids = new ObjectIdCollection();
            foreach (Entity ent in ents)
            {
                ids.Add(ent.Id);
            }

            if (ids.Count == 0)
            {
                return;
            }


            TransactionManager tm = ids[0].Database.TransactionManager;
            foreach (ObjectId objId in ids)
            {
                // Each entity is opened again by id through the top transaction rather than used
                // directly from the list.
                Entity ent = tm.GetObject(objId, OpenMode.ForRead) as Entity;

                if (!(ent == null))
                {
                    ent.Unhighlight();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<BlockReference> OpenBlockReferences(Transaction trans,
            List<ObjectId> ids)
        {
            // Null or empty input yields null, not an empty list, so callers must check for null.
            if (ids == null || ids.Count == 0)
            {
                return null;
            }
            List<BlockReference> objs = new List<BlockReference>();
            BlockReference ent = null;
            foreach (ObjectId id in ids)
            {
                // The direct cast means every id must refer to a block reference; any other object
                // type throws InvalidCastException.
                ent = (BlockReference)trans.GetObject(id, OpenMode.ForRead);
                objs.Add(ent);
            }

            return objs;
        }

        //select object ids

        /// <summary>
        /// 获取选择实体的ids
        /// </summary>
        /// <param name="db"></param>
        /// <param name="ed"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ObjectId> GetSelectionObjectIds(this Database db,
   Editor ed, bool isOwner)
        {
            // SelectImplied returns the pickfirst set, meaning objects selected before the command
            // ran. Any status other than OK makes the method return null.
            var psr = ed.SelectImplied();

            if (psr.Status != PromptStatus.OK) return null;
            List<ObjectId> ids = new List<ObjectId>();
            var selids = psr.Value.GetObjectIds();
            // With isOwner false, every selected id is returned. With isOwner true, only ids for
            // which IsOwnerBlock is true are kept.
            if (!isOwner)
            {
                ids.AddRange(selids);
                return ids;
            }
            foreach (var id in selids)
            {
                if (!IsOwnerBlock(id))
                {
                    continue;
                }
                ids.Add(id);
            }

            return ids;
        }

        //select entities

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Entity> GetSelectionEntities(this Database db, Transaction trans,
    Editor ed, OpenMode mode, bool openEraser, bool isOwner)
        {
            var psr = ed.SelectImplied();
            if (psr.Status != PromptStatus.OK) return null;
            var arrId = psr.Value.GetObjectIds();
            List<Entity> list = new List<Entity>();
            Entity tempEnt = null;
            foreach (var objId in arrId)
            {
                // Each object is opened with the caller's mode and openEraser flag before the
                // isOwner test runs. Objects that are then rejected have still been opened in the
                // transaction.
                tempEnt = (Entity)trans.GetObject(objId, mode, openEraser);
                if (!isOwner)
                {
                    list.Add(tempEnt);
                    continue;
                }
                if (!IsOwnerBlock(objId))
                {
                    continue;
                }
                list.Add(tempEnt);
            }

            return list;
        }


        /// <summary>
        /// Get Database Model space all entities
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ObjectIdCollection GetDbModelSpaceEntities(this Database db)
        {
            ObjectIdCollection idsFromDwg = new ObjectIdCollection();
            // The method uses its own transaction and never commits it. That is enough here
            // because it only reads.
            using (
                Transaction trans =
                    db.TransactionManager.StartTransaction())
            {
                BlockTable bt =
                    trans.GetObject(db.BlockTableId,
                        OpenMode.ForRead) as BlockTable;
                BlockTableRecord mspace =
                    trans.GetObject(bt[BlockTableRecord.ModelSpace],
                        OpenMode.ForRead) as BlockTableRecord;

                // Enumerating a block table record yields the ObjectIds of everything it owns.
                // Objects that are not entities are dropped by the type test below.
                foreach (ObjectId id in mspace)
                {
                    DBObject dbobj =
                        trans.GetObject(id, OpenMode.ForRead);
                    if (!(dbobj is Entity))
                    {
                        continue;
                    }
                    idsFromDwg.Add(id);
                    continue;
                }
            }

            return idsFromDwg;
        }


        /// <summary>
        /// 获取模型空间中实体的词典
        /// <para>可根据词典信息取出XML数据集对象</para>
        /// </summary>
        /// <param name="caddb"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<BlockDict> GetEntsAndDictInModelSpace(this Database caddb)
        {
            // Defaults to read-only access and leaves erased objects out.
            return caddb.GetEntsAndDictInModelSpace(OpenMode.ForRead, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<BlockDict> GetEntsAndDictInModelSpace(this Database caddb, OpenMode mode, bool openErased)
        {
            List<BlockDict> dictlst = new List<BlockDict>();
            var ed = BaseTools.ActiveEditor;
            // Group code 0 matches the DXF name of the BlockReference class, and group code 410
            // matches the layout name "Model". Together they make SelectAll return only block
            // references in model space.
            string dxfName =
                RXObject
                    .GetClass(typeof(BlockReference))
                    .DxfName;
            var tvs = new TypedValue[]{
                        new TypedValue(0, dxfName),
                        new TypedValue(410, "Model")
                    };
            var sf = new SelectionFilter(tvs);

            PromptSelectionResult psr =
                ed.SelectAll(sf);

            // A status other than OK (nothing matched the filter) leaves the returned list empty
            // rather than null.
            if (psr.Status == PromptStatus.OK)
            {
                DBObject obj = null;
                BlockDict dict = null;
                foreach (ObjectId id in psr.Value.GetObjectIds())
                {
                    // id.GetObject opens the object through the top transaction of its database,
                    // so a transaction must already be open.
                    obj = id.GetObject(mode, openErased);
                    var dictid = obj.ExtensionDictionary;
                    // Block references without an extension dictionary are left out. Each kept one
                    // is recorded as a pair of its own id and its dictionary id.
                    if (dictid.IsNull)
                    {
                        continue;
                    }
                    dict = new BlockDict();
                    dict.objid = id;
                    dict.dictid = dictid;
                    dictlst.Add(dict);
                }
            }

            return dictlst;
        }

        /// <summary>
        /// BlockExist takes blockName by ref and may set it. A true result means the block is
        /// already defined, so the file is not read and the name is returned as is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ImportFileFromDwg(this Database curdb, string sourceFileName, string blockName = null)
        {
            //导入文件
            var success = sourceFileName.BlockExist(ref blockName);

            if (!success)
            {
                // A missing source file returns the name without importing anything.
                if (File.Exists(sourceFileName) == false)
                {
                    return blockName;
                }

                // The side database is created with no default drawing and no document.
                using (Database sourceDb =
                    new Database(false, true))
                {
                    try
                    {
                        using (
                            Transaction trans =
                                curdb.TransactionManager.StartTransaction())
                        {
                            sourceDb.ReadDwgFile(sourceFileName,
                                FileShare.Read, true, null);
                            // CloseInput(true) finishes loading the whole file and releases it
                            // before Insert uses its contents.
                            sourceDb.CloseInput(true);

                            // Insert defines a block named blockName in the current drawing from
                            // the source database's model space. The returned id is not used.
                            ObjectId btrId =
                                curdb.Insert(blockName,
                                    sourceDb, false);

                            trans.Commit();
                        }
                    }
                    finally
                    {
                        sourceDb.Dispose();
                    }

                    return blockName;
                }
            }

            return blockName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SaveDrawing(ObjectIdCollection ids, Point3d ptBase, string path)
        {
            try
            {
                // This database is disposed and replaced by the one Wblock returns, so only the
                // Wblock result is saved; that one is disposed once saved.
                Database mydwg = new Database(false, true);

                // Wblock copies the given ids into a new database that uses the working database's
                // Insbase as its base point.
                var db = HostApplicationServices.WorkingDatabase;

                //wblock(Acad 命令)
                mydwg.Dispose();
                mydwg = db.Wblock(ids, db.Insbase);

                // Passing Point3d.Origin keeps the current drawing's base point; any other point
                // replaces the base point of the written file.
                if (ptBase != Point3d.Origin)
                {
                    mydwg.Insbase = ptBase;
                }

                // The file is written in the DwgVersion.AC1800 format. Any exception on the way is
                // logged, and the method returns false.
                mydwg.SaveAs(path, DwgVersion.AC1800);
                mydwg.Dispose();
            }
            catch (System.Exception error)
            {
                error.SendToLog();
                return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ImportFileForPaste(this Database curdb, string sourceFileName)
        {
            List<Entity> ents = null;
            using (Transaction trans =
                curdb.TransactionManager.StartTransaction())
            {
                try
                {
                    ents = new List<Entity>();
                    using (Database sourceDb =
                        new Database(false, false))
                    {
                        // The source file is read into a side database. GetDbModelSpaceEntities
                        // then opens its own transaction on that database to list the model-space
                        // entities.
                        sourceDb.ReadDwgFile(sourceFileName, FileShare.Read, true, "");
                        ObjectIdCollection ids = sourceDb.GetDbModelSpaceEntities();
                        // An empty source model space shows a message and returns false before
                        // anything is cloned.
                        if (ids.Count == 0)
                        {
                            "ERR_NOTFIND".GetString().WriteSystemInfoLn();
                            return false;
                        }

                        // The model-space entities are captured before cloning. The list after
                        // cloning is compared with this one to tell which entities the paste
                        // added.
                        List<Entity> entsBefore = curdb.GetEntsInModelSpace<Entity>();
                        if (ids.Count > 0)
                        {
                            IdMapping idMapping = new IdMapping();
                            // WblockCloneObjects copies the ids into the current model space.
                            // DuplicateRecordCloning.Ignore keeps the current drawing's own
                            // records when names clash.
                            sourceDb.WblockCloneObjects(ids, curdb.ModelSpaceId,
                                idMapping, DuplicateRecordCloning.Ignore, false);
                        }

                        List<Entity> entsAfter = curdb.GetEntsInModelSpace<Entity>();
                        foreach (var ent in entsAfter)
                        {
                            // Entities found in the earlier list were already present, so only the
                            // remainder count as pasted.
                            if (entsBefore.Contains(ent))
                            {
                                continue;
                            }
                            ents.Add(ent);
                            continue;
                        }

                        // CopyCore returns -5 when the user cancels placement. The method then
                        // returns false without committing the transaction.
                        var re = CopyCore(trans, ents, sourceFileName);
                        if (re == -5)
                        {
                            return false;
                        }


                        // Once the placed copies have been appended, Erase is called on the pasted
                        // entities. The commit that follows keeps the copies.
                        Erase(ents);
                    }

                    trans.Commit();
                }
                finally
                {
                    trans.Dispose();
                }
            }

            return true;
        }

        /// <summary>
        /// 粘贴图元：拖动确定放置位置（以来源图纸的基点为基准），再把粘贴进来的图元逐个复制到其所在空间
        /// </summary>
        /// <param name="trans">当前图纸的事务</param>
        /// <param name="ents">粘贴进来的图元</param>
        /// <param name="path">来源图纸文件</param>
        /// <returns>复制的图元数；放弃放置时返回-5</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int CopyCore(Transaction trans, List<Entity> ents, string path)
        {
            // The file is read a second time, in its own side database, only to get its Insbase.
            // That point is the reference the copies are dragged from.
            Point3d basePt;
            using (Database sourceDb = new Database(false, true))
            {
                sourceDb.ReadDwgFile(path, FileShare.Read, true, "");
                basePt = sourceDb.Insbase;
            }

            // 预览用的复制品随光标移动，确定后加入图纸
            EntityList copies = new EntityList(ents.Select(ent => (Entity)ent.Clone()).ToArray());
            // Setting OldPosition to the source base point makes that point the start of the drag.
            EntsMoveJig jig = new EntsMoveJig(copies);
            jig.OldPosition = basePt;
            // A drag status other than OK returns -5, and none of the copies are added to the
            // drawing.
            if (BaseTools.ActiveEditor.Drag(jig).Status != PromptStatus.OK)
            {
                return -5;
            }

            // Select keeps the list order, so copies[i] is the clone of ents[i]. Each copy is
            // appended to the block table record that owns its source, opened for write, and
            // registered with the transaction.
            for (int i = 0; i < ents.Count; i++)
            {
                BlockTableRecord space = (BlockTableRecord)trans.GetObject(ents[i].OwnerId, OpenMode.ForWrite);
                space.AppendEntity(copies[i]);
                trans.AddNewlyCreatedDBObject(copies[i], true);
            }
            // Returns the number of copies appended. For example, three pasted entities give a
            // return value of 3.
            return copies.Count;
        }
    }
}
