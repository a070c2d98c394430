/*
 * A type converter that passes string input through unchanged and holds a list of candidate values
 * shared through a static field. Because GetStandardValuesSupported returns false, a caller that
 * checks it is told no value list is offered.
 */
using System;
using System.Collections;
using System.ComponentModel;
using FSCommon;
using System.Globalization;

namespace ZenleVio.Property
{
    public class PropertyDynamicComboSelector : TypeConverter
    {
        public static ArrayList datas = new ArrayList();
        private ArrayList data;
        public PropertyDynamicComboSelector()
        {
            // Copies the reference, not the list. Items added to datas later still appear here,
            // but assigning a new list to datas does not reach instances that already exist.
            data = datas;
        }
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return false; // true表示可以列出数值而不是用户自己编辑  
        }
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new TypeConverter.StandardValuesCollection(data);
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }
        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            if (value is string)
            {
                // Strings are returned as-is, with no parsing. Other types fall through to the
                // base converter.
                return value;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
