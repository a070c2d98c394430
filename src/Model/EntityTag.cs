/*
 * Extends BaseAttr with a tag string that property grids hide and JSON serialization skips.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace ZenleVio.Model
{
    public class EntityTag : BaseAttr
    {
        [DisplayName("标记")]
        [Browsable(false)]
        [JsonIgnore]
        public string EntityTagTag { get; set; }
    }
}
