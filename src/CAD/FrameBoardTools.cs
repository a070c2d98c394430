using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;

namespace ZenleVio.CAD
{
    public static class FrameBoardTools
    {
        /// <summary>
        /// 寻找图纸上被标注为图框的对象Id（带图框标记FrameBoardTag的扩展数据）
        /// </summary>
        /// <returns>寻找到的图框Id集，没有时为空集</returns>
        public static List<ObjectId> FindAllFrameBoard()
        {
            // Frames are found by the FRAMEBOARD XData tag alone across the current space, not by
            // geometry.
            TypedValue[] values = FilterTools.FilterByXData(PropertyTools.GetTag(FSCommon.emEntityType.FRAMEBOARD));
            // Execute gives null when nothing is found.
            return FilterTools.Execute(BaseTools.ActiveEditor, values) ?? new List<ObjectId>();
        }
    }
}
