/*
 * Collects thin extension methods: lookups handed on to BlockTools, AxisDrawingTools and
 * Internationalize, database helpers, and output to the command line and error log.
 * GetEntsInModelSpace and CreateBasePos go through the database's TransactionManager and so need a
 * transaction the caller has already started, while IsOwnerPreview opens and closes its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using FSCommon;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 数据库、对象ID、字符串和异常的扩展方法
    /// </summary>
    public static class CADExtensions
    {
        /// <summary>
        /// 图块名的块表记录Id（同BlockTools.GetBlockTableRecordId）
        /// </summary>
        public static ObjectId GetBlockId(this string blockName)
        {
            return BlockTools.GetBlockTableRecordId(blockName);
        }

        /// <summary>
        /// 轴网的绘制样式（同AxisDrawingTools.GetGridStyle）
        /// </summary>
        public static emEntityStyle GetEntityStyle(this BlockReference grid)
        {
            return DrawingTools.AxisDrawingTools.GetGridStyle(grid);
        }

        /// <summary>
        /// 按资源名取当前语言的文字（同Internationalize.GetResourceString）
        /// </summary>
        public static string GetValueByDefaultToken(this string key)
        {
            return Internationalize.GetResourceString(key);
        }

        /// <summary>
        /// 按资源名取当前语言的文字（同Internationalize.GetResourceString）
        /// </summary>
        public static string GetString(this string key)
        {
            return Internationalize.GetResourceString(key);
        }

        /// <summary>
        /// 模型空间中T类型的实体（在调用方事务中只读打开）
        /// </summary>
        public static List<T> GetEntsInModelSpace<T>(this Database db) where T : Entity
        {
            // Each ID is opened read-only and OfType keeps only T, so other kinds are skipped:
            // with T as Line only lines come back, with T as Entity every entity.
            return db.GetDbModelSpaceEntities().Cast<ObjectId>().Select(id => db.TransactionManager.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
        }

        /// <summary>
        /// 在命名对象字典中新建名为name的基点记录（保存图纸基点），在调用方事务中
        /// </summary>
        public static ObjectId CreateBasePos(this Database db, string name)
        {
            DBDictionary dict = (DBDictionary)db.TransactionManager.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
            Xrecord xrec = new Xrecord();
            // The base point is the drawing's INSBASE value, stored as a single X-coordinate typed
            // value.
            xrec.Data = new ResultBuffer(new TypedValue((int)DxfCode.XCoordinate, db.Insbase));
            // SetAt replaces an existing entry of the same name; the new Xrecord is then
            // registered with the transaction.
            ObjectId id = dict.SetAt(name, xrec);
            db.TransactionManager.AddNewlyCreatedDBObject(xrec, true);
            return id;
        }

        /// <summary>
        /// 对象ID是否可用：非空、有效且未删除
        /// </summary>
        public static bool IsOk(this ObjectId id)
        {
            // IsNull is tested first, so a null ID never reaches the other checks.
            return !id.IsNull && id.IsValid && !id.IsErased;
        }

        /// <summary>
        /// 是否预览对象：不在布局空间（模型空间或图纸空间）中，如图块定义里的实体、已删除或不在图纸中的对象
        /// </summary>
        public static bool IsOwnerPreview(this ObjectId id)
        {
            // Null or erased IDs count as preview without opening anything.
            if (id.IsNull || id.IsErased)
            {
                return true;
            }
            using (Transaction trans = id.Database.TransactionManager.StartTransaction())
            {
                // An owner that is not a block table record gives null through the cast and counts
                // as preview; IsLayout is true for model space and paper space records.
                BlockTableRecord owner = trans.GetObject(trans.GetObject(id, OpenMode.ForRead).OwnerId, OpenMode.ForRead) as BlockTableRecord;
                trans.Commit();
                return owner == null || !owner.IsLayout;
            }
        }

        /// <summary>
        /// 当前图纸是否已有dwg文件对应的块；blockName为空时取文件名作块名并传回
        /// </summary>
        public static bool BlockExist(this string fileName, ref string blockName)
        {
            if (string.IsNullOrEmpty(blockName))
            {
                // The file name loses its folder and dwg extension, and invalid characters are
                // repaired: "blocks\pump.dwg" gives "pump".
                blockName = SymbolUtilityServices.RepairSymbolName(SymbolUtilityServices.GetSymbolNameFromPathName(fileName, "dwg"), false);
            }
            return !BlockTools.GetBlockTableRecordId(blockName).IsNull;
        }

        /// <summary>
        /// 块文件（以文件名为块名）是否已载入当前图纸
        /// </summary>
        public static bool CheckBlockName(this string fileName)
        {
            // Starts empty so BlockExist derives the name from the file.
            string blockName = null;
            return fileName.BlockExist(ref blockName);
        }

        /// <summary>
        /// 在命令行另起一行输出
        /// </summary>
        public static void WriteSystemInfoLn(this string info)
        {
            // Nothing is output without an open drawing; the leading newline starts a fresh
            // command-line row.
            BaseTools.ActiveEditor?.WriteMessage("\n" + info);
        }

        /// <summary>
        /// 在命令行输出，并写入调试输出
        /// </summary>
        public static void ShowAndWriteInfo(this string info)
        {
            info.WriteSystemInfoLn();
            Debug.WriteLine(info);
        }

        /// <summary>
        /// 错误信息：写入错误日志，并在命令行输出
        /// </summary>
        public static void LogAndShowError(this string info)
        {
            // The text is wrapped in an exception that is never thrown, so the log gets the
            // message without a stack trace.
            ErrorLogHandler.LogException(new Exception(info));
            info.WriteSystemInfoLn();
        }

        /// <summary>
        /// 把异常写入错误日志
        /// </summary>
        public static void SendToLog(this Exception ex)
        {
            ErrorLogHandler.LogException(ex);
        }
    }
}
