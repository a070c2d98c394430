/*
 * Lets a property grid show enum values by their Description text and turn that text back into the
 * value. Everything else, including plain member names, is left to the standard EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FSCommon;

namespace ZenleVio.Property
{
    /// <summary>
    /// 枚举转换器：属性表中显示并接受枚举成员的描述文字（[Description]），没有描述的成员用其名称
    /// </summary>
    public class EnumConverter : System.ComponentModel.EnumConverter
    {
        public EnumConverter(Type type) : base(type)
        {
        }

        /// <summary>
        /// 下拉列表中同值的别名只列一次
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Boxed enum values with the same number compare equal, so Distinct drops aliases.
            return new StandardValuesCollection(base.GetStandardValues(context).Cast<object>().Distinct().ToArray());
        }

        /// <summary>
        /// 枚举值转为描述文字
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only values of exactly this enum type being converted to string are handled here.
            if (destinationType == typeof(string) && value != null && value.GetType() == EnumType)
            {
                // The description lookup receives the member name produced by value.ToString().
                return EnumUtilities.GetEnumDescriptionString(EnumType, value.ToString());
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// 描述文字（或成员名）转为枚举值
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                // An enum's public static fields are its members, and each is read with
                // GetValue(null).
                foreach (FieldInfo field in EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                    // The match is exact and case-sensitive. Text that matches no description
                    // falls through to the base parser.
                    if (attribute != null && attribute.Description == text)
                    {
                        return field.GetValue(null);
                    }
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
