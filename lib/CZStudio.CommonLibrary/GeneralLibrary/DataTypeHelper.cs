namespace CZStudio.CommonLibrary.GeneralLibrary
{
    /// <summary>
    /// 数据类型判断与转换：checks and conversions of text that holds numbers or flags.
    /// </summary>
    public static class DataTypeHelper
    {
        /// <summary>
        /// True when the text is a whole number that fits in an Int32.
        /// </summary>
        public static bool IsInt(string value)
        {
            int result;
            return int.TryParse(value, out result);
        }

        /// <summary>
        /// True when the text is a whole number that fits in an Int64 (a handle value, an id).
        /// </summary>
        public static bool IsInt64(string value)
        {
            long result;
            return long.TryParse(value, out result);
        }

        /// <summary>
        /// True when double.Parse would accept the text; null and empty text are not numbers.
        /// </summary>
        public static bool IsDouble(this string value)
        {
            double result;
            return double.TryParse(value, out result);
        }

        /// <summary>
        /// The number that the text holds, or 0 when it holds none.
        /// </summary>
        public static double ToDouble(this string value)
        {
            double result;
            if (!double.TryParse(value, out result))
            {
                return 0d;
            }
            return result;
        }

        /// <summary>
        /// The flag that the text holds ("True"/"False" in any case, as bool.ToString writes
        /// it); anything else, null and empty text included, is false.
        /// </summary>
        public static bool ToBoolean(this string value)
        {
            bool result;
            if (!bool.TryParse(value, out result))
            {
                return false;
            }
            return result;
        }
    }
}
