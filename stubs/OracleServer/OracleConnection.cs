// Stand-in for the remote Oracle catalogue server: a connection to it (a connection to its SQLite file).
using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace OracleServer
{
    /// <summary>
    /// A connection to the server. Open fails when the server's data file is missing.
    /// </summary>
    public class OracleConnection
    {
        /// <summary>The open link to the server's data; null while closed.</summary>
        internal SqliteConnection Link { get; private set; }

        /// <summary>Open or Closed.</summary>
        public ConnectionState State
        {
            get
            {
                return Link == null ? ConnectionState.Closed : ConnectionState.Open;
            }
        }

        /// <summary>Connects to the server.</summary>
        public void Open()
        {
            if (Link != null)
            {
                return;
            }
            string file = Server.DataFile;
            if (file == null || !File.Exists(file))
            {
                throw new InvalidOperationException("The Oracle server cannot be reached: no server file " + file);
            }
            SqliteConnection link = new SqliteConnection("Data Source=" + file + ";Version=3;FailIfMissing=True;");
            link.Open();
            Link = link;
        }

        /// <summary>Disconnects; may be called again.</summary>
        public void Close()
        {
            if (Link != null)
            {
                Link.Dispose();
                Link = null;
            }
        }
    }
}
