/*
 * Adds one tag string to the members inherited from BaseAttr. The tag is excluded from JSON and
 * hidden from the property grid, so serializing the object never writes it.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Diagnostics;

namespace ZenleVio.Model
{

    public class AxisTagAttr : BaseAttr
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _axisTagTag;

        [JsonIgnore]
        [DisplayName("标记")]
        [Browsable(false)]
        public string AxisTagTag
        {
            get
            {
                return _axisTagTag;
            }
            set
            {
                _axisTagTag = value;
            }
        }
    }
}
