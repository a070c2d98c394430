/*
 * Reads and writes the dynamic parameters of AutoCAD block references given by ObjectId, and moves
 * them to and from JSON as lists of DynamicPropItem. Reading starts from GetDynProperties or
 * GetDynPropItems, which open the object for read and give null unless it is a dynamic
 * BlockReference; the other getters build on these. Writing goes through SetDynBlockValue, which
 * converts numbers to the type each parameter declares, and SetDynamic replays a JSON list through
 * it item by item. Object access uses ObjectId.GetObject, so calls belong inside an open
 * transaction.
 */
using Autodesk.AutoCAD.DatabaseServices;
using CZStudio.CommonLibrary.GeneralLibrary.Serializer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenleVio.CAD
{
    public static class DynamicBlockTools
    {
        #region types
        /// <summary>
        /// Values follow DXF group code numbering and are compared with
        /// DynamicBlockReferenceProperty.PropertyTypeCode; only Real, Short and Long change how
        /// SetDynBlockValue assigns a value, while String and Name fall through to plain
        /// assignment.
        /// </summary>
        public enum DynBlockPropTypeCode : int
        {
            String = 1,

            Name = 3,
            /// <summary>
            /// 数字
            /// </summary>
            Real = 40,
            /// <summary>
            /// 整数
            /// </summary>
            Short = 70,
            /// <summary>
            /// 长整数
            /// </summary>
            Long = 90
        }
        #endregion

        #region  DynamicAPI
        /// <summary>
        /// 1.判断块是否为动态块 
        /// </summary>
        /// <param name="obj"></param>
        public static bool IsDynamic(this ObjectId obj)
        {
            // The as-cast turns an entity that is not a block reference, such as a line, into a
            // false result instead of an exception.
            BlockReference b = obj.GetObject(OpenMode.ForRead) as BlockReference;
            if (b == null) return false;
            return b.IsDynamicBlock;
        }

        /// <summary>
        /// 2.设置块为动态块
        /// </summary>
        /// <param name="obj">块参照ID</param>
        /// <param name="json">动态属性列表的JSON（GetDynPropertiesJson的格式），逐项写入块参照</param>
        public static void SetDynamic(this ObjectId obj, string json)
        {
            // Each item is written by name alone; its Type and ReadOnly fields are ignored, and
            // names with no writable match are skipped without error inside SetDynBlockValue.
            List<DynamicPropItem> items = GetDynPropertiesForJson(json);
            if (items == null) return;
            foreach (DynamicPropItem item in items)
            {
                obj.SetDynBlockValue(item.Name, item.Value);
            }
        }

        /// <summary>
        /// 3.获取动态块属性的值，没有找到，返回null
        /// </summary>
        /// <param name="blockId">块参照ID</param>
        /// <param name="propName">动态块参数名</param>
        public static string GetDynBlockValue(this ObjectId blockId, String propName)
        {
            String value = null;
            DynamicBlockReferencePropertyCollection props = blockId.GetDynProperties();
            // Null covers a non-dynamic reference, a dynamic one without parameters and a name
            // that is not found, so the caller cannot tell these cases apart.
            if (props == null || props.Count == 0) return value;
            foreach (DynamicBlockReferenceProperty prop in props)
            {
                if (prop.PropertyName == propName)
                {
                    // The first parameter whose name matches exactly, case included, wins; numbers
                    // come back as ToString text, formatted with the current culture.
                    value = prop.Value.ToString();
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// 4.获取动态块单个属性名
        /// </summary>
        /// <returns></returns>
        public static DynamicBlockReferenceProperty GetCurrentDynamic(this ObjectId id)
        {
            DynamicBlockReferencePropertyCollection props = id.GetDynProperties();
            if (props == null || props.Count == 0) return null;
            // Returns whichever parameter the collection lists first, not one chosen by name.
            return props[0];
        }

        /// <summary>
        /// 5.获取动态块指定属性的值
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static object GetDynPropItemValue(this ObjectId id, string name)
        {
            // Goes through the item list rather than the raw collection, so an Origin parameter
            // yields its JSON string instead of a Point3d.
            List<DynamicPropItem> list = id.GetDynPropItems();
            if (list == null || list.Count == 0) return null;
            IEnumerable<DynamicPropItem> matchedList = list.Where(a => a.Name == name);
            if (matchedList == null || matchedList.Count() == 0) return null;
            return matchedList.First().Value;
        }

        /// <summary>
        /// 6.获取块对象所有动态属性的可选值
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static List<string> GetAllDynamicNames(this ObjectId id)
        {
            DynamicBlockReferencePropertyCollection pc = GetDynProperties(id);
            // Null here means non-dynamic or no parameters; past this point the result is a list,
            // which is empty when no parameter reports allowed values.
            if (pc == null || pc.Count == 0) return null;
            else
            {
                List<string> vals = new List<string>();
                foreach (DynamicBlockReferenceProperty dpc in pc)
                {
                    // Allowed values of every parameter are flattened into one list with no mark
                    // of which parameter they came from, and values shared by several parameters
                    // appear once per parameter.
                    foreach (var item in dpc.GetAllowedValues())
                    {
                        vals.Add(item.ToString());
                    }
                }
                return vals;
            }
        }

        #endregion

        #region 属性值获取

        /// <summary>
        /// 获取动态块某个实例的属性
        /// </summary>
        /// <param name="blockId"></param>
        public static DynamicBlockReferencePropertyCollection GetDynProperties(this ObjectId blockId)
        {
            BlockReference br = blockId.GetObject(OpenMode.ForRead) as BlockReference;
            // Shared gate for the getters and SetDynBlockValue: anything that is not a dynamic
            // block reference yields null.
            if (br == null || !br.IsDynamicBlock) return null;
            else return br.DynamicBlockReferencePropertyCollection;
        }
        /// <summary>
        /// 将属性列表集合转换为JSON类型，用于前端传递
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public static string GetDynPropertiesJson(this ObjectId blockId)
        {
            List<DynamicPropItem> items = GetDynPropItems(blockId);
            return JsonHelper.SerializeNotNull(items);
        }

        /// <summary>
        /// 获取所有属性集合，列表返回
        /// </summary>
        /// <param name="blockId"></param>
        public static List<DynamicPropItem> GetDynPropItems(this ObjectId blockId)
        {
            BlockReference br = blockId.GetObject(OpenMode.ForRead) as BlockReference;
            if (br == null || !br.IsDynamicBlock) return null;
            else
            {
                DynamicBlockReferencePropertyCollection dpc = br.DynamicBlockReferencePropertyCollection;
                List<DynamicPropItem> itemList = new List<DynamicPropItem>();
                DynamicPropItem item = null;
                foreach (DynamicBlockReferenceProperty prop in dpc)
                {
                    item = new DynamicPropItem();
                    item.Name = prop.PropertyName;
                    // Origin's Point3d is stored as JSON text; all other values are kept as the
                    // boxed objects AutoCAD returns.
                    if ("Origin".Equals(item.Name)) item.Value = JsonHelper.SerializeNotNull((Autodesk.AutoCAD.Geometry.Point3d)prop.Value);
                    else item.Value = prop.Value;
                    // Type keeps the raw code, which lines up with DynBlockPropTypeCode.
                    item.Type = prop.PropertyTypeCode;
                    item.ReadOnly = prop.ReadOnly;
                    itemList.Add(item);
                }
                return itemList;
            }
        }

        /// <summary>
        /// 获取对象已有动态属性列表
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static List<DynamicPropItem> GetDynPropertiesForJson(string json)
        {
            // The deserializer returns object, so the result is cast to the list type that
            // SetDynamic expects.
            return (List<DynamicPropItem>)JsonHelper.DeSerializeNotNull(json, typeof(List<DynamicPropItem>));
        }


        #endregion

        #region 属性值设置

        /// <summary>
        /// 设置一对象的属性值
        /// </summary>
        /// <param name="blockId"></param>
        /// <param name="propName"></param>
        /// <param name="value"></param>
        public static void SetDynBlockValue(this ObjectId blockId,
                                           string propName, Object value)
        {
            DynamicBlockReferencePropertyCollection dync = blockId.GetDynProperties();
            if (dync == null) return;
            short propTypeCode = 0;
            foreach (DynamicBlockReferenceProperty dbp in dync)
            {
                // Read-only parameters are passed over even when the name matches, so asking to
                // write one changes nothing and raises nothing.
                if (dbp.ReadOnly || dbp.PropertyName != propName) continue;

                propTypeCode = dbp.PropertyTypeCode;
                // The codes match Real, Short and Long in DynBlockPropTypeCode, and the value is
                // converted to that exact CLR type (double, short, long) before assignment. A
                // boxed value of another numeric type, such as an int for a Real parameter, is
                // converted too.
                if (propTypeCode == (int)DynBlockPropTypeCode.Real)
                {
                    dbp.Value = Convert.ToDouble(value);
                }
                else if (propTypeCode == (int)DynBlockPropTypeCode.Short)
                {
                    // For example, a boxed double 2.6 becomes 3 and the string "12" becomes 12;
                    // Convert.ToInt16 rounds halves to even, so 2.5 becomes 2.
                    dbp.Value = Convert.ToInt16(value);
                }
                else if (propTypeCode == (int)DynBlockPropTypeCode.Long)
                {
                    dbp.Value = Convert.ToInt64(value);
                }
                else
                {
                    // String, Name and any other code receive the value unchanged.
                    dbp.Value = value;
                }
                // Stops at the first writable match, so only one parameter changes even if several
                // share the name.
                break;
            }
        }

        #endregion
    }
}
