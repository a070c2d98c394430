// Stand-in for the remote Oracle catalogue server: a query sent to it, in the Oracle SQL that the sync uses.
using System;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace OracleServer
{
    /// <summary>
    /// A query on the server. The Oracle parts of the sync's SQL are answered as Oracle would:
    /// SYSTIMESTAMP is the server's time, "from dual" selects one row, and
    /// TO_TIMESTAMP[_TZ]('yyyy-MM-dd HH:mm:ss','YYYY-MM-DD HH24:MI:SS') compares with the TIME_STAMP
    /// columns, which the server file holds as text of that form. Everything else is SQLite.
    /// </summary>
    public class OracleCommand
    {
        private readonly string sql;
        private readonly OracleConnection connection;

        /// <summary>A query on an open connection.</summary>
        public OracleCommand(string sql, OracleConnection connection)
        {
            this.sql = sql;
            this.connection = connection;
        }

        /// <summary>Runs the query and reads its rows.</summary>
        public IDataReader ExecuteReader()
        {
            if (connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            SqliteCommand command = connection.Link.CreateCommand();
            command.CommandText = Translate(sql);
            return command.ExecuteReader();
        }

        /// <summary>The query in SQLite.</summary>
        private static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\bTO_TIMESTAMP(_TZ)?\(\s*('[^']*')\s*,\s*'YYYY-MM-DD HH24:MI:SS'\s*\)", "$2", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bSYSTIMESTAMP\b", "'" + Server.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff") + "'", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\s+from\s+dual\b", "", RegexOptions.IgnoreCase);
        }
    }
}
