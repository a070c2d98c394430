/*
 * Plain data holder pairing source and target ids with a dynamic type and untyped payload.
 */
namespace ZenleVio.CAD.DrawingTools
{
    public class DynamicItem
    {
        public long Source { get; set; }

        public long Target { get; set; }

        public FSCommon.emDynamicType DynamicType { get; set; }

        public object DynamicObj { get; set; }
    }
}
