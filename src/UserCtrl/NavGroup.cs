/*
 * Plain data for one navigation group: its number, name and items, plus the WinForms Button and
 * ListView bound to it.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZenleVio.UserCtrl
{
    public class NavGroup
    {
        public string No { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Starts null, since nothing in this class creates the list.
        /// </summary>
        public List<NavItem> Items { get; set; }

        public Button GroupBtn { get; set; }
        public ListView ViewCtrl { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// 是否展开
        /// </summary>
        public bool IsExpanded { get; set; }
    }
}
