/*
 * Carries one dynamic block property: its kind, two names, and a value of any type.
 */
using FSCommon;

namespace ZenleVio.Model
{
    public class DynamicBlockAttr
    {
        public emDynamicPropType PropType { get; set; }
        public string Name { get; set; }
        public string BName { get; set; }
        public object Value { get; set; }
    }
}
