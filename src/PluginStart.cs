using Autodesk.AutoCAD.Runtime;
using FSCommon;
using FSCommon.DB;

namespace ZenleVio
{
    /// <summary>
    /// 插件入口：AutoCAD 加载插件时调用 Initialize，退出时调用 Terminate
    /// </summary>
    public class PluginStart : IExtensionApplication
    {
        /// <summary>
        /// 初始化插件：打开本地数据库
        /// </summary>
        public void Initialize()
        {
            AppInstance.localdb = DBHandler.CreateDB();
        }

        /// <summary>
        /// 卸载插件：关闭本地数据库
        /// </summary>
        public void Terminate()
        {
            AppInstance.CloseDatabase();
        }
    }
}
