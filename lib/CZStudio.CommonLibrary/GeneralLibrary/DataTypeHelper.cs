/*
 * Thin wrappers over the framework TryParse methods that turn string input into yes/no checks, or
 * into values with a fixed fallback instead of an exception. Parsing follows the current culture,
 * and null input counts as not a number.
 */
namespace CZStudio.CommonLibrary.GeneralLibrary
{
    /// <summary>
    /// 数据类型判断与转换
    /// </summary>
    public static class DataTypeHelper
    {
        /// <summary>
        /// 是否Int32整数
        /// </summary>
        public static bool IsInt(string value)
        {
            int result;
            return int.TryParse(value, out result);
        }

        /// <summary>
        /// 是否Int64整数（句柄值、ID）
        /// </summary>
        public static bool IsInt64(string value)
        {
            long result;
            return long.TryParse(value, out result);
        }

        /// <summary>
        /// 是否数字；null和空字符串不是数字
        /// </summary>
        public static bool IsDouble(this string value)
        {
            double result;
            return double.TryParse(value, out result);
        }

        /// <summary>
        /// 转为数字；不是数字时为0
        /// </summary>
        public static double ToDouble(this string value)
        {
            double result;
            // A failed parse yields 0, so "abc", null and "0" all return 0d and callers cannot
            // tell them apart.
            if (!double.TryParse(value, out result))
            {
                return 0d;
            }
            return result;
        }

        /// <summary>
        /// 转为布尔值（True/False，不分大小写）；其它值为false
        /// </summary>
        public static bool ToBoolean(this string value)
        {
            bool result;
            // Only the words true and false parse, in any case; "1" or "yes" fall back to false.
            if (!bool.TryParse(value, out result))
            {
                return false;
            }
            return result;
        }
    }
}
