/*
 * Opens a SQLite database file that sits in Resources\Data under the folder given by
 * Utilities.GetDllPath, and builds that file from its SQL script the first time it is opened.
 * CreateDB constructs a handle and calls OpenDataBase. A failure there is logged rather than
 * thrown, so callers still have to check later results. OpenDataBase remembers whether the file
 * existed before opening it. For a new file it runs CreateFromScript in one transaction, and if
 * the script fails it closes the connection and deletes the file. The Execute overloads pass
 * statements to DBAccess_Sqlite and turn a failure into null or false, leaving the message in
 * dbobj.LastDBErrorInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using CZStudio.CommonLibrary.DataBaseService;

namespace FSCommon.DB
{
    /// <summary>
    /// 本地数据库（SQLite）句柄：文件为 &lt;插件目录&gt;\Resources\Data\localdb.db，
    /// 文件不存在时由同目录的 localdb.sql（表结构和初始数据）建立
    /// </summary>
    public class DBHandler
    {
        /// <summary>
        /// 数据库文件名
        /// </summary>
        private const string con_dbfile = "localdb.db";

        /// <summary>
        /// 建库脚本文件名
        /// </summary>
        private const string con_dbscript = "localdb.sql";

        /// <summary>
        /// 数据库访问对象
        /// </summary>
        private readonly DBAccess_Sqlite m_dbobj;

        /// <summary>
        /// 指向本地数据库文件的句柄（尚未打开，调用 OpenDataBase 打开）
        /// </summary>
        protected DBHandler()
        {
            // The data path is fixed here. OpenDataBase works out the same path again through
            // GetDataFile, so both places must keep using con_dbfile.
            m_dbobj = new DBAccess_Sqlite(GetDataFile(con_dbfile));
        }

        /// <summary>
        /// 数据库访问对象
        /// </summary>
        public DBAccess_Sqlite dbobj
        {
            get
            {
                return m_dbobj;
            }
        }

        /// <summary>
        /// 打开并返回本地数据库；打开失败时返回的句柄未连接，错误在 dbobj.LastDBErrorInfo
        /// </summary>
        public static DBHandler CreateDB()
        {
            DBHandler db = new DBHandler();
            if (!db.OpenDataBase())
            {
                // The message is wrapped in an Exception that is never thrown, so its StackTrace
                // is null and the log entry shows only the time, type and message.
                ErrorLogHandler.LogException(new Exception(db.dbobj.LastDBErrorInfo));
            }
            return db;
        }

        /// <summary>
        /// 打开数据库；文件不存在时先用建库脚本建立
        /// </summary>
        /// <returns>是否成功</returns>
        public bool OpenDataBase()
        {
            string file = GetDataFile(con_dbfile);
            // Existence is checked before Open, so isNew reflects the state before this call and
            // is the only record that the script still has to run.
            bool isNew = !File.Exists(file);
            if (isNew)
            {
                // Creates the Resources\Data folder for a first open. Directory.CreateDirectory
                // does nothing when the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(file));
            }
            if (!m_dbobj.Open())
            {
                return false;
            }
            if (!isNew)
            {
                return true;
            }
            // An existing file is used as it is; the script runs only for a file that was missing
            // before Open.
            if (CreateFromScript())
            {
                return true;
            }
            // 建库失败时不留下不完整的文件，下次打开重新建立
            m_dbobj.Close();
            // The connection is closed first so the file is not held open. If deleting it fails,
            // the error is only logged, and the next OpenDataBase treats the file as existing and
            // does not run the script.
            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                ErrorLogHandler.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// 关闭数据库，可重复调用
        /// </summary>
        public void CloseDatabase()
        {
            m_dbobj.Close();
        }

        /// <summary>
        /// 执行查询
        /// </summary>
        /// <param name="sql">查询语句</param>
        /// <returns>结果集；失败时为 null，错误在 dbobj.LastDBErrorInfo</returns>
        public DataSet Execute(string sql)
        {
            DataSet ds = null;
            // ds is filled through the ref parameter. A failed statement gives null, not an empty
            // DataSet, so callers test for null before reading Tables.
            if (!m_dbobj.ExecuteSQL(sql, ref ds))
            {
                return null;
            }
            return ds;
        }

        /// <summary>
        /// 执行查询（同Execute）
        /// </summary>
        public DataSet ExecuteQuery(string sql)
        {
            return Execute(sql);
        }

        /// <summary>
        /// 执行查询（同Execute）
        /// </summary>
        public DataSet ExecuteSqlQuery(string sql)
        {
            return Execute(sql);
        }

        /// <summary>
        /// 执行带参数的查询
        /// </summary>
        /// <param name="sql">查询语句，参数写作 @名称</param>
        /// <param name="paramList">参数列表</param>
        /// <returns>结果集；失败时为 null，错误在 dbobj.LastDBErrorInfo</returns>
        public DataSet Execute(string sql, List<DBSPParamater> paramList)
        {
            DataSet ds = null;
            // Parameters are bound by name, so each @name in sql needs a DBSPParamater with the
            // same Name.
            if (!m_dbobj.ExecuteSQL(sql, paramList, ref ds))
            {
                return null;
            }
            return ds;
        }

        /// <summary>
        /// 执行不返回数据的语句
        /// </summary>
        /// <param name="sql">SQL 语句</param>
        /// <param name="affected">受影响的行数</param>
        /// <returns>是否成功；失败时错误在 dbobj.LastDBErrorInfo</returns>
        public bool Execute(string sql, ref int affected)
        {
            // Returns the library's result directly; nothing is logged here on failure.
            return m_dbobj.ExecuteSQL(sql, ref affected);
        }

        /// <summary>
        /// 在一个事务内执行建库脚本
        /// </summary>
        private bool CreateFromScript()
        {
            string script = GetDataFile(con_dbscript);
            if (!File.Exists(script))
            {
                m_dbobj.SetError("database script not found: " + script);
                return false;
            }
            // The whole script is read as UTF-8 and sent in a single ExecuteSQL call inside the
            // transaction, which is rolled back on failure.
            string sql = File.ReadAllText(script, Encoding.UTF8);
            if (!m_dbobj.BeginTransaction())
            {
                return false;
            }
            if (!m_dbobj.ExecuteSQL(sql))
            {
                // The error is saved before Rollback and set again after it, so LastDBErrorInfo
                // reports the script's failure rather than anything left by the rollback.
                string error = m_dbobj.LastDBErrorInfo;
                m_dbobj.Rollback();
                m_dbobj.SetError(error);
                return false;
            }
            // A failed commit also returns false, and OpenDataBase then deletes the new file.
            return m_dbobj.Commit();
        }

        /// <summary>
        /// 插件目录下 Resources\Data 中的文件
        /// </summary>
        private static string GetDataFile(string name)
        {
            return Path.Combine(Utilities.GetDllPath(), "Resources", "Data", name);
        }
    }
}
