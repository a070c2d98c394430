/*
 * Loads the application configuration from a JSON file under the assembly's Resources\Config
 * folder, caches it in a static field, and defines the object graph that the JSON maps onto.
 * ConfigHelper.Config reads and deserializes the file on first access, and GetLineType then looks
 * up a line type by name within the cached settings. ConfigItem.ToJson turns the graph back into
 * JSON through the same JsonHelper.
 */
using CZStudio.CommonLibrary.GeneralLibrary.Serializer;
using FSCommon;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenleVio
{
    public class ConfigHelper
    {
        /// <summary>
        /// Stays null until a deserialization succeeds, and is then shared by every caller for the
        /// life of the process.
        /// </summary>
        private static ConfigItem _Config = null;
        /// <summary>
        /// 系统配置
        /// </summary>
        public static ConfigItem Config
        {
            get
            {
                if (_Config == null)
                {
                    var dllpath = Utilities.GetDllPath();
                    var path = dllpath + "Resources\\Config\\bar.dat";
                    // A missing or empty file returns null without caching anything, so each later
                    // access checks the disk again.
                    if (!System.IO.File.Exists(path))
                    {
                        return null;
                    }
                    var json = Utilities.ReadFile(path);
                    if (String.IsNullOrEmpty(json))
                    {
                        return null;
                    }
                    // If DeSerialize yields null, the field stays null and the next access
                    // re-reads the file.
                    _Config = (ConfigItem)JsonHelper.DeSerialize(json, typeof(ConfigItem));
                }
                return _Config;
            }
        }

        /// <summary>
        /// 依据名称获取线型数据
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static LineType GetLineType(string name)
        {
            var config = Config;
            // A null at any level of the Config, Settings or LineTypes chain yields null instead
            // of throwing.
            if (config == null || config.Settings == null)
            {
                return null;
            }
            if (config.Settings.LineTypes == null || config.Settings.LineTypes.Count == 0)
            {
                return null;
            }
            // Uses exact, case-sensitive string equality. If two entries share a name, such as two
            // named "Dash", the first in list order is returned.
            var list = config.Settings.LineTypes.Where(a => a.Name == name);
            if (list == null || list.Count() == 0)
            {
                return null;
            }
            return list.First();
        }
    }
    /// <summary>
    /// 配置类
    /// </summary>
    public class ConfigItem
    {
        public string name { get; set; }
        /// <summary>
        /// 配置项
        /// </summary>
        public Setting Settings { get; set; }
        /// <summary>
        /// 工具栏
        /// </summary>
        public List<ToolbarCfg> Toolbars { get; set; }
        /// <summary>
        /// 菜单栏
        /// </summary>
        public List<MenuCfg> Menus { get; set; }
        /// <summary>
        /// 右键菜单
        /// </summary>
        public List<ContextMenuCfg> ContextMenus { get; set; }
        /// <summary>
        /// 命令组设置
        /// </summary>
        public List<CmdGroup> CmdGroups { get; set; }
        /// <summary>
        /// 命令集合
        /// </summary>
        public List<CmdCfg> Cmds { get; set; }
        public string ToJson()
        {
            // Serializes this instance with JsonHelper, the same helper Config uses to read the
            // file.
            return JsonHelper.SerializeNotNull(this);
        }
    }

    /// <summary>
    /// Holds the nested Settings block of the configuration; GetLineType reads only its LineTypes
    /// list.
    /// </summary>
    public class Setting
    {
        /// <summary>
        /// 计算单价
        /// </summary>
        public bool IsCalcPrice { get; set; }
        /// <summary>
        /// 配图模式
        /// </summary>
        public int SelImgMode { get; set; }
        /// <summary>
        /// 编码设置
        /// </summary>
        public CodeSetting CodeSettings { get; set; }
        /// <summary>
        /// 坐标系设置
        /// </summary>
        public AxisSetting AxisSettings { get; set; }
        /// <summary>
        /// 线型设置
        /// </summary>
        public List<LineType> LineTypes { get; set; }
        /// <summary>
        /// 标准线条绘制
        /// </summary>
        public LineSetting LineSettings { get; set; }
        /// <summary>
        /// 图层设置
        /// </summary>
        public List<LayerSetting> LayerSettings { get; set; }
    }
}
