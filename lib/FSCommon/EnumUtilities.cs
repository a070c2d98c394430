/*
 * Finds the [Description] text of an enum member, given either its exact name or anything
 * Enum.Parse accepts, and falls back to a name when there is no description.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace FSCommon
{
    /// <summary>
    /// 枚举工具
    /// </summary>
    public static class EnumUtilities
    {
        /// <summary>
        /// 枚举成员的描述文字（[Description]）。name可以是成员名（不区分大小写）或数值；
        /// 成员没有描述时返回成员名，不是该枚举的成员时原样返回
        /// </summary>
        public static string GetEnumDescriptionString(Type enumType, string name)
        {
            if (enumType == null || !enumType.IsEnum || string.IsNullOrEmpty(name))
            {
                return name;
            }
            // The exact, case-sensitive name is tried first, so an alias such as Axis finds its
            // own field without parsing.
            FieldInfo field = enumType.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field == null)
            {
                object value;
                try
                {
                    // Parsing ignores case and also accepts numbers. For example, "46" for
                    // emEntityStyle gives the value of AXIS. A number that matches no member still
                    // parses, but it has no name, which the check below catches.
                    value = Enum.Parse(enumType, name, true);
                }
                catch (ArgumentException)
                {
                    return name;
                }
                // For a value with aliases, GetName returns one of its names. In these enums,
                // aliases carry the same description, so the text returned is the same whichever
                // name is chosen.
                string memberName = Enum.GetName(enumType, value);
                if (memberName == null)
                {
                    return name;
                }
                field = enumType.GetField(memberName, BindingFlags.Public | BindingFlags.Static);
                name = memberName;
            }
            DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute == null ? name : attribute.Description;
        }
    }
}
