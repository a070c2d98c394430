using System.Drawing;
using System.Windows.Forms;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 面板字体
    /// </summary>
    public static class FontHandler
    {
        /// <summary>
        /// 控件应使用的字体：已设置选项板字体时取它，否则取控件自身的字体
        /// </summary>
        public static Font GetFont(Control ctl)
        {
            // PaletteFont stays null until a palette font is set; the control's own font is the
            // fallback.
            return PaletteTools.PaletteFont ?? ctl.Font;
        }
    }
}
