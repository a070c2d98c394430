/*
 * Plain data for one navigation entry: its number, its group's number, name, images, command text
 * and the ListViewItem that shows it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZenleVio.UserCtrl
{
    public class NavItem
    {
        public string No { get; set; }
        public string GroupNo { get; set; }
        public string Name { get; set; }
        public Image Icon { get; set; }
        public string IcoKey { get; set; }
        public string Command { get; set; }

        /// <summary>
        /// Nothing in this class sets it, so it stays null until a caller assigns it.
        /// </summary>
        public ListViewItem ItemCtrl { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// 鼠标停留时的提示文字
        /// </summary>
        public string ToolTip { get; set; }
        /// <summary>
        /// 大图标
        /// </summary>
        public Image LargeImage { get; set; }
        /// <summary>
        /// 是否按钮式命令
        /// </summary>
        public bool IsBtn { get; set; }
    }
}
