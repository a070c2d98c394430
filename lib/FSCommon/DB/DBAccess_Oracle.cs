/*
 * Wraps one Oracle connection for queries: Open and Close manage the connection, and ExecuteSQL
 * copies a whole result into a new single-table DataSet. Failures return false rather than
 * throwing, and the message is kept in LastDBErrorInfo. One named column can be read as raw bytes
 * through ReadLob, in chunks of con_lobchunk bytes.
 */
using System;
using System.Data;
using OracleServer;

namespace FSCommon.DB
{
    /// <summary>
    /// 远程目录数据库（Oracle）访问对象（DBHandler_Oracle.dbobj）：一个连接和最近一次错误信息
    /// </summary>
    public class DBAccess_Oracle
    {
        /// <summary>
        /// 大字段分块读取的块大小
        /// </summary>
        private const int con_lobchunk = 65536;

        /// <summary>
        /// 数据库连接
        /// </summary>
        private readonly OracleConnection m_conn = new OracleConnection();

        /// <summary>
        /// 最近一次错误信息
        /// </summary>
        private string m_strLastError = string.Empty;

        /// <summary>
        /// 是否已连接
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return m_conn.State == ConnectionState.Open;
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
            try
            {
                m_conn.Open();
                return true;
            }
            catch (Exception ex)
            {
                // The exception text is kept for LastDBErrorInfo; the caller only sees false.
                m_strLastError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 关闭连接，可重复调用
        /// </summary>
        internal void Close()
        {
            m_conn.Close();
        }

        /// <summary>
        /// 执行查询，结果放入 ds 的第一张表
        /// </summary>
        /// <param name="sql">查询语句</param>
        /// <param name="ds">结果集</param>
        /// <param name="lobColumn">大字段（BLOB）列名，该列整块读为 byte[]；没有时为 null</param>
        /// <returns>是否成功</returns>
        public bool ExecuteSQL(string sql, ref DataSet ds, string lobColumn)
        {
            // A connection that is not open fails at once with its own message, and no command is
            // created.
            if (!IsConnected)
            {
                m_strLastError = "database not connected";
                return false;
            }
            try
            {
                DataTable table = new DataTable();
                using (IDataReader reader = new OracleCommand(sql, m_conn).ExecuteReader())
                {
                    // lob stays -1 when lobColumn is null or matches no column name, and then
                    // every column is read with GetValue.
                    int lob = -1;
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        if (string.Equals(reader.GetName(i), lobColumn, StringComparison.OrdinalIgnoreCase))
                        {
                            lob = i;
                        }
                        // Columns are typed object so that any provider value fits, except the
                        // large-object column, which holds byte[].
                        table.Columns.Add(reader.GetName(i), i == lob ? typeof(byte[]) : typeof(object));
                    }
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // Null cells are stored as DBNull.Value and never reach ReadLob or
                            // GetValue.
                            if (reader.IsDBNull(i))
                            {
                                values[i] = DBNull.Value;
                            }
                            else
                            {
                                values[i] = i == lob ? ReadLob(reader, i) : reader.GetValue(i);
                            }
                        }
                        table.Rows.Add(values);
                    }
                }
                DataSet result = new DataSet();
                result.Tables.Add(table);
                // ds is replaced only after the whole read succeeds, so on failure the caller
                // keeps its previous DataSet.
                ds = result;
                return true;
            }
            catch (Exception ex)
            {
                m_strLastError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 分块读出一个大字段的全部内容
        /// </summary>
        private static byte[] ReadLob(IDataReader reader, int column)
        {
            // With a null buffer, GetBytes returns the total length of the field without copying
            // anything.
            long length = reader.GetBytes(column, 0, null, 0, 0);
            byte[] data = new byte[length];
            long offset = 0;
            while (offset < length)
            {
                // Each pass copies at most con_lobchunk bytes at the current offset; a 150000-byte
                // field is read as 65536, then 65536, then 18928 bytes.
                offset += reader.GetBytes(column, offset, data, (int)offset, (int)Math.Min(con_lobchunk, length - offset));
            }
            return data;
        }
    }
}
