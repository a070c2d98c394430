/*
 * Thin static adapters that take untyped object arguments, cast them to a concrete type, and
 * forward to a single library or sibling call, plus small value types for leader direction,
 * embedded-part data and elevation-sorted frames. A mismatched argument type makes a cast throw
 * InvalidCastException before the wrapped call runs. Results come back as object or a primitive,
 * so callers cast them back as needed.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using System;
using System.Collections;

namespace ZenleVio.CAD.DrawingTools
{

    public partial class MakeDrawingBase
    {
        #region 公共

        /// <summary>
        /// Both arguments are cast to string first, so a null first argument fails on the Equals
        /// call. The comparison is ordinal and case-sensitive.
        /// </summary>
        internal static bool StringEquals(object a, object b) => ((string)a).Equals((string)b);

        internal static bool StringContains(object a, object b) => ((string)a).Contains((string)b);

        /// <summary>
        /// The value is assigned as given; converting it to the property's expected type is left to
        /// the caller.
        /// </summary>
        internal static void SetDynamicPropertyValue(object a, object b) => ((DynamicBlockReferenceProperty)a).Value = b;

        internal static object GetExceptionMessage(object a) => ((Exception)a).Message;

        internal static void WriteConsoleLine(object a)
        {
            Console.WriteLine((string)a);
        }

        /// <summary>
        /// Returns false once the enumerator is past its last item, which is how a caller's loop
        /// ends.
        /// </summary>
        internal static bool MoveNextItem(object a) => ((IEnumerator)a).MoveNext();

        internal static void DisposeObject(object a) => ((IDisposable)a).Dispose();

        internal static object GetDynamicPropertyValue(object a) => ((DynamicBlockReferenceProperty)a).Value;

        internal static Point3d GetOriginPoint()
        {
            return Point3d.Origin;
        }

        internal static bool IsDynamicPropertyReadOnly(object a) => ((DynamicBlockReferenceProperty)a).ReadOnly;

        /// <summary>
        /// The returned array is cast to object[] and then handed back boxed as a plain object.
        /// </summary>
        internal static object GetDynamicPropertyAllowedValues(object a) => (object[])((DynamicBlockReferenceProperty)a).GetAllowedValues();

        /// <summary>
        /// Both sides are cast to object[] before being compared by IsSameAllowedValues.
        /// </summary>
        internal static bool ArraysEqual(object a, object b)
        {
            return IsSameAllowedValues((object[])a, (object[])b);
        }

        internal static short GetDynamicPropertyTypeCode(object a) => ((DynamicBlockReferenceProperty)a).PropertyTypeCode;

        /// <summary>
        /// Convert.ToInt16 rounds fractional values to the nearest even number and throws
        /// OverflowException outside −32768..32767.
        /// </summary>
        internal static short ToInt16Value(object a)
        {
            return Convert.ToInt16(a);
        }

        internal static long ToInt64Value(object a)
        {
            return Convert.ToInt64(a);
        }

        internal static double ToDoubleValue(object a)
        {
            return Convert.ToDouble(a);
        }

        /// <summary>
        /// Every argument is cast to string, so a non-string value throws rather than being
        /// converted.
        /// </summary>
        internal static object ConcatThree(object a, object b, object c)
        {
            return string.Concat((string)a, (string)b, (string)c);
        }

        internal static bool IsIntersectBounds(double minPoint1X, double minPoint1Y, double maxPoint1X, double maxPoint1Y,
                                               double minPoint2X, double minPoint2Y, double maxPoint2X, double maxPoint2Y)
        {
            return IsIntersect(minPoint1X, minPoint1Y, maxPoint1X, maxPoint1Y, minPoint2X, minPoint2Y, maxPoint2X, maxPoint2Y);
        }

        internal static double AbsValue(double a)
        {
            return Math.Abs(a);
        }

        /// <summary>
        /// bool.Parse ignores case and surrounding whitespace, so " true " gives true; any other
        /// text throws FormatException.
        /// </summary>
        internal static bool ParseBool(object a)
        {
            return bool.Parse((string)a);
        }

        /// <summary>
        /// The string splits on each of the given characters, so "a,b;c" with {',', ';'} gives
        /// three parts.
        /// </summary>
        internal static object SplitString(object a, object b) => ((string)a).Split((char[])b);

        /// <summary>
        /// Unlike ConcatThree, there is no cast here, so non-string values are turned into text
        /// through ToString.
        /// </summary>
        internal static object ConcatTwo(object a, object b)
        {
            return string.Concat(a, b);
        }

        #endregion

        #region 结构体

        /// <summary>
        /// As a struct it is copied on assignment, and its string properties default to null until
        /// set.
        /// </summary>
        public struct EmbeddedTypeModel
        {
            /// <summary>
            /// 嵌套类型
            /// </summary>
            public String EmbeddedType { get; set; }
            /// <summary>
            /// 嵌套编号
            /// </summary>
            public String EmbeddedModel { get; set; }
            /// <summary>
            /// 装运卸料口
            /// </summary>
            public String Load { get; set; }
            /// <summary>
            /// 振动控制
            /// </summary>
            public String Vibration { get; set; }
        }

        /// <summary>
        /// Count holds the number of text items associated with this direction.
        /// </summary>
        public struct MleaderVectorEmbeddedInfo
        {
            /// <summary>
            /// 方向：此处引用此端点变量前，应进行判断Y轴为0的情况，方向为水平，应加入默认宽度,小于0为左方向，大于0为右方向
            /// </summary>
            public Vector3d Vector { get; set; }
            /// <summary>
            /// 嵌套模型值
            /// </summary>
            public EmbeddedTypeModel EmbeddedTypeModel { get; set; }
            /// <summary>
            /// 文本数量
            /// </summary>
            public int Count { get; set; }
        }

        /// <summary>
        /// 三元组：标高H、对象ID、块参照BR（用于按标高排序图框）
        /// </summary>
        public class HeightItem<T1, T2, T3>
        {
            /// <summary>
            /// The properties are getter-only, so an item cannot change after construction, and
            /// sorting frames by H cannot shift while it runs.
            /// </summary>
            public HeightItem(T1 h, T2 id, T3 br)
            {
                H = h;
                ID = id;
                BR = br;
            }

            /// <summary>
            /// 标高
            /// </summary>
            public T1 H { get; }
            /// <summary>
            /// 对象ID
            /// </summary>
            public T2 ID { get; }
            /// <summary>
            /// 块参照
            /// </summary>
            public T3 BR { get; }
        }

        #endregion
    }
}
