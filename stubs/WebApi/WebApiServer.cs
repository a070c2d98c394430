// Stand-in for the maker's web service that the plug-in calls at SaveDataUrl, SearchDataUrl, SaveImgUrl and SaveDetailFileInfoUrl (settings.json): it keeps the posted rows and answers searches from them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebApi
{
    /// <summary>
    /// The web service on one address (a prefix such as http://127.0.0.1:18080/), answering by the last segment of the path:
    /// <list type="bullet">
    /// <item>save: body [{table_name, record_status (insert, update or delete), data_json:[{column:value}]}]</item>
    /// <item>search: form fields table_name, orderByFieldName, filter (an SQL condition) and is_permis; replies {status, message, rows:[{column:value}]}</item>
    /// <item>saveimg: body {column:value}, one base_drawing row</item>
    /// <item>savefileinfo: body {project_id, process_nos, filePath, fileLen, catalogNo, duration}, added as a row of table detail_file_info</item>
    /// </list>
    /// Every reply is {status:"200", message} on success, else another status and the reason. Values are kept as text.
    /// A row's key is its first column that has a value (the row classes put their id first): a saved row is merged into
    /// the stored row with the same key or added, a deleted row removes the stored rows whose key column has that value.
    /// There is one user, who may see every row, so is_permis changes nothing.
    /// </summary>
    public class WebApiServer
    {
        /// <summary>Table that holds the registered upload files.</summary>
        public const string FileInfoTable = "detail_file_info";

        private readonly object m_lock = new object();
        private readonly Dictionary<string, List<JObject>> m_tables = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly string m_file;
        private HttpListener m_listener;
        private Thread m_thread;

        /// <summary>A service that keeps its rows in memory only.</summary>
        public WebApiServer()
            : this(null)
        {
        }

        /// <summary>A service that keeps its rows in folder/webapi.json, reading what is there; in memory only when folder is null.</summary>
        public WebApiServer(string folder)
        {
            if (folder == null)
            {
                return;
            }
            Directory.CreateDirectory(folder);
            m_file = Path.Combine(folder, "webapi.json");
            if (File.Exists(m_file))
            {
                JObject stored = JObject.Parse(File.ReadAllText(m_file, Encoding.UTF8));
                foreach (JProperty table in stored.Properties())
                {
                    m_tables[table.Name] = table.Value.Children<JObject>().ToList();
                }
            }
        }

        /// <summary>Starts answering on the prefix (for example http://127.0.0.1:18080/).</summary>
        public void Start(string prefix)
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            m_listener.Start();
            HttpListener listener = m_listener;
            m_thread = new Thread(() => Listen(listener)) { IsBackground = true, Name = "WebApi" };
            m_thread.Start();
        }

        /// <summary>Stops answering and frees the address.</summary>
        public void Stop()
        {
            if (m_listener == null)
            {
                return;
            }
            m_listener.Close();
            m_thread.Join();
            m_listener = null;
            m_thread = null;
        }

        /// <summary>The rows stored in a table, column to value.</summary>
        public List<Dictionary<string, string>> GetRows(string tableName)
        {
            lock (m_lock)
            {
                return Table(tableName).Select(row => row.Properties().ToDictionary(p => p.Name, p => (string)p.Value)).ToList();
            }
        }

        private void Listen(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed by Stop
                }
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string name = context.Request.Url.AbsolutePath.TrimEnd('/');
            name = name.Substring(name.LastIndexOf('/') + 1).ToLowerInvariant();
            JObject reply;
            try
            {
                lock (m_lock)
                {
                    switch (name)
                    {
                        case "save":
                            reply = Save(JArray.Parse(body));
                            break;
                        case "search":
                            reply = Search(ParseForm(body));
                            break;
                        case "saveimg":
                            Store("base_drawing", "insert", JObject.Parse(body));
                            reply = Reply("200", "OK");
                            break;
                        case "savefileinfo":
                            Table(FileInfoTable).Add(AsText(JObject.Parse(body)));
                            reply = Reply("200", "OK");
                            break;
                        default:
                            context.Response.StatusCode = 404;
                            reply = Reply("404", "no service " + name);
                            break;
                    }
                    if (reply.Value<string>("status") == "200" && name != "search")
                    {
                        Keep();
                    }
                }
            }
            catch (Exception ex)
            {
                reply = Reply("500", ex.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JObject Save(JArray models)
        {
            foreach (JObject model in models.Children<JObject>())
            {
                string tableName = (string)model["table_name"];
                string status = ((string)model["record_status"] ?? string.Empty).ToLowerInvariant();
                if (string.IsNullOrEmpty(tableName) || (status != "insert" && status != "update" && status != "delete"))
                {
                    return Reply("500", "table_name and record_status (insert, update, delete) are required");
                }
                JToken rows = model["data_json"];
                if (rows == null)
                {
                    continue;
                }
                foreach (JObject row in rows.Children<JObject>())
                {
                    Store(tableName, status, row);
                }
            }
            return Reply("200", "OK");
        }

        private void Store(string tableName, string status, JObject posted)
        {
            JObject row = AsText(posted);
            JProperty key = row.Properties().FirstOrDefault(p => p.Value.Type != JTokenType.Null);
            if (key == null)
            {
                return;
            }
            List<JObject> table = Table(tableName);
            List<JObject> same = table.Where(r => (string)r.GetValue(key.Name, StringComparison.OrdinalIgnoreCase) == (string)key.Value).ToList();
            if (status == "delete")
            {
                table.RemoveAll(same.Contains);
            }
            else if (same.Count > 0)
            {
                foreach (JObject stored in same)
                {
                    foreach (JProperty column in row.Properties().Where(p => p.Value.Type != JTokenType.Null))
                    {
                        JProperty old = stored.Properties().FirstOrDefault(p => string.Equals(p.Name, column.Name, StringComparison.OrdinalIgnoreCase));
                        if (old != null)
                        {
                            old.Value = column.Value;
                        }
                        else
                        {
                            stored.Add(column.Name, column.Value);
                        }
                    }
                }
            }
            else
            {
                table.Add(row);
            }
        }

        private JObject Search(Dictionary<string, string> form)
        {
            string tableName;
            if (!form.TryGetValue("table_name", out tableName) || string.IsNullOrEmpty(tableName))
            {
                return Reply("500", "table_name is required");
            }
            string filter;
            string orderBy;
            form.TryGetValue("filter", out filter);
            form.TryGetValue("orderByFieldName", out orderBy);

            DataTable data = new DataTable(tableName) { CaseSensitive = true };
            List<JObject> stored = Table(tableName);
            foreach (JObject row in stored)
            {
                foreach (JProperty column in row.Properties())
                {
                    if (!data.Columns.Contains(column.Name))
                    {
                        data.Columns.Add(column.Name, typeof(string));
                    }
                }
            }
            foreach (JObject row in stored)
            {
                DataRow dataRow = data.NewRow();
                foreach (JProperty column in row.Properties())
                {
                    dataRow[column.Name] = column.Value.Type == JTokenType.Null ? (object)DBNull.Value : (string)column.Value;
                }
                data.Rows.Add(dataRow);
            }
            DataTable found = data.Clone();
            if (stored.Count > 0)
            {
                foreach (DataRow row in data.Select(filter, orderBy))
                {
                    found.ImportRow(row);
                }
            }
            JObject reply = Reply("200", "OK");
            reply["rows"] = JArray.FromObject(found);
            return reply;
        }

        /// <summary>The row with every value as text (numbers in invariant form, arrays and objects as JSON).</summary>
        private static JObject AsText(JObject posted)
        {
            JObject row = new JObject();
            foreach (JProperty column in posted.Properties())
            {
                JValue value = column.Value as JValue;
                if (value == null)
                {
                    row.Add(column.Name, column.Value.ToString(Formatting.None));
                }
                else
                {
                    row.Add(column.Name, value.Value == null ? JValue.CreateNull() : new JValue(Convert.ToString(value.Value, CultureInfo.InvariantCulture)));
                }
            }
            return row;
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string pair in body.Split('&'))
            {
                int at = pair.IndexOf('=');
                if (at <= 0)
                {
                    continue;
                }
                form[WebUtility.UrlDecode(pair.Substring(0, at))] = WebUtility.UrlDecode(pair.Substring(at + 1));
            }
            return form;
        }

        private List<JObject> Table(string tableName)
        {
            List<JObject> table;
            if (!m_tables.TryGetValue(tableName, out table))
            {
                table = new List<JObject>();
                m_tables[tableName] = table;
            }
            return table;
        }

        private void Keep()
        {
            if (m_file == null)
            {
                return;
            }
            JObject stored = new JObject();
            foreach (KeyValuePair<string, List<JObject>> table in m_tables)
            {
                stored[table.Key] = new JArray(table.Value);
            }
            File.WriteAllText(m_file, stored.ToString(Formatting.Indented), Encoding.UTF8);
        }

        private static JObject Reply(string status, string message)
        {
            return new JObject { ["status"] = status, ["message"] = message };
        }
    }
}
