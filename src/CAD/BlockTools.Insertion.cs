/*
 * Imports block definitions from DWG files into a drawing and places block references in the
 * current space. ImportBlocksFromDwg reads a file into a side database, renames each eligible
 * definition with a suffix taken from the file name, and clones the definitions into the target
 * drawing. PutBlockAndRotate and PutBlock insert directly when given a point other than the
 * origin, and treat the origin as a request to let the user drag and, for PutBlockAndRotate,
 * rotate the block. Both then go through InsertBlock, which stores the new reference's handle on
 * the BaseAttr. A second InsertBlockReference overload appends a curve to model space and applies
 * a colour and linetype.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using ZenleVio.Model;
using System;
using System.IO;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 图块导入
    /// </summary>
    public static partial class BlockTools
    {
        /// <summary>
        /// 从dwg文件中导入块定义
        /// </summary>
        /// <param name="destDb">当前数据库</param>
        /// <param name="sourceFileName">dwg文件名</param>
        /// <returns>导入的类型</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ImportBlocksFromDwg(this Autodesk.AutoCAD.DatabaseServices.Database destDb, string sourceFileName)
        {
            // blockType stays empty unless a definition is named exactly like the file. For
            // "Valve_A.dwg" the suffix is "_A", so a block "Pump" becomes "Pump_A", and a block
            // "Valve_A" sets blockType to "Valve_A_A".
            string blockType = string.Empty;
            // The database is created empty and without a document, so ReadDwgFile can fill it
            // without opening the file in the editor.
            Autodesk.AutoCAD.DatabaseServices.Database blockDb = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);

            try
            {
                //读取图块

                blockDb.ReadDwgFile(sourceFileName, FileShare.Read, false, null);
                // Loads the whole file into memory and releases the file, which the cloning step
                // later depends on.
                blockDb.CloseInput(true);
                //循环块，读取可以插入的图块
                Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection blockIds = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();

                Autodesk.AutoCAD.DatabaseServices.TransactionManager manager = blockDb.TransactionManager;
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tran = manager.StartTransaction())
                {
                    // The table and records are read from blockDb, the side database, not from
                    // destDb.
                    Autodesk.AutoCAD.DatabaseServices.BlockTable blockTable = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tran.GetObject(blockDb.BlockTableId, OpenMode.ForRead, false);
                    string str = string.Empty;
                    using (Autodesk.AutoCAD.DatabaseServices.SymbolTableEnumerator blockEnumerator = blockTable.GetEnumerator())
                    {
                        while (blockEnumerator.MoveNext())
                        {
                            Autodesk.AutoCAD.DatabaseServices.ObjectId blockId = blockEnumerator.Current;

                            Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blockRecord = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)manager.GetObject(blockId, OpenMode.ForRead, false);
                            // Every record name is reported, including layout and anonymous
                            // blocks, before the filter below.
                            blockRecord.Name.ShowAndWriteInfo();
                            //跳过布局块和匿名块
                            if (!blockRecord.IsLayout && !blockRecord.IsAnonymous)
                            {
                                string blockName = Path.GetFileNameWithoutExtension(sourceFileName);
                                // A file name with no underscore makes every block hit continue,
                                // so nothing is collected and the method returns null.
                                int index = blockName.IndexOf('_');
                                if (index == -1)
                                    continue;
                                if (blockName == blockRecord.Name)
                                    blockType = blockRecord.Name + blockName.Substring(index);

                                // 块名加上文件名的后缀
                                blockName = blockRecord.Name + blockName.Substring(index);
                                // 如果块已经存在，跳过该块（其余的块照样导入）
                                if (((Autodesk.AutoCAD.DatabaseServices.BlockTable)destDb.BlockTableId.GetObject(OpenMode.ForRead)).Has(blockName))
                                    continue;

                                // Renaming needs the record open for write.
                                blockRecord.UpgradeOpen();

                                try
                                {
                                    blockRecord.Name = blockName;
                                    str = blockRecord.Name;
                                }
                                catch (System.Exception e)
                                {
                                    // When renaming fails, blockType is replaced by the record's
                                    // unchanged name and the block is still collected under that
                                    // name.
                                    blockType = blockRecord.Name;
                                    ("嵌套块会报错\r\n" + e.Message).ShowAndWriteInfo();
                                }

                                blockIds.Add(blockId);
                            }

                            // Records skipped by either continue above do not reach this call.
                            blockRecord.DowngradeOpen();
                        }
                    }

                    blockTable.DowngradeOpen();
                    tran.Commit();
                }

                // Returning null here is distinct from the empty-string result of the catch block:
                // null means the file held no eligible named block that the drawing lacks, empty
                // means the read or lookup failed.
                if (blockIds.Count == 0)
                    return null;
                IdMapping idMap = new Autodesk.AutoCAD.DatabaseServices.IdMapping();
                // Replace means a definition of the same name already in destDb is overwritten by
                // the cloned one, which can only happen for a block whose rename failed. The
                // cloning also brings any objects the blocks depend on.
                blockDb.WblockCloneObjects(blockIds, destDb.BlockTableId, idMap, Autodesk.AutoCAD.DatabaseServices.DuplicateRecordCloning.Replace, false);
                // A successful import can still return an empty string when no block matched the
                // file name.
                return blockType;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // Only AutoCAD runtime exceptions are caught here; others propagate, but the
                // finally block still disposes the side database.
                ex.Message.LogAndShowError();
                return string.Empty;
            }
            finally
            {
                blockDb?.Dispose();
            }
        }

        /// <summary>
        /// 获取块
        /// </summary>
        /// <param name="blockname"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ObjectId GetBlockRecordId(string blockname)
        {
            // Looks in the active document's database, whereas HasBlock uses the working database.
            Autodesk.AutoCAD.DatabaseServices.Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.AutoCAD.DatabaseServices.BlockTable bltb = (Autodesk.AutoCAD.DatabaseServices.BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead);
            // A missing name gives ObjectId.Null instead of an exception from the indexer.
            if (!bltb.Has(blockname))
                return ObjectId.Null;

            return bltb[blockname];
        }

        /// <summary>
        /// 放置块并旋转
        /// </summary>
        /// <param name="attr"></param>
        /// <param name="basePoint">基准点</param>
        /// <param name="scale">缩放比例</param>
        /// <param name="rotate">旋转的角度</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ObjectId PutBlockAndRotate(
            Model.BaseAttr attr,
            Point3d basePoint,
            Scale3d scale,
            double rotate = 0.0)
        {
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            ObjectId objectId = ObjectId.Null;
            // The origin acts as a marker for interactive placement, so a block cannot be inserted
            // at exactly 0,0,0 through this method.
            bool atOrigin = basePoint == Point3d.Origin;
            if (!atOrigin)
            {
                objectId = InsertBlock(attr, basePoint, scale, rotate);
                return objectId;
            }

            // In the interactive path the caller's rotation is discarded and replaced by the jig's
            // angle, or zero.
            rotate = 0.0;
            EntityList entities = new EntityList(new Entity[0]);
            // The preview reference is never added to the database; it only drives the two jigs.
            entities.Add(new BlockReference(new Point3d(0.0, 0.0, 0.0), attr.GetBlockName().GetBlockId()));
            //创建一个JIG类的实例来选择插入块的位置  
            EntsMoveJig entsJig = new EntsMoveJig(entities);
            PromptResult promptResult = editor.Drag(entsJig);
            if (promptResult.Status != PromptStatus.OK)
                return objectId;

            // The point the user picked becomes both the centre of rotation and the insertion
            // point.
            Point3d point3d = entsJig.OldPosition;
            EntsRotateJig entsRotateJig = new EntsRotateJig(entities, point3d);
            PromptResult promptResult2 = editor.Drag(entsRotateJig);
            // Cancelling the rotation step still inserts the block, with zero rotation.
            if (promptResult2.Status == PromptStatus.OK)
                rotate = entsRotateJig.OldAngle;

            // The caller's scale is dropped here and an all-zero Scale3d is forwarded to
            // InsertBlock.
            objectId = InsertBlock(attr, point3d, new Scale3d(0.0, 0.0, 0.0), rotate);
            return objectId;
        }


        /// <summary>
        /// 拖动放置块
        /// </summary>
        /// <param name="attr"></param>
        /// <param name="basePoint"></param>
        /// <param name="scale"></param>
        /// <param name="rotate"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ObjectId PutBlock(Model.BaseAttr attr,
            Point3d basePoint, Scale3d scale, double rotate = 0.0)
        {
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            ObjectId blkRefId = ObjectId.Null;
            // As in PutBlockAndRotate, the origin selects the drag path.
            bool atOrigin = basePoint == Point3d.Origin;
            if (!atOrigin)
            {
                blkRefId = InsertBlock(attr, basePoint, scale, rotate);
                return blkRefId;
            }

            BlockJig jig = new BlockJig(attr.GetBlockName());
            // Drag results other than Cancel and OK restart the drag instead of ending the method.
            while (true)
            {
                PromptResult promptResult = editor.Drag(jig);
                if (promptResult.Status == PromptStatus.Cancel)
                    return blkRefId;

                if (promptResult.Status == PromptStatus.OK)
                {
                    // The drag path always passes zero rotation and an all-zero scale, whatever
                    // the caller supplied.
                    blkRefId = InsertBlock(attr, jig.basePosition, new Scale3d(0.0, 0.0, 0.0), 0.0);
                    return blkRefId;
                }
            }
        }

        /// <summary>
        /// 插入图块
        /// </summary>
        /// <param name="attr">BaseAttr类型</param>
        /// <param name="basePoint">新建块的基点</param>
        /// <param name="scale">缩放比例（三位向量，分别指定x,y两个方向的比例和z方向的移动）</param>
        /// <param name="rotate">图块旋转角度</param>
        /// <returns>检索表中的ID</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ObjectId InsertBlock(Model.BaseAttr attr, Point3d basePoint, Scale3d scale, double rotate = 0.0)
        {
            // The reference goes into whichever space is current in the working database, model or
            // paper.
            ObjectId spaceId = HostApplicationServices.WorkingDatabase.CurrentSpaceId;
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            ObjectId id = ObjectId.Null;
            // The block path, not just the name, is passed on so the definition can be loaded from
            // file if needed.
            string name = attr.GetBlockPath(null);
            // The document is locked only when CheckBlockName reports false for the block path,
            // and unlocked once the block is inserted.
            bool check = !name.CheckBlockName();
            DocumentLock docLock = null;
            if (check)
                docLock = editor.Document.LockDocument();
            id = spaceId.InsertBlockReference(name, attr.GetBlockName(), basePoint, scale, rotate, 256);
            // The lock is released right after insertion, before the handle is read.
            docLock?.Dispose();
            // The handle value is written back to attr, so the model object records which
            // reference it belongs to.
            attr.Handle = id.Handle.Value;
            return id;
        }



        /// <summary>
        /// 查看该块是否存在数据库中
        /// </summary>
        /// <param name="blockName"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool HasBlock(string blockName)
        {
            // Only the database of the current space is used; the space itself does not affect the
            // check.
            ObjectId objectId = HostApplicationServices.WorkingDatabase.CurrentSpaceId;
            Autodesk.AutoCAD.DatabaseServices.Database database = objectId.Database;
            ObjectId blockTableId = database.BlockTableId;
            Autodesk.AutoCAD.DatabaseServices.BlockTable blockTable = (Autodesk.AutoCAD.DatabaseServices.BlockTable)blockTableId.GetObject(OpenMode.ForRead);
            return blockTable.Has(blockName);
        }

        /// <summary>
        /// 放置图元
        /// </summary>
        /// <param name="spaceId">所在数据库的对象</param>
        /// <param name="trans">事务处理</param>
        /// <param name="curve">图元</param>
        /// <param name="lineType">线型</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ObjectId InsertBlockReference(this ObjectId spaceId, Transaction trans, Curve curve, LineType lineType)
        {
            // spaceId supplies only the database; the curve always goes into model space.
            Autodesk.AutoCAD.DatabaseServices.Database database = spaceId.Database;
            ObjectId blockTableId = database.BlockTableId;
            // The block table is opened outside trans, while the model space record is opened
            // through it for write.
            Autodesk.AutoCAD.DatabaseServices.BlockTable blockTable = (Autodesk.AutoCAD.DatabaseServices.BlockTable)blockTableId.GetObject(OpenMode.ForRead);
            Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blockTableRecord = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            ObjectId objectId1 = blockTableRecord.AppendEntity(curve);
            // Opened as a Curve, so polylines and arcs take the colour and linetype below as lines
            // do.
            Curve line = trans.GetObject(objectId1, OpenMode.ForWrite) as Curve;

            bool flag;
            // A null lineType or a colour index of -1 or less leaves the curve's colour unchanged.
            if (lineType == null)
                flag = false;
            else
                flag = lineType.GetColorIndex() > -1;

            if (flag)
                line.ColorIndex = lineType.GetColorIndex();

            if (lineType != null)
                line.LinetypeId = HostApplicationServices.WorkingDatabase.LoadLineType(lineType.GetName());

            // Registers the new curve with the transaction so it is committed along with trans;
            // committing remains up to the caller.
            database.TransactionManager.AddNewlyCreatedDBObject(curve, true);
            return objectId1;
        }

    }
}
