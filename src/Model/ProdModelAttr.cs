/*
 * Extends BaseAttr with a hidden model tag that JSON skips, plus a display text users can edit.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace ZenleVio.Model
{
    public class ProdModelAttr : BaseAttr
    {
        [DisplayName("标记")]
        [Browsable(false)]
        [ReadOnly(true)]
        [JsonIgnore]
        public string ModelTag { get; set; }

        /// <summary>
        /// Because it has neither ReadOnly nor JsonIgnore, users can edit it in a grid and it is
        /// written to JSON.
        /// </summary>
        [Category("通用")]
        [Description("显示的文字内容")]
        [DisplayName("显示文字")]
        public string ShowText { get; set; }
    }
}
