/*
 * Mutable settings record pairing blockname and filename strings with three doubles, width, height
 * and span; nothing is validated or calculated here.
 */
namespace ZenleVio
{
    public class CodeSetting
    {
        public string blockname
        {
            get;
            set;
        }

        public string filename
        {
            get;
            set;
        }

        public double width
        {
            get;
            set;
        }

        public double height
        {
            get;
            set;
        }

        public double span
        {
            get;
            set;
        }
    }
}
