// Stand-in for the remote Oracle catalogue server: where its data lies (a local SQLite file) and its clock.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace OracleServer
{
    /// <summary>
    /// The server. Its data is the SQLite file named by the setting OracleServerFile in
    /// Resources/Config/settings.json (a path relative to the folder of this DLL, which is the plug-in's folder);
    /// Resources/Data/oracleserver.sql there holds the schema to create it from. Without the file the server
    /// cannot be reached.
    /// </summary>
    public static class Server
    {
        /// <summary>The server's data file; null when the setting is missing.</summary>
        public static string DataFile
        {
            get
            {
                string folder = Path.GetDirectoryName(typeof(Server).Assembly.Location);
                string settings = Path.Combine(folder, "Resources", "Config", "settings.json");
                if (!File.Exists(settings))
                {
                    return null;
                }
                JToken file = JObject.Parse(File.ReadAllText(settings))["OracleServerFile"];
                return file == null ? null : Path.Combine(folder, (string)file);
            }
        }

        /// <summary>How far the server's clock is ahead of this machine's (a remote server keeps its own time).</summary>
        public static TimeSpan ClockOffset { get; set; }

        /// <summary>The server's time, what SYSTIMESTAMP answers.</summary>
        public static DateTime Now
        {
            get
            {
                return DateTime.Now + ClockOffset;
            }
        }
    }
}
