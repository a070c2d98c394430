/*
 * Maps message keys to Chinese or English text from two fixed dictionaries. The language comes
 * from AppInstance.IsEnglish unless the caller names one. A key missing from the chosen table
 * comes back unchanged, so a misspelt key shows as itself instead of failing. Language gives the
 * matching column name of BASE_DATADIC for queries.
 */
using System.Collections.Generic;

namespace FSCommon
{
    /// <summary>
    /// 多语言资源：按键取提示文字，默认中文
    /// </summary>
    public static class Internationalize
    {
        /// <summary>
        /// 中文文字
        /// </summary>
        private static readonly Dictionary<string, string> zhCN = new Dictionary<string, string>
        {
            { "ERR_SAVEDATA_FAIL", "保存数据失败！" },
            { "ERR_MUSTINPUTNUM", "必须输入数字！" },
            { "ERR_NOTPRODUCT", "请先为设备选择产品！" },
            { "ERR_NOTSELPROJ", "请先选择项目！" },
            { "ERR_FILEUPLOAD_FAIL", "文件上传失败！" },
            { "DIA_FILEUPLOAD_COMPLETE", "文件上传完成！" },
            { "DATA_LOADPOINT", "荷载点" },
            { "DATA_VIBRATION", "振动：" },
            { "DATA_D_EMBEDDED", "预埋件" },
            { "ERR_MUSTDESIGNHEIGHT", "必须设置设计标高！" },
            { "ERR_NOTFRAME", "未找到轴网图框！" },
            { "ERR_GETSELBLOCK_FAIL", "获取所选图块失败！" },
            { "ERR_NOTVALID", "：无效的对象，未能更新" },
            { "ERR_BINTYPENOTMATCH", "圆仓与方仓不能同时选择！" },
            { "ERR_NODEIGNHEIGHTORNOFLOOR", "未设置设计标高或楼层！" },
            { "ERR_VIRTUALNOTCHANGEINVERTED", "平面图中的设备不能修改倒预埋件属性！" },
            { "ERR_ONLYONEFLOORCHANGE", "只能修改一层轴网的挑高，挑高不能为负，且层高和楼层必须已设置！" },
            { "ERR_DWG_IMPORTFAIL", "图纸导入失败！" },
            { "ERR_NOTSUBJECTSNO", "产品未设置科目编号！" },
            { "ERR_NOTGETDATA", "未取得数据！" },
            { "文字内容", "文字内容：" },
            { "图块文件无结果", "图块文件无结果：" }
        };

        /// <summary>
        /// 英文文字
        /// </summary>
        private static readonly Dictionary<string, string> enUS = new Dictionary<string, string>
        {
            { "ERR_SAVEDATA_FAIL", "Failed to save the data!" },
            { "ERR_MUSTINPUTNUM", "A number is required!" },
            { "ERR_NOTPRODUCT", "Select a product for the device first!" },
            { "ERR_NOTSELPROJ", "Select a project first!" },
            { "ERR_FILEUPLOAD_FAIL", "File upload failed!" },
            { "DIA_FILEUPLOAD_COMPLETE", "File upload complete!" },
            { "DATA_LOADPOINT", "Load points" },
            { "DATA_VIBRATION", "Vibration" },
            { "DATA_D_EMBEDDED", "Embedded parts" },
            { "ERR_MUSTDESIGNHEIGHT", "The design height must be set!" },
            { "ERR_NOTFRAME", "No grid frame found!" },
            { "ERR_GETSELBLOCK_FAIL", "Failed to get the selected block!" },
            { "ERR_NOTVALID", ": not a valid object, not updated" },
            { "ERR_BINTYPENOTMATCH", "Round and square bins cannot be selected together!" },
            { "ERR_NODEIGNHEIGHTORNOFLOOR", "The design height or floor is not set!" },
            { "ERR_VIRTUALNOTCHANGEINVERTED", "Devices in the plan view cannot change the inverted embed setting!" },
            { "ERR_ONLYONEFLOORCHANGE", "Only the first-floor grid can change its pick height; it must not be negative, and the floor height and floor must be set!" },
            { "ERR_DWG_IMPORTFAIL", "Failed to import the drawing!" },
            { "ERR_NOTSUBJECTSNO", "The product has no subject number!" },
            { "ERR_NOTGETDATA", "No data found!" },
            { "文字内容", "Text: " },
            { "图块文件无结果", "Block file not found: " }
        };

        /// <summary>
        /// 按当前界面语言取文字；没有该键时返回键本身
        /// </summary>
        public static string GetResourceString(string key)
        {
            // IsEnglish is read on each call, so a language switch takes effect on the next
            // lookup.
            return GetResourceString(key, AppInstance.IsEnglish ? emLanguage.English : emLanguage.Chinese);
        }

        /// <summary>
        /// 按指定语言取文字；没有该键时返回键本身
        /// </summary>
        public static string GetResourceString(string key, emLanguage language)
        {
            // A null key returns null before TryGetValue is reached, because a Dictionary lookup
            // with a null key throws ArgumentNullException.
            if (key == null)
            {
                return null;
            }
            // Every language other than English uses the Chinese table. Each key needs an entry in
            // both tables; a key added only to zhCN shows in English as the key itself.
            Dictionary<string, string> texts = language == emLanguage.English ? enUS : zhCN;
            string text;
            if (texts.TryGetValue(key, out text))
            {
                return text;
            }
            // Example: with emLanguage.English, "ERR_NOTFRAME" gives "No grid frame found!", while
            // an unknown key "ABC" comes back as "ABC".
            return key;
        }

        /// <summary>
        /// 当前界面语言对应的数据列名：中文为ZH_CN，英文为EN_US
        /// </summary>
        public static string Language()
        {
            // GetCodePolicyName joins this value into SQL as a column name, so it has to stay one
            // of these two fixed names.
            return AppInstance.IsEnglish ? "EN_US" : "ZH_CN";
        }
    }
}
