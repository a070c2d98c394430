/*
 * Attaches one click handler to every leaf item of a menu tree, walking submenus recursively.
 */
using System;
using System.Windows.Forms;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 工具栏菜单项的事件挂接
    /// </summary>
    public static class ToolStripHelper
    {
        /// <summary>
        /// 给菜单的末级菜单项挂接单击处理（含子菜单中的项）；先解除再挂接，重复调用时每项只挂接一次
        /// </summary>
        public static void BindClick(ToolStripItemCollection items, EventHandler onClick)
        {
            foreach (ToolStripItem item in items)
            {
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                // Items with a submenu get no handler themselves; only their descendants do.
                if (menuItem != null && menuItem.DropDownItems.Count > 0)
                {
                    BindClick(menuItem.DropDownItems, onClick);
                    continue;
                }
                // Removing an equal handler first is harmless when none is attached, and it keeps
                // repeated calls at one subscription.
                item.Click -= onClick;
                item.Click += onClick;
            }
        }
    }
}
