/*
 * Shared constants; the drawing cache root is computed once, when the type is initialized.
 */
using System;
using System.IO;

namespace FSCommon
{
    /// <summary>
    /// 公共常量
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// 图块文件的本地缓存根目录（用户本地应用数据目录下，无则用临时目录），末尾带目录分隔符
        /// </summary>
        public static readonly string con_cadrootpath = CadRootPath();

        /// <summary>
        /// 自定义菜单组（局部CUI）名称
        /// </summary>
        public const string con_menugroup_name = "MyCustom";

        /// <summary>
        /// 自定义下拉菜单的ID
        /// </summary>
        public const string con_menu_id = "ID_MyCustomPop";

        private static string CadRootPath()
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // An empty local application data path falls back to the temp folder.
            if (string.IsNullOrEmpty(root))
            {
                root = Path.GetTempPath();
            }
            // The result is <root>\ZenleVio\Drawings\ with a trailing separator, so a file name
            // can be appended by plain concatenation.
            return Path.Combine(Path.Combine(root, "ZenleVio"), "Drawings") + Path.DirectorySeparatorChar;
        }
    }
}
