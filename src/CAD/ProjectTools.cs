/*
 * Keeps a project record as named entries in a "Projectinfo" dictionary of the working drawing's
 * database, and reads it back into a ProjectItem. SaveProjectInfo writes every field inside one
 * transaction that is committed only if every write succeeds. GetProjectInfo copies back only the
 * keys it finds. The begin and end stamping methods load the current record, fill in a timestamp
 * only if that field is still empty, then save the whole record back.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using FSCommon;
using System;

namespace ZenleVio.CAD
{
    public class ProjectTools
    {
        /// <summary>
        /// 保存项目信息到CAD图形
        /// </summary>
        /// <param name="pi"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SaveProjectInfo(ProjectItem pi)
        {

            Database db = HostApplicationServices.WorkingDatabase;
            // The transaction is disposed in finally without Commit on failure, which rolls back
            // every write already made, so a failure part-way leaves the stored record as it was.
            Transaction trans = db.TransactionManager.StartTransaction();
            try
            {
                ObjectId extDictId = BlockTools.GetNameDictionary(db, trans, "Projectinfo");
                // GetObject without a transaction argument uses the top transaction, which here is
                // trans.
                DBDictionary dict = (DBDictionary)extDictId.GetObject(OpenMode.ForRead); //必须每次都从transaction获取，使用外部变量可能会造成函数的第二次临时调用，因为transaction是新的环境
                // These key names are the ones GetProjectInfo looks up, so renaming a key here
                // needs the same change there.
                DictTools.edit_xrecord_single(trans, dict, "OPPORTUNITY_CODE", pi.OPPORTUNITY_CODE);
                DictTools.edit_xrecord_single(trans, dict, "LEAD_CODE", pi.LEAD_CODE);
                DictTools.edit_xrecord_single(trans, dict, "CHG_OPPORTUNITY_CODE", pi.CHG_OPPORTUNITY_CODE);
                DictTools.edit_xrecord_single(trans, dict, "PROJECT_NAME", pi.PROJECT_NAME);
                DictTools.edit_xrecord_single(trans, dict, "PROJECT_LEVEL", pi.PROJECT_LEVEL);
                DictTools.edit_xrecord_single(trans, dict, "PROJECT_ID", pi.PROJECT_ID);
                DictTools.edit_xrecord_single(trans, dict, "CUSTOMER_NAME", pi.CUSTOMER_NAME);
                DictTools.edit_xrecord_single(trans, dict, "BIGCUSTOMER_NAME", pi.BIGCUSTOMER_NAME);
                DictTools.edit_xrecord_single(trans, dict, "NEW_AREATYPE", pi.NEW_AREATYPE);
                DictTools.edit_xrecord_single(trans, dict, "BEGIN_DATETIME", pi.BEGIN_DATETIME);
                DictTools.edit_xrecord_single(trans, dict, "END_DATETIME", pi.END_DATETIME);
                trans.Commit();
                return true;
            }
            catch (System.Exception ex)
            {
                // Any exception is shown to the user and turned into false rather than rethrown,
                // so callers learn of failure only from the return value.
                Utilities.MsgBox(ex.Message);
                return false;
            }
            finally
            {
                if (trans != null) trans.Dispose();//放到finally中，保证任何时候这个语句都会被执行，也没有关系


            }
        }


        /// <summary>
        /// 从图形中读取项目信息
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ProjectItem GetProjectInfo()
        {
            ProjectItem rt = new ProjectItem();
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction trans = db.TransactionManager.StartTransaction();
            try
            {
                // Opened only for reading; the transaction is never committed, which loses nothing
                // because nothing is changed.
                DBDictionary nod = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                // Null here means the drawing has never had project info saved; the finally block
                // still disposes the transaction.
                if (!nod.Contains("Projectinfo")) return null;
                ObjectId extDictId = nod.GetAt("Projectinfo");
                Dictionary<string, string> extDict = DictTools.GetXrecord(extDictId);
                if (extDict == null) return null;
                // PROJECT_NAME is read inside this branch with no key check of its own, so it
                // relies on both keys being present together, as SaveProjectInfo writes them.
                if (extDict.ContainsKey("OPPORTUNITY_CODE"))
                {
                    rt.OPPORTUNITY_CODE = extDict["OPPORTUNITY_CODE"];
                    rt.PROJECT_NAME = extDict["PROJECT_NAME"];
                }
                // Each remaining field is copied only if its key exists; a missing key leaves that
                // property at its ProjectItem default.
                if (extDict.ContainsKey("LEAD_CODE"))
                    rt.LEAD_CODE = extDict["LEAD_CODE"];
                if (extDict.ContainsKey("CHG_OPPORTUNITY_CODE"))
                    rt.CHG_OPPORTUNITY_CODE = extDict["CHG_OPPORTUNITY_CODE"];
                if (extDict.ContainsKey("PROJECT_LEVEL"))
                    rt.PROJECT_LEVEL = extDict["PROJECT_LEVEL"];
                if (extDict.ContainsKey("PROJECT_ID"))
                    rt.PROJECT_ID = extDict["PROJECT_ID"];
                if (extDict.ContainsKey("NEW_AREATYPE"))
                    rt.NEW_AREATYPE = extDict["NEW_AREATYPE"];
                if (extDict.ContainsKey("CUSTOMER_NAME"))
                    rt.CUSTOMER_NAME = extDict["CUSTOMER_NAME"];
                if (extDict.ContainsKey("BIGCUSTOMER_NAME"))
                    rt.BIGCUSTOMER_NAME = extDict["BIGCUSTOMER_NAME"];
                if (extDict.ContainsKey("BEGIN_DATETIME"))
                    rt.BEGIN_DATETIME = extDict["BEGIN_DATETIME"];
                if (extDict.ContainsKey("END_DATETIME"))
                    rt.END_DATETIME = extDict["END_DATETIME"];
                // There is no catch, so a read error propagates to the caller after the
                // transaction is disposed.
                return rt;
            }
            finally
            {
                if (trans != null) trans.Dispose();
            }
        }
        /// <summary>
        /// 记录开始时间
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string RecordBeginDateTime()
        {
            return StampDesignTime(false);
        }
        /// <summary>
        /// 记录结束时间
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string RecordEndDateTime()
        {
            return StampDesignTime(true);

        }
        /// <summary>
        /// 记录设计时间
        /// </summary>
        /// <param name="endTime"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string StampDesignTime(bool endTime)
        {
            // A drawing with no stored info starts from an empty ProjectItem, so the first stamp
            // creates the record.
            ProjectItem pi = GetProjectInfo();
            if (pi == null) pi = new ProjectItem();
            DateTime ct = DateTime.Now;
            // The fixed-width format of 19 characters sorts by time when compared as plain
            // strings.
            string time = ct.ToString("yyyy-MM-dd HH:mm:ss");
            if (endTime == true)
            {
                // An end stamp without a begin stamp is refused: an empty string is returned and
                // nothing is saved.
                if (string.IsNullOrEmpty(pi.BEGIN_DATETIME))
                {
                    return string.Empty;
                }
                // Only the first end stamp is kept; later calls leave the stored end time
                // unchanged.
                if (string.IsNullOrEmpty(pi.END_DATETIME))
                {
                    pi.END_DATETIME = time;
                }
            }
            else
            {
                //开始时间
                if (string.IsNullOrEmpty(pi.BEGIN_DATETIME))
                {
                    pi.BEGIN_DATETIME = time;
                }
            }
            // The whole record is written back even when no field changed, and SaveProjectInfo's
            // result is ignored.
            SaveProjectInfo(pi);
            // Returns the current time, not the stored value, so when the field was already set
            // the returned string differs from what the drawing holds.
            return time;
        }
    }
}
