using System.Windows.Forms;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 功能列表：组合框带一个下拉菜单，菜单项即列表项（组合框按菜单项的文字列出）
    /// </summary>
    public class DashComboBox : ToolStripComboBox
    {
        /// <summary>
        /// 下拉菜单
        /// </summary>
        public DropDownMenu Menu { get; } = new DropDownMenu();

        /// <summary>
        /// 下拉菜单的菜单项
        /// </summary>
        public ToolStripItemCollection DropDownItems
        {
            get { return Menu.DropDownItems; }
        }

        /// <summary>
        /// 选中项的下标（对应菜单项的下标）；设置前先按菜单项重排列表
        /// </summary>
        public new int SelectedIndex
        {
            get
            {
                return base.SelectedIndex;
            }
            set
            {
                Items.Clear();
                foreach (ToolStripItem item in DropDownItems)
                {
                    Items.Add(item.Text);
                }
                base.SelectedIndex = value;
            }
        }
    }

    /// <summary>
    /// 弹出菜单，以DropDownItems访问菜单项
    /// </summary>
    public class DropDownMenu : ContextMenuStrip
    {
        /// <summary>
        /// 菜单项
        /// </summary>
        public ToolStripItemCollection DropDownItems
        {
            get { return Items; }
        }
    }
}
