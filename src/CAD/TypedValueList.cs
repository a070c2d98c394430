/*
 * A list of TypedValue entries that converts implicitly to and from ResultBuffer. XData and
 * Xrecord code can build entries with Add and pass the list wherever a buffer is expected.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace ZenleVio.CAD.Core
{
    /// <summary>
    /// TypedValue列表，可与ResultBuffer互相转换（扩展数据、Xrecord的数据）
    /// </summary>
    public class TypedValueList : List<TypedValue>
    {
        /// <summary>
        /// 添加一项
        /// </summary>
        public void Add(DxfCode typeCode, object value)
        {
            Add(new TypedValue((int)typeCode, value));
        }

        /// <summary>
        /// 转为ResultBuffer
        /// </summary>
        public static implicit operator ResultBuffer(TypedValueList list)
        {
            // Null stays null in both directions, so an absent buffer is never turned into an
            // empty one.
            return list == null ? null : new ResultBuffer(list.ToArray());
        }

        /// <summary>
        /// 由ResultBuffer转换（null仍为null）
        /// </summary>
        public static implicit operator TypedValueList(ResultBuffer buffer)
        {
            if (buffer == null)
            {
                return null;
            }
            TypedValueList list = new TypedValueList();
            list.AddRange(buffer.AsArray());
            return list;
        }
    }
}
