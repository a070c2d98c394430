/*
 * Shows an OK-only information box with the caption 提示. Inside FSCommon this class hides the
 * WinForms MessageBox, so the call below names it in full.
 */
using System.Windows.Forms;

namespace FSCommon
{
    /// <summary>
    /// 统一标题的消息框
    /// </summary>
    public static class MessageBox
    {
        /// <summary>
        /// 显示提示信息，返回用户按下的按钮
        /// </summary>
        public static DialogResult Show(string text)
        {
            return System.Windows.Forms.MessageBox.Show(text, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
