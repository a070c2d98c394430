/*
 * Wraps one connection to a SQLite file for the local database: Open creates the connection lazily
 * and Close tears it down. The query and statement overloads all funnel into two locked paths that
 * build their commands through CreateCommand. Every connection or transaction operation takes
 * m_lock, so calls from different threads run one at a time. A transaction started by
 * BeginTransaction is attached to every command until Commit or Rollback clears it. Statement and
 * transaction failures return false and leave the message in LastDBErrorInfo. That message is not
 * cleared by later successful calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CZStudio.CommonLibrary.DataBaseService;
using Mono.Data.Sqlite;

namespace FSCommon.DB
{
    /// <summary>
    /// 本地 SQLite 数据库访问对象（DBHandler.dbobj）：一个连接、可选的事务和最近一次错误信息
    /// </summary>
    public class DBAccess_Sqlite
    {
        /// <summary>
        /// 数据库文件路径
        /// </summary>
        private readonly string m_strFile;

        /// <summary>
        /// 数据库连接
        /// </summary>
        private SqliteConnection m_conn = null;

        /// <summary>
        /// 当前事务（没有事务时为 null）
        /// </summary>
        private SqliteTransaction m_trans = null;

        /// <summary>
        /// 同一连接上的语句依次执行
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// 最近一次错误信息
        /// </summary>
        private string m_strLastError = string.Empty;

        /// <summary>
        /// 创建指向数据库文件的访问对象（尚未连接）
        /// </summary>
        /// <param name="file">数据库文件路径</param>
        internal DBAccess_Sqlite(string file)
        {
            // Only the path is stored; nothing touches the file until Open.
            m_strFile = file;
        }

        /// <summary>
        /// 是否已连接
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // A connection that was never opened, or has been closed here, is null, so the
                // null check must come before State is read.
                return m_conn != null && m_conn.State == ConnectionState.Open;
            }
        }

        /// <summary>
        /// 最近一次失败的错误信息
        /// </summary>
        public string LastDBErrorInfo
        {
            get
            {
                return m_strLastError;
            }
        }

        /// <summary>
        /// 打开连接（已打开时直接返回 true）
        /// </summary>
        internal bool Open()
        {
            lock (m_lock)
            {
                // A second Open on a live connection does nothing and returns true.
                if (IsConnected)
                {
                    return true;
                }
                try
                {
                    m_conn = new SqliteConnection("Data Source=" + m_strFile + ";Version=3;Default Timeout=30;");
                    m_conn.Open();
                    return true;
                }
                catch (Exception ex)
                {
                    m_strLastError = ex.Message;
                    // A connection that failed to open is disposed and cleared, so IsConnected
                    // stays false and a later Open starts over.
                    if (m_conn != null)
                    {
                        m_conn.Dispose();
                        m_conn = null;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// 关闭连接；未提交的事务被回滚。可重复调用
        /// </summary>
        internal void Close()
        {
            lock (m_lock)
            {
                // A pending transaction is rolled back before the connection closes, so
                // uncommitted work is discarded; a rollback error is recorded, but closing still
                // continues.
                if (m_trans != null)
                {
                    try
                    {
                        m_trans.Rollback();
                    }
                    catch (Exception ex)
                    {
                        m_strLastError = ex.Message;
                    }
                    m_trans.Dispose();
                    m_trans = null;
                }
                if (m_conn != null)
                {
                    m_conn.Close();
                    m_conn.Dispose();
                    // Setting m_conn to null makes repeated Close calls do nothing and lets Open
                    // create a fresh connection.
                    m_conn = null;
                }
            }
        }

        /// <summary>
        /// 执行不返回数据的语句
        /// </summary>
        /// <param name="sql">SQL 语句（可多条）</param>
        /// <returns>是否成功</returns>
        public bool ExecuteSQL(string sql)
        {
            // This overload discards the affected-row count.
            int affected = 0;
            return ExecuteSQL(sql, ref affected);
        }

        /// <summary>
        /// 执行不返回数据的语句，并给出受影响的行数
        /// </summary>
        /// <param name="sql">SQL 语句（可多条）</param>
        /// <param name="affected">受影响的行数</param>
        /// <returns>是否成功</returns>
        internal bool ExecuteSQL(string sql, ref int affected)
        {
            return ExecuteNonQuery(sql, null, ref affected);
        }

        /// <summary>
        /// 执行查询，结果放入 ds（一条语句一张表）
        /// </summary>
        /// <param name="sql">查询语句</param>
        /// <param name="ds">结果集</param>
        /// <returns>是否成功</returns>
        public bool ExecuteSQL(string sql, ref DataSet ds)
        {
            // Runs without parameters through the parameterized query path below.
            return ExecuteSQL(sql, null, ref ds);
        }

        /// <summary>
        /// 执行带参数的查询，结果放入 ds（一条语句一张表）
        /// </summary>
        /// <param name="sql">查询语句，参数写作 @名称</param>
        /// <param name="paramList">参数列表（可为 null）</param>
        /// <param name="ds">结果集</param>
        /// <returns>是否成功</returns>
        internal bool ExecuteSQL(string sql, List<DBSPParamater> paramList, ref DataSet ds)
        {
            lock (m_lock)
            {
                // CheckConnected records the not-connected message itself, so this only needs to
                // return false.
                if (!CheckConnected())
                {
                    return false;
                }
                try
                {
                    DataSet result = new DataSet();
                    using (SqliteCommand cmd = CreateCommand(sql, paramList))
                    using (SqliteDataAdapter adapter = new SqliteDataAdapter(cmd))
                    {
                        // Fill adds one table per result set, so "SELECT 1; SELECT 2" produces two
                        // tables.
                        adapter.Fill(result);
                    }
                    // ds is swapped only after Fill succeeds, so a failed query leaves the
                    // caller's DataSet as it was.
                    ds = result;
                    return true;
                }
                catch (Exception ex)
                {
                    m_strLastError = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// 执行带参数的语句
        /// </summary>
        /// <param name="sql">SQL 语句，参数写作 @名称</param>
        /// <param name="isMustAffect">为 true 时没有行受影响也算失败（例如更新一条不存在的记录）</param>
        /// <param name="paramList">参数列表</param>
        /// <returns>是否成功</returns>
        public bool ExecuteSQL(string sql, bool isMustAffect, List<DBSPParamater> paramList)
        {
            int affected = 0;
            if (!ExecuteNonQuery(sql, paramList, ref affected))
            {
                return false;
            }
            // With isMustAffect, an UPDATE or DELETE whose WHERE clause matches nothing (affected
            // 0) becomes a failure whose message includes the SQL text.
            if (isMustAffect && affected == 0)
            {
                m_strLastError = "no row affected: " + sql;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 开始事务；之后的语句都在该事务内执行，直到 Commit 或 Rollback
        /// </summary>
        /// <returns>是否成功</returns>
        public bool BeginTransaction()
        {
            lock (m_lock)
            {
                if (!CheckConnected())
                {
                    return false;
                }
                // Only one transaction may be open at a time; a second BeginTransaction fails and
                // leaves the first in place.
                if (m_trans != null)
                {
                    m_strLastError = "transaction already started";
                    return false;
                }
                try
                {
                    m_trans = m_conn.BeginTransaction();
                    return true;
                }
                catch (Exception ex)
                {
                    m_strLastError = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// 提交事务
        /// </summary>
        /// <returns>是否成功</returns>
        public bool Commit()
        {
            return EndTransaction(true);
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        /// <returns>是否成功</returns>
        public bool Rollback()
        {
            return EndTransaction(false);
        }

        /// <summary>
        /// 结果集是否为空
        /// </summary>
        /// <param name="ds">结果集</param>
        /// <param name="isFirstTable">为 true 时只看第一张表是否有行，否则看所有表</param>
        /// <returns>为 null、没有表或（所看的）表中没有行时为 true</returns>
        public bool DataSetIsEmpty(DataSet ds, bool isFirstTable)
        {
            if (ds == null || ds.Tables.Count == 0)
            {
                return true;
            }
            // With tables of 0 and 3 rows, isFirstTable true gives true, while false gives false
            // because the loop finds the second table's rows.
            if (isFirstTable)
            {
                return ds.Tables[0].Rows.Count == 0;
            }
            foreach (DataTable table in ds.Tables)
            {
                if (table.Rows.Count > 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 记下错误信息
        /// </summary>
        internal void SetError(string error)
        {
            // Lets code outside this class put a message into LastDBErrorInfo.
            m_strLastError = error;
        }

        /// <summary>
        /// 执行不返回数据的语句（可带参数）
        /// </summary>
        private bool ExecuteNonQuery(string sql, List<DBSPParamater> paramList, ref int affected)
        {
            // Shared by every non-query overload. affected takes the count from ExecuteNonQuery,
            // for example 2 for an UPDATE matching two rows, and is left untouched on failure.
            lock (m_lock)
            {
                if (!CheckConnected())
                {
                    return false;
                }
                try
                {
                    using (SqliteCommand cmd = CreateCommand(sql, paramList))
                    {
                        affected = cmd.ExecuteNonQuery();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    m_strLastError = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// 结束事务
        /// </summary>
        private bool EndTransaction(bool isCommit)
        {
            lock (m_lock)
            {
                // Commit or Rollback without an open transaction fails with its own message.
                if (m_trans == null)
                {
                    m_strLastError = "no transaction";
                    return false;
                }
                try
                {
                    if (isCommit)
                    {
                        m_trans.Commit();
                    }
                    else
                    {
                        m_trans.Rollback();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    m_strLastError = ex.Message;
                    return false;
                }
                finally
                {
                    // The finally block clears m_trans even when Commit or Rollback throws, so
                    // later statements run outside any transaction and BeginTransaction can start
                    // a new one.
                    m_trans.Dispose();
                    m_trans = null;
                }
            }
        }

        /// <summary>
        /// 建立命令并加入参数，有事务时加入事务
        /// </summary>
        private SqliteCommand CreateCommand(string sql, List<DBSPParamater> paramList)
        {
            // m_conn is used directly; both callers reach this point only after CheckConnected,
            // while holding the lock.
            SqliteCommand cmd = m_conn.CreateCommand();
            cmd.CommandText = sql;
            // Enlisting each command in the open transaction makes its changes part of that
            // transaction, to be committed or rolled back with it.
            if (m_trans != null)
            {
                cmd.Transaction = m_trans;
            }
            if (paramList != null)
            {
                foreach (DBSPParamater para in paramList)
                {
                    // A null Value is sent as DBNull.Value, so a C# null becomes SQL NULL; each
                    // Name must match the @name spelling used in the SQL.
                    cmd.Parameters.Add(new SqliteParameter(para.Name, para.Value ?? DBNull.Value));
                }
            }
            return cmd;
        }

        /// <summary>
        /// 未连接时记下错误
        /// </summary>
        private bool CheckConnected()
        {
            if (IsConnected)
            {
                return true;
            }
            // The file path is included to show which database was not connected.
            m_strLastError = "database not connected: " + m_strFile;
            return false;
        }
    }
}
