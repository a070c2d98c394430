using Autodesk.AutoCAD.Runtime;

namespace ZenleVio
{
    /// <summary>
    /// 插件入口：AutoCAD 加载插件时调用 Initialize，退出时调用 Terminate
    /// </summary>
    public class PluginStart : IExtensionApplication
    {
        /// <summary>
        /// 初始化插件
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// 卸载插件
        /// </summary>
        public void Terminate()
        {
        }
    }
}
