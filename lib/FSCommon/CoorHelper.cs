/*
 * Text-measurement helpers for Windows Forms controls.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FSCommon
{
    /// <summary>
    /// 界面尺寸计算
    /// </summary>
    public static class CoorHelper
    {
        /// <summary>
        /// 控件的绘图对象
        /// </summary>
        public static Graphics GetGraphics(Control ctl)
        {
            // The caller owns the returned Graphics and must dispose it.
            return ctl.CreateGraphics();
        }

        /// <summary>
        /// 文字的显示高度
        /// </summary>
        public static double GetTextHeight(Font font, Graphics g, string text)
        {
            // The height comes from GDI+ MeasureString for the given font, widened from float to
            // double.
            return g.MeasureString(text, font).Height;
        }
    }
}
