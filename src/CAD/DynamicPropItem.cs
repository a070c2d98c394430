/*
 * Plain data holder pairing a named value with a read-only flag and numeric type code.
 */
using System;

namespace ZenleVio.CAD
{
    public class DynamicPropItem
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public bool ReadOnly { get; set; }

        public Int16 Type { get; set; }
    }
}
