/*
 * Extends BaseAttr with a hidden tag and a text value that users can view but not edit.
 */
using System.ComponentModel;

namespace ZenleVio.Model
{
    public class TextAttr : BaseAttr
    {
        [DisplayName("标记")]
        [Browsable(false)]
        [ReadOnly(true)]
        public string TextTag { get; set; }

        [Category("业务数据")]
        [DisplayName("A文字内容")]
        [ReadOnly(true)]
        public string Text { get; set; }
    }
}
