/*
 * Builds the path of the notation table CSV under the plugin DLL's folder; the file itself is not
 * checked or opened.
 */
using System.IO;

namespace ZenleVio
{
    /// <summary>
    /// 随插件发布的数据表文件
    /// </summary>
    public static class DBTable
    {
        /// <summary>
        /// 图例注释表（列GROUP_NAME为带倒预埋注释的图例分组）：插件目录下Resources\Data\NotationTable.csv
        /// </summary>
        public static string NotationTable
        {
            get { return Path.Combine(FSCommon.Utilities.GetDllPath(), "Resources", "Data", "NotationTable.csv"); }
        }
    }
}
