/*
 * Extracts the first number in a string with a regular expression.
 */
using System.Text.RegularExpressions;

namespace FSCommon
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// 取字符串中的第一个数字（含负号、前导零和小数部分），如 "CODE-00903" 得到 "-00903"；没有数字时返回空字符串
        /// </summary>
        public static string ToNumber(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            // A dot with no digits after it is not taken, so "v1." gives "1", and a leading minus
            // sign is always kept.
            Match match = Regex.Match(text, @"-?\d+(\.\d+)?");
            return match.Success ? match.Value : string.Empty;
        }
    }
}
