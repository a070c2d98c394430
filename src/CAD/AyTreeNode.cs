using System;
using System.Windows.Forms;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 文件目录树节点：对应一个文件，带图标列表中的列表项
    /// </summary>
    public class AyTreeNode : TreeNode
    {
        /// <summary>
        /// 节点对应的文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 单击节点
        /// </summary>
        public event EventHandler OnClick;

        /// <summary>
        /// 节点在图标列表中的列表项
        /// </summary>
        public ListViewItem LVItem { get; set; }
    }
}
