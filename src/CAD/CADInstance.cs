using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 插件运行状态：最近的选择、复制状态和待放置的成套组合
    /// </summary>
    public static class CADInstance
    {
        /// <summary>
        /// 最近一次在图纸中选择的对象
        /// </summary>
        public static List<ObjectId> LastSelIds { get; set; }

        /// <summary>
        /// 是否正在执行复制命令
        /// </summary>
        public static bool IsCopyStatus { get; set; }

        /// <summary>
        /// 复制命令期间新追加的对象
        /// </summary>
        public static List<ObjectId> CopyNewObjs { get; } = new List<ObjectId>();

        /// <summary>
        /// 成套组合面板最近点选的组合ID（zpc命令放置它）
        /// </summary>
        public static string LastCompleteID { get; set; }

        /// <summary>
        /// 图例选项板最近点选的图纸ID（zpb命令插入它）
        /// </summary>
        public static string LastDrawingID { get; set; }
    }
}
