/*
 * Keeps a "Handle" XData entry on drawing objects in step with each object's real handle by
 * listening to a Database's append and modify events between Begin and End. Both handlers skip
 * erased, unmodified, cancelling or disposed objects and XData-only changes, and act only on
 * objects that already store a key. When the key differs from the live handle, the key is
 * rewritten and RefHandle is cleared. Writes use the top transaction or, if none is open, one the
 * handler starts and commits. The shared BaseTools.IsDBEventEnd flag guards against re-entry.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using ZenleVio;
using FSCommon;
using FSConfig;
using System;

namespace ZenleVio.CAD
{
    public class DatabaseTools
    {
        /// <summary>
        /// Attaches both handlers; call End with the same Database to detach them.
        /// </summary>
        public void Begin(Database db)
        {
            db.ObjectAppended += new ObjectEventHandler(db_ObjectAppended);
            db.ObjectModified += new ObjectEventHandler(db_ObjectModified);
        }


        /// <summary>
        /// 结束图纸操作
        /// </summary>
        /// <param name="db"></param>
        public void End(Database db)
        {
            try
            {
                // A new delegate over the same instance method compares equal to the one added in
                // Begin, so this removes it; any exception while detaching is swallowed.
                db.ObjectAppended -= new ObjectEventHandler(db_ObjectAppended);
                db.ObjectModified -= new ObjectEventHandler(db_ObjectModified);
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void db_Erasing(object sender, ObjectErasedEventArgs e)
        {
        }
           
        private void db_ObjectModified(object sender, ObjectEventArgs e)
        {
            // Returns while the application is exiting or while another handler is writing XData.
            if (FSCommon.AppInstance.IsExit)
                return;
            if (BaseTools.IsDBEventEnd)
                return;

            Database db = (Database)sender;

            #region 拖动和粘贴时忽略
            var dbObj = e.DBObject;
            // Filters out objects whose change should not relink them; handle value 31 is excluded
            // as the code stands.
            if (dbObj != null && (dbObj.IsErased || !dbObj.IsModified || dbObj.Handle.Value == 31 || dbObj.IsModifiedXData || dbObj.IsCancelling || dbObj.IsDisposed))
            {
                return;
            }
            var transaction = db.TransactionManager.TopTransaction;
            var key = XDataTools.GetXDataValue(dbObj, "Handle");
            bool iscommit = false;
            // Outside a transaction, objects without a stored key are ignored; keyed objects get a
            // private transaction that the finally block commits.
            if (transaction == null)
            {
                if (string.IsNullOrEmpty(key))
                    return;
                transaction = db.TransactionManager.StartTransaction();
                iscommit = true;
            }
            #endregion

            try
            {
                if (!string.IsNullOrEmpty(key))
                {
                    // The flag is raised before ModXData, so events caused by the XData write
                    // return at the guard check instead of running this logic again.
                    BaseTools.IsDBEventEnd = true;
                    // Example: an object stored as "500" but now at handle 612 does not match, so
                    // Handle becomes 612 and RefHandle is cleared; a match leaves the XData
                    // untouched.
                    if (key != dbObj.Handle.Value.ToString())
                    {
                        XDataTools.ModXData(dbObj, "Handle", dbObj.Handle.Value);
                        XDataTools.ModXData(dbObj, "RefHandle", string.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                CADUtilities.CADMsgBox(ex.Message);
            }
            finally
            {
                if (iscommit)
                {
                    transaction.Commit();
                    transaction.Dispose();

                }
                // The flag is cleared every time, even when this call never set it.
                BaseTools.IsDBEventEnd = false;
            }
        }

        /// <summary>
        /// 添加事件,如果数据由修改，复制，复制粘贴，块拖动等产生，改变添加对象的ADNOD关联标记
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void db_ObjectAppended(object sender, ObjectEventArgs e)
        {
            if (FSCommon.AppInstance.IsExit)
                return;
            // During a copy the guard is ignored, so each appended copy is processed even while
            // another handler holds the flag.
            if (BaseTools.IsDBEventEnd && !CADInstance.IsCopyStatus)
                return;

            Database db = (Database)sender;

            #region 拖动和粘贴时忽略

            var dbObj = e.DBObject;
            if (dbObj != null && (dbObj.IsErased || !dbObj.IsModified || dbObj.Handle.Value == 31 || dbObj.IsModifiedXData || dbObj.IsCancelling || dbObj.IsDisposed))
            {
                return;
            }

            var transaction = db.TransactionManager.TopTransaction;
            bool iscommit = false;
            var key = XDataTools.GetXDataValue(dbObj, "Handle");
            if (transaction == null)
            {
                if (string.IsNullOrEmpty(key))
                    return;
                transaction = db.TransactionManager.StartTransaction();
                iscommit = true;
            }
            #endregion

            try
            {
                if (!string.IsNullOrEmpty(key))
                {
                    BaseTools.IsDBEventEnd = true;
                    // In copy mode RefHandle is always cleared and the ObjectId is recorded in
                    // CADInstance.CopyNewObjs, even when the key already matches.
                    if (CADInstance.IsCopyStatus)
                    {
                        if (key != dbObj.Handle.Value.ToString())
                        {
                            XDataTools.ModXData(dbObj, "Handle", dbObj.Handle.Value);
                        }
                        XDataTools.ModXData(dbObj, "RefHandle", string.Empty);
                        // 加入新纪录，临时用，处理复制和粘贴会建立新的联系
                        CADInstance.CopyNewObjs.Add(dbObj.ObjectId);
                    }
                    else
                    {
                        if (key != dbObj.Handle.Value.ToString())
                        {
                            XDataTools.ModXData(dbObj, "Handle", dbObj.Handle.Value);
                            XDataTools.ModXData(dbObj, "RefHandle", string.Empty);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CADUtilities.CADMsgBox(ex.Message);
            }
            finally
            {
                if (iscommit)
                {
                    // 提交事务
                    transaction.Commit();
                    transaction.Dispose();

                }
                BaseTools.IsDBEventEnd = false;
            }
        }
    }
}
