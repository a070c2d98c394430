/*
 * Plain data holder with a single settable blockname string and no logic.
 */
namespace ZenleVio
{
    public class AxisSetting
    {
        public string blockname
        {
            get;
            set;
        }
    }
}
