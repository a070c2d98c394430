/*
 * Finds axis-number entities in the active drawing by their XData tag, or takes them from the
 * user's selection, and narrows them by the "DrawingStyle" and "DrawingType" XData strings. The
 * filtered overload of FindAllAxis builds on the unfiltered one, so it also stamps the "Handle"
 * property on every tagged entity before filtering. Both FindAllAxis overloads return null, not an
 * empty list, when nothing matches.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System;
using System.Collections.Generic;
using System.Linq;
using FSCommon;
using System.Runtime.CompilerServices;

namespace ZenleVio.CAD
{
    public static class AxisTools
    {
        /// <summary>
        /// 轴网的名称（轴网图块名）
        /// </summary>
        public static string GetAxisName(ObjectId axis)
        {
            return BlockTools.BlockName(axis);
        }

        /// <summary>
        /// 寻找图纸上被标注为轴号的对象Id
        /// </summary>
        /// <returns>寻找到的轴号Id集</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ObjectId> FindAllAxis()
        {
            TypedValue[] values = FilterTools.FilterByXData("AxisTag");
            List<ObjectId> ids = FilterTools.Execute(BaseTools.ActiveEditor, values);
            if (ids == null || ids.Count == 0)
                return null;
            else
            {
                foreach (ObjectId id in ids)
                {
                    // Each found id gets a "Handle" property holding its handle's numeric value as
                    // a decimal string, so every call rewrites it on all tagged entities.
                    PropertyTools.AddUpdateProperty(id, "Handle", id.Handle.Value.ToString());
                }
                return ids;
            }
        }
        /// <summary>
        /// Returns the filter result as it stands, with no null-on-empty conversion and no "Handle"
        /// property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ObjectId> FindOtherAxis()
        {
            TypedValue[] values = FilterTools.FilterByXData("AxisOtherTag");
            return FilterTools.Execute(BaseTools.ActiveEditor, values);
        }
        /// <summary>
        /// 寻找指定图纸风格和类型的图纸的轴号
        /// </summary>
        /// <param name="style">图纸风格</param>
        /// <returns>寻找到的轴号Id集</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ObjectId> FindAllAxis(emEntityStyle style, emEntityType type)
        {
            List<ObjectId> ids = FindAllAxis();
            if (ids == null || ids.Count == 0)
                return null;
            else
            {
                // Style and type are matched by comparing the XData strings with the enum member
                // names, and both must match.
                IEnumerable<ObjectId> ret = ids.Where(c => XDataTools.GetXDataValue(c, "DrawingStyle", false) == style.ToString() && XDataTools.GetXDataValue(c, "DrawingType", false) == type.ToString());
                if (ret == null || ret.Count() == 0)
                    return null;
                else
                    return ret.ToList();
            }
        }
        /// <summary>
        /// 用户答题选择的轴号
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ObjectId> GetSelectedAxis(emEntityStyle style)
        {
            List<ObjectId> ids = BlockTools.GetSelectionObjectIds(BaseTools.CADDB, BaseTools.ActiveEditor, false);
            if (ids == null || ids.Count == 0)
                return null;
            else
            {
                List<ObjectId> ret = new List<ObjectId>();
                string styleString = string.Empty;
                string typeString = string.Empty;
                foreach (ObjectId id in ids)
                {
                    if (id.IsErased)
                        continue;
                    styleString = XDataTools.GetXDataValue(id, "DrawingStyle", false);
                    // For YD the stored style is not checked, so entities of any style pass.
                    if (!style.ToString().Equals(styleString) && style != emEntityStyle.YD)
                        continue;
                    typeString = XDataTools.GetXDataValue(id, "DrawingType", false);
                    // Only the ARCHI type is kept, except for YD, where every type is kept.
                    if (emEntityType.ARCHI.ToString().Equals(typeString) || style == emEntityStyle.YD)
                        ret.Add(id);
                }
                // May be an empty list when the selection was not empty but nothing passed.
                return ret;
            }
        }
    }
}
