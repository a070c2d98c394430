/*
 * Pulls rows changed on a remote Oracle database since the last recorded sync time and merges them
 * into a local SQLite database on a background thread. BeginUpdate starts BeginSqliteUpdate, which
 * reads the local timestamp, asks GetServerChanges for each table's newer rows and stops early
 * when nothing changed. Otherwise it shows a progress form on a thread of its own and applies
 * every table inside one local transaction through UpdateLocalTable, which deletes, updates or
 * inserts each row. SetProgress and CloseProgress reach that form across threads through the
 * shared process field, which ShowProgressForm sets. After all tables are applied, the local
 * version row gets the server's current timestamp, and then the transaction commits.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FSCommon.DB;
using CZStudio.CommonLibrary.GeneralLibrary.Net;
using FSCommon;
using Acl = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Threading;
using CZStudio.CommonLibrary.DataBaseService;

namespace ZenleVio.Update
{
    public class UpdateDBData
    {
        /// <summary>
        /// Source of changes; opened in BeginSqliteUpdate and closed there or by GetServerChanges
        /// when a query fails.
        /// </summary>
        private DBHandler_Oracle srvDBHandle = new DBHandler_Oracle();
        private DBHandler_Sqlite cadDBHandle = new DBHandler_Sqlite();
        /// <summary>
        /// Assigned on the form thread by ShowProgressForm and read from the worker thread; it
        /// stays null until that thread runs, which is why SetProgress and CloseProgress wait on
        /// it.
        /// </summary>
        private FrmUpdateProcess process = null;

        /// <summary>
        /// Returns at once when there is no internet connection; otherwise starts the sync on a new
        /// thread and returns without waiting, so this catch only covers a failure to start the
        /// thread.
        /// </summary>
        public void BeginUpdate()
        {
            if (!NetUtil.IsConnectInternet())
                return;
            try
            {
                (new Thread(BeginSqliteUpdate)).Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show("更新数据库时出错!\r\n" + ex.Message);
            }
        }

        private void BeginSqliteUpdate()
        {
            // Catches whatever the steps below do not handle, such as a failed timestamp parse,
            // and shows it in an AutoCAD alert.
            try
            {
                DataSet _temp = null;
                string sel_version = "select DatabaseVer from VERSION";
                DateTimeOffset lastSyncTime;
                if (!cadDBHandle.OpenDataBase())
                {
                    MessageBox.Show("本地数据库打开失败！");
                    return;
                }
                if (!cadDBHandle.dbobj.ExecuteSQL(sel_version, ref _temp))
                {
                    Utilities.MsgBox(cadDBHandle.dbobj.LastDBErrorInfo);
                    return;
                }
                // Only the first column of the first row of VERSION is read; further rows are
                // ignored.
                DataTable _dt = _temp.Tables[0];
                if (_dt.Rows.Count == 0)
                {
                    Utilities.MsgBox("本地数据库无时间戳！");
                    return;
                }
                else
                {
                    // The stored text has no offset, so parsing gives it the machine's local
                    // offset; it is the same format that is written back after a successful sync.
                    lastSyncTime = DateTimeOffset.Parse(_dt.Rows[0][0].ToString());
                }

                // The client clock, read before any changes are fetched, is kept only as a
                // fallback for when the server time query below fails.
                DateTimeOffset syncTime = DateTimeOffset.Now;
                if (!srvDBHandle.OpenDataBase())
                {
                    Utilities.MsgBox("远程数据库打开失败！");
                    return;
                }
                // Tables are fetched and applied in this order, and the table progress bar counts
                // them in this order.
                List<Tables> table_list = new List<Tables>();
                table_list.Add(new Tables { TableName = "BASE_CATALOG" });
                table_list.Add(new Tables { TableName = "BASE_DRAWING" });
                table_list.Add(new Tables { TableName = "DSBASE_COMPOSE_GROUP" });
                table_list.Add(new Tables { TableName = "DSBASE_COMPOSE" });
                table_list.Add(new Tables { TableName = "DSBASE_COMPOSE_ITEM" });

                // Total changed rows across all tables; zero means there is nothing to apply, so
                // no form is shown, no transaction is opened and the local timestamp stays as it
                // was.
                int n = 0;
                foreach (Tables item in table_list)
                {
                    // On failure GetServerChanges has already shown the error and closed the
                    // remote connection.
                    if (!GetServerChanges(lastSyncTime, item))
                    {
                        Utilities.MsgBox("获取远程数据库数据失败!");
                        return;
                    }
                    n += item.Table.Rows.Count;
                }

                if (n == 0)
                {
                    srvDBHandle.CloseDatabase();
                    return;
                }

                // The form needs a thread with a message loop; ShowDialog blocks that thread until
                // the form closes, leaving this thread free to keep syncing.
                Thread progress = new Thread(ShowProgressForm);
                progress.Start();
                // Bar 1 starts at 0 of 5 tables; bar 2 is sized by the first table, for example 0
                // of 12 if BASE_CATALOG had 12 changed rows.
                SetProgress(1, 0, table_list.Count);
                SetProgress(2, 0, table_list[0].Table.Rows.Count);

                try
                {
                    // One transaction covers every table, so a run that fails partway leaves no
                    // table half updated.
                    if (!cadDBHandle.dbobj.BeginTransaction())
                    {
                        Utilities.MsgBox("本地数据库开启事务时失败!");
                        return;
                    }
                    int i = 1;
                    foreach (Tables item in table_list)
                    {
                        // The current process field is passed in; if the user has closed the form,
                        // this call throws and the whole run rolls back.
                        UpdateLocalTable(item.Table, item.TableName, process);
                        // i counts finished tables, so after the third table bar 1 shows 3 of 5.
                        SetProgress(1, i++, table_list.Count);
                    }

                    string sql = "select SYSTIMESTAMP as VALUE from dual";
                    _temp=null;
                    // The server's own clock replaces syncTime, so the next run compares
                    // TIME_STAMP values against the server's time rather than the client's; the
                    // parsed value is given the local offset.
                    if (srvDBHandle.dbobj.ExecuteSQL(sql, ref _temp, null))//更新数据库时间戳
                        syncTime = new DateTimeOffset(DateTime.Parse(_temp.Tables[0].Rows[0]["VALUE"].ToString()));
                    // Written to the second with no offset, in the same format that
                    // GetServerChanges sends to TO_TIMESTAMP_TZ.
                    cadDBHandle.dbobj.ExecuteSQL("update version set DatabaseVer = '" + syncTime.ToString("yyyy-MM-dd HH:mm:ss") + "'");
                    cadDBHandle.dbobj.Commit();
                }
                catch (Exception ex)
                {
                    // Any exception from UpdateLocalTable or the version update undoes all local
                    // changes made in this run.
                    cadDBHandle.dbobj.Rollback();
                    Utilities.MsgBox("更新失败\r\n" + ex.Message);
                }
                finally
                {
                    // Runs on every path out of the try, including the early return when the
                    // transaction cannot start.
                    CloseProgress();
                        cadDBHandle.CloseDatabase();
                        // The remote handle is closed only while it still reports a connection.
                        if (srvDBHandle != null && srvDBHandle.dbobj != null && srvDBHandle.dbobj.IsConnected)
                            srvDBHandle.CloseDatabase();
                }
            }
            catch (Exception ex)
            {
                Acl.ShowAlertDialog(ex.Message);
            }
        }


        /// <summary>
        /// Fetches the rows whose TIME_STAMP is strictly later than ts, so a row stamped exactly at
        /// the last sync time is not fetched again. The time is sent to the second, with no
        /// fractional part and no zone. On success the rows are stored in table.Table and true is
        /// returned. On failure the error and the SQL are shown, the remote connection is closed
        /// and false is returned.
        /// </summary>
        private bool GetServerChanges(DateTimeOffset ts, Tables table)
        {
            string sql = "select * from " + table.TableName + " where TIME_STAMP > TO_TIMESTAMP_TZ('" + ts.ToString("yyyy-MM-dd HH:mm:ss") + "','YYYY-MM-DD HH24:MI:SS')";
            // Materials are narrowed further to those referenced by at least one of the product,
            // perform, material list or subcatalog group tables.
            if (table.TableName == "MM_MATERIALS")
            {
                sql += " and (exists(select 1 from DSBASE_PRODUCT_CONFIGDATA_MAT where MM_MATERIALS.material_id = DSBASE_PRODUCT_CONFIGDATA_MAT.material_id)\r\n" +
                "                    or exists(select 1 from dsbase_product where MM_MATERIALS.material_id = dsbase_product.material_id)\r\n" +
                "                    or exists(select 1 from dsbase_perform where MM_MATERIALS.material_id = dsbase_perform.material_id)\r\n" +
                "                    or exists(select 1 from dsbase_perform_refitem where MM_MATERIALS.material_id = dsbase_perform_refitem.material_id)\r\n" +
                "                    or exists(select 1 from dsbase_product_materiallist where MM_MATERIALS.material_id = dsbase_product_materiallist.material_id)\r\n" +
                "                    or exists(select 1 from dsbase_prod_subcatalog_group where MM_MATERIALS.group_id = dsbase_prod_subcatalog_group.group_id))";
            }
            if (table.TableName == "DSBASE_PROD_CONSTR_DETAIL")
                Console.WriteLine("fdffd");
            DataSet ds = null;
            string logTableName = null;
            // Only BASE_DRAWING passes FILE_CONTENT as the extra ExecuteSQL argument; every other
            // table passes null.
            if (table.TableName == "BASE_DRAWING")
                logTableName = "FILE_CONTENT";
            if (!srvDBHandle.dbobj.ExecuteSQL(sql, ref ds, logTableName))
            {
                Utilities.MsgBox(srvDBHandle.dbobj.LastDBErrorInfo + "\r\n" + sql);
                srvDBHandle.CloseDatabase();
                return false;
            }
            else
            {
                // Only the first result table is kept.
                table.Table = ds.Tables[0];
                return true;
            }
        }

        /// <summary>
        /// Reads the local table's schema, builds insert, update and delete statements from it,
        /// then applies each server row. Any failure throws with the table name, so the caller
        /// rolls back every table.
        /// </summary>
        private void UpdateLocalTable(DataTable table, string item, FrmUpdateProcess process)
        {
            // If the progress form is missing or already closed by the user, the sync stops here
            // and the caller rolls back every table, so the sync time is not advanced.
            if (process == null || process.IsDisposed)
                throw new Exception(item + ":更新已取消");

            List<string> primaryKeys = new List<string>();
            List<Field> fields = new List<Field>();

            // SQLite returns one row per column, in declared order, with name, type and pk; pk is
            // 0 for columns outside the primary key. The positional insert below relies on that
            // order.
            string sql = "pragma table_info([" + item + "])";
            DataSet ds = null;
            if (!cadDBHandle.dbobj.ExecuteSQL(sql, ref ds))
            {
                throw new Exception(item + ":" + cadDBHandle.dbobj.LastDBErrorInfo);
            }
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                if (int.Parse(row["pk"].ToString()) > 0)
                    primaryKeys.Add(row["name"].ToString());
                fields.Add(new Field { FieldName = row["name"].ToString(), FieldType = row["type"].ToString(), IsKey = int.Parse(row["pk"].ToString()) > 0 });
            }
            // Updates and deletes identify rows only by key, so a table without one cannot be
            // synced.
            if (primaryKeys.Count == 0)
                throw new Exception(item + ":没有主键");

            // No column list is given, so parameters follow local column order; columns ID and
            // NAME give "insert into T values(@ID,@NAME)".
            string sql_insert = "insert into " + item + " values(";
            foreach (Field field in fields)
                sql_insert += "@" + field.FieldName + ",";
            sql_insert = sql_insert.TrimEnd(',');
            sql_insert += ")";

            // Key columns are left out of the set list and go into the where clause as
            // string.Format placeholders rather than parameters.
            string sql_update = "update " + item + " set ";
            foreach (Field field in fields)
            {
                if (field.IsKey)
                {
                    continue;
                }
                sql_update += field.FieldName + "=@" + field.FieldName + ",";
            }
            sql_update = sql_update.TrimEnd(',');
            // With keys A and B the clause becomes "where A='{0}' and B='{1}'", filled from
            // keyValues in key order.
            sql_update += " where " + primaryKeys[0] + "='{0}'";
            for (int i = 1; i < primaryKeys.Count; ++i)
                sql_update += " and " + primaryKeys[i] + "='{" + i + "}'";

            // Uses the same key placeholders as the update, so one keyValues array serves both
            // statements.
            string sql_ex = "delete from " + item + " where " + primaryKeys[0] + " = '{0}'";
            for (int i = 1; i < primaryKeys.Count; ++i)
                sql_ex += " and " + primaryKeys[i] + "='{" + i + "}'";

            int n = 1;
            foreach (DataRow dr in table.Rows)
            {
                // Key values are read from the server row by the local column names, and single
                // quotes are doubled to fit the quoted literal, so a'b becomes a''b.
                List<string> keyValues = new List<string>();
                foreach (string key in primaryKeys)
                    keyValues.Add(dr[key].ToString().Replace("'", "''"));

                // STATUS 9 marks a row to delete locally; any other value is written. Every synced
                // table therefore needs a STATUS column.
                if (dr["STATUS"].ToString() == "9")
                {
                    if (!cadDBHandle.dbobj.ExecuteSQL(string.Format(sql_ex, keyValues.ToArray())))
                        throw new Exception(item + ":" + cadDBHandle.dbobj.LastDBErrorInfo);
                }
                else
                {
                    List<CZStudio.CommonLibrary.DataBaseService.DBSPParamater> params_list = new List<CZStudio.CommonLibrary.DataBaseService.DBSPParamater>();
                    string sql_exec = string.Format(sql_update, keyValues.ToArray());
                    // Each value is converted according to a substring match on the declared local
                    // type, so VARCHAR2(50) takes the CHAR branch and INTEGER takes the INT
                    // branch. Empty numeric text becomes DBNull.
                    foreach (Field field in fields)
                    {
                        if (field.IsKey) continue;
                        if (field.FieldType.Contains("CHAR"))
                        {
                            CZStudio.CommonLibrary.DataBaseService.DBSPParamater para = new CZStudio.CommonLibrary.DataBaseService.DBSPParamater();
                            para.Name = "@" + field.FieldName;
                            para.Value = dr[field.FieldName].ToString();
                            params_list.Add(para);
                        }
                        if (field.FieldType.Contains("NUMBER") || field.FieldType.Contains("NUMERIC"))
                        {
                            CZStudio.CommonLibrary.DataBaseService.DBSPParamater para = new CZStudio.CommonLibrary.DataBaseService.DBSPParamater();
                            para.Name = "@" + field.FieldName;
                            string value = dr[field.FieldName].ToString();
                            if (value == "")
                                para.Value = DBNull.Value;
                            else
                                para.Value = decimal.Parse(value);
                            params_list.Add(para);
                        }
                        if (field.FieldType.Contains("INT"))
                        {
                            CZStudio.CommonLibrary.DataBaseService.DBSPParamater para = new CZStudio.CommonLibrary.DataBaseService.DBSPParamater();
                            para.Name = "@" + field.FieldName;
                            string value = dr[field.FieldName].ToString();
                            if (value == "")
                                para.Value = DBNull.Value;
                            else
                                para.Value = int.Parse(value);
                            params_list.Add(para);
                        }
                        if (field.FieldType.Contains("DOUBLE"))
                        {
                            CZStudio.CommonLibrary.DataBaseService.DBSPParamater para = new CZStudio.CommonLibrary.DataBaseService.DBSPParamater();
                            para.Name = "@" + field.FieldName;
                            string value = dr[field.FieldName].ToString();
                            if (value == "")
                                para.Value = DBNull.Value;
                            else
                                para.Value = double.Parse(value);
                            params_list.Add(para);
                        }
                        if (field.FieldType.Contains("BLOB"))
                        {
                            CZStudio.CommonLibrary.DataBaseService.DBSPParamater para = new CZStudio.CommonLibrary.DataBaseService.DBSPParamater();
                            para.Name = "@" + field.FieldName;
                            para.Value = dr[field.FieldName] as byte[];
                            params_list.Add(para);
                        }
                        if (field.FieldType.Contains("TEXT") || field.FieldType.Contains("CLOB"))
                        {
                            CZStudio.CommonLibrary.DataBaseService.DBSPParamater para = new CZStudio.CommonLibrary.DataBaseService.DBSPParamater();
                            para.Name = "@" + field.FieldName;
                            para.Value = dr[field.FieldName];
                            params_list.Add(para);
                        }
                    }
                    // The update is tried first; when the call returns false, the row is inserted
                    // instead with every column, keys included.
                    if (!cadDBHandle.dbobj.ExecuteSQL(sql_exec, true, params_list))
                    {
                        sql_exec = sql_insert;
                        params_list.Clear();
                        foreach (Field field in fields)
                        {
                            if (field.FieldType.Contains("CHAR"))
                            {
                                CZStudio.CommonLibrary.DataBaseService.DBSPParamater para = new CZStudio.CommonLibrary.DataBaseService.DBSPParamater();
                                para.Name = "@" + field.FieldName;
                                para.Value = dr[field.FieldName].ToString();
                                params_list.Add(para);
                            }
                            if (field.FieldType.Contains("NUMBER") || field.FieldType.Contains("NUMERIC"))
                            {
                                CZStudio.CommonLibrary.DataBaseService.DBSPParamater para = new CZStudio.CommonLibrary.DataBaseService.DBSPParamater();
                                para.Name = "@" + field.FieldName;
                                string value = dr[field.FieldName].ToString();
                                if (value == "")
                                    para.Value = DBNull.Value;
                                else
                                    para.Value = decimal.Parse(value);
                                params_list.Add(para);
                            }
                            if (field.FieldType.Contains("INT"))
                            {
                                CZStudio.CommonLibrary.DataBaseService.DBSPParamater para = new CZStudio.CommonLibrary.DataBaseService.DBSPParamater();
                                para.Name = "@" + field.FieldName;
                                string value = dr[field.FieldName].ToString();
                                if (value == "")
                                    para.Value = DBNull.Value;
                                else
                                    para.Value = int.Parse(value);
                                params_list.Add(para);
                            }
                            if (field.FieldType.Contains("DOUBLE"))
                            {
                                CZStudio.CommonLibrary.DataBaseService.DBSPParamater para = new CZStudio.CommonLibrary.DataBaseService.DBSPParamater();
                                para.Name = "@" + field.FieldName;
                                string value = dr[field.FieldName].ToString();
                                if (value == "")
                                    para.Value = DBNull.Value;
                                else
                                    para.Value = double.Parse(value);
                                params_list.Add(para);
                            }
                            if (field.FieldType.Contains("BLOB"))
                            {
                                CZStudio.CommonLibrary.DataBaseService.DBSPParamater para = new CZStudio.CommonLibrary.DataBaseService.DBSPParamater();
                                para.Name = "@" + field.FieldName;
                                para.Value = dr[field.FieldName] as byte[];
                                params_list.Add(para);
                            }
                            if (field.FieldType.Contains("TEXT") || field.FieldType.Contains("CLOB"))
                            {
                                CZStudio.CommonLibrary.DataBaseService.DBSPParamater para = new CZStudio.CommonLibrary.DataBaseService.DBSPParamater();
                                para.Name = "@" + field.FieldName;
                                para.Value = dr[field.FieldName];
                                params_list.Add(para);
                            }
                        }
                        // If the insert also fails, the table name and the database error are
                        // thrown.
                        if (!cadDBHandle.dbobj.ExecuteSQL(sql_exec, false, params_list))
                            throw new Exception(item + ":" + cadDBHandle.dbobj.LastDBErrorInfo);
                    }
                }
                // For these two tables, a row whose ISCURVER is N is deleted right after being
                // written, so locally only current versions remain.
                if (item == "COBASE_COST_TEMPLATE" || item == "DSBASE_PRODUCT_DRAWING")
                {
                    string isCurVer = dr["ISCURVER"].ToString();
                    if (isCurVer == "N")//更新时处理造价模板图纸的存储版
                    {
                        string ex_sql = string.Format(sql_ex, keyValues.ToArray());
                        if (!cadDBHandle.dbobj.ExecuteSQL(ex_sql))
                            throw new Exception(item + ":" + cadDBHandle.dbobj.LastDBErrorInfo);
                    }
                }
                // n starts at 1, so after the last of 12 rows bar 2 shows 12 of 12.
                SetProgress(2, n, table.Rows.Count);
                n++;
            }
            // After the template items are applied, any item whose template is no longer in the
            // local template table is removed.
            if (item == "COBASE_COST_TEMPLATE_ITEM")
            {
                string sql_delme = "delete from COBASE_COST_TEMPLATE_ITEM where cost_template_id not in(select COST_TEMPLATE_ID from COBASE_COST_TEMPLATE)";
                if (!cadDBHandle.dbobj.ExecuteSQL(sql_delme))
                    throw new Exception(item + ":" + cadDBHandle.dbobj.LastDBErrorInfo);
            }
        }
        /// <summary>
        /// cid 1 drives the table bar and cid 2 drives the row bar. This spins until the form
        /// thread has created the form and its handle, then posts the call to that thread with
        /// BeginInvoke, without waiting, so a form closed meanwhile cannot hold the sync.
        /// </summary>
        public void SetProgress(int cid, int n, int t)
        {
            // Spins until the form thread has assigned the form.
            while (process == null) { }
            // A form closed by the user is disposed and never gets a handle again; BeginInvoke
            // then throws, which makes the caller roll back.
            while (!process.IsHandleCreated && !process.IsDisposed) { }

            // Runs on the form thread, the only thread that may touch the form's controls.
            Action<int, int, int> setprogress = delegate (int c, int i, int all)
            {
                process.SetProgress(c, i, all);
            };
            process.BeginInvoke(setprogress, new object[] { cid, n, t });
        }
        /// <summary>
        /// Waits in the same way as SetProgress and then posts Close to the form thread. Any
        /// exception, such as BeginInvoke on a form that is already disposed, is only written to
        /// the console, so the caller's finally block still closes both databases.
        /// </summary>
        public void CloseProgress()
        {
            try
            {
                while (process == null) { }
                while (!process.IsHandleCreated && !process.IsDisposed) { }
                Action close = delegate ()
                {
                    process.Close();
                };
                process.BeginInvoke(close);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Runs on its own thread; ShowDialog gives that thread the message loop that the calls
        /// posted by SetProgress and CloseProgress need.
        /// </summary>
        private void ShowProgressForm()
        {
            process = new FrmUpdateProcess();
            process.ShowDialog();
            // Disposed once closed, so the sync can tell that the user closed it.
            process.Dispose();
        }
    }
}
