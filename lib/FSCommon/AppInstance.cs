/*
 * Process-wide state for the plug-in: the shared local database handle, an exit flag, and
 * properties backed by settings. Every property reads settings.json under the DLL folder through
 * GetSetting, which parses the file once and keeps the JObject for later calls. A missing or
 * unparsable file yields null, and the file is tried again on the next read.
 */
using System;
using System.IO;
using FSCommon.DB;
using Newtonsoft.Json.Linq;

namespace FSCommon
{
    /// <summary>
    /// 插件运行期的全局对象：本地数据库、退出标志、语言和服务地址
    /// （服务地址读自 &lt;插件目录&gt;\Resources\Config\settings.json）
    /// </summary>
    public static class AppInstance
    {
        /// <summary>
        /// 设置文件内容（首次读取后缓存）
        /// </summary>
        private static JObject m_settings = null;

        /// <summary>
        /// 本地数据库（插件启动时 localdb = DBHandler.CreateDB()）
        /// </summary>
        public static DBHandler localdb = null;

        /// <summary>
        /// AutoCAD 正在退出（此后数据库事件不再处理）
        /// </summary>
        public static bool IsExit = false;

        /// <summary>
        /// 是否英文界面（设置项 IsEnglish，缺省为中文）
        /// </summary>
        public static bool IsEnglish
        {
            get
            {
                bool isEnglish;
                // A missing key gives null and fails the parse, so the default is false; a JSON
                // boolean true comes back as the text "True", which parses.
                return bool.TryParse(GetSetting("IsEnglish"), out isEnglish) && isEnglish;
            }
        }

        /// <summary>
        /// 通用数据保存服务地址
        /// </summary>
        public static string SaveDataUrl
        {
            get
            {
                return GetSetting("SaveDataUrl");
            }
        }

        /// <summary>
        /// 通用数据查询服务地址
        /// </summary>
        public static string SearchDataUrl
        {
            get
            {
                return GetSetting("SearchDataUrl");
            }
        }

        /// <summary>
        /// 图样保存服务地址
        /// </summary>
        public static string SaveImgUrl
        {
            get
            {
                return GetSetting("SaveImgUrl");
            }
        }

        /// <summary>
        /// 上传文件登记服务地址
        /// </summary>
        public static string SaveDetailFileInfoUrl
        {
            get
            {
                return GetSetting("SaveDetailFileInfoUrl");
            }
        }

        /// <summary>
        /// 阿里云OSS服务地址
        /// </summary>
        public static string OssEndpoint
        {
            get
            {
                return GetSetting("OssEndpoint");
            }
        }

        /// <summary>
        /// 关闭本地数据库，可重复调用
        /// </summary>
        public static void CloseDatabase()
        {
            // The null check lets this run before the database is created; the field itself is not
            // cleared.
            if (localdb != null)
            {
                localdb.CloseDatabase();
            }
        }

        /// <summary>
        /// 读设置文件中的一项；文件或该项不存在时为 null
        /// </summary>
        private static string GetSetting(string key)
        {
            if (m_settings == null)
            {
                // Nothing is cached until a parse succeeds, so a file added later is still picked
                // up.
                string file = Path.Combine(Utilities.GetDllPath(), "Resources", "Config", "settings.json");
                if (!File.Exists(file))
                {
                    return null;
                }
                try
                {
                    m_settings = JObject.Parse(File.ReadAllText(file));
                }
                catch (Exception ex)
                {
                    // The failure is logged on every read that hits it, since m_settings stays
                    // null.
                    ErrorLogHandler.LogException(ex);
                    return null;
                }
            }
            JToken value = m_settings[key];
            // ToString gives a string value without quotes, while an object or array value comes
            // back as its JSON text.
            return value == null ? null : value.ToString();
        }
    }
}
