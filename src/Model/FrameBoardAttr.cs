/*
 * Adds a frame board tag to BaseAttr that property grids hide and show read-only, and that JSON
 * output omits.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace ZenleVio.Model
{
    public class FrameBoardAttr : BaseAttr
    {
        [DisplayName("标记")]
        [ReadOnly(true)]
        [Browsable(false)]
        [JsonIgnore]
        public string FrameBoardTag { get; set; }
    }
}
