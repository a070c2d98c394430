/*
 * Simple configuration records for toolbars, menus, context menus and command groups, each made
 * only of string or bool properties, with no behaviour and no links between the classes.
 */
namespace ZenleVio
{
    public class ToolbarCfg
    {
        public string id
        {
            set;
            get;
        }

        public string name
        {
            set;
            get;
        }
    }

    public class MenuCfg
    {
        public string id
        {
            get;
            set;
        }

        public string name
        {
            get;
            set;
        }

        public string cmd
        {
            get;
            set;
        }

        public string help
        {
            get;
            set;
        }

        public string imgpath
        {
            get;
            set;
        }
    }

    public class ContextMenuCfg
    {
        public string name
        {
            get;
            set;
        }

        public string cmd
        {
            get;
            set;
        }
    }

    public class CmdGroup
    {
        public string name
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as a string, so a value such as "01" is kept exactly as given rather than parsed
        /// into a number.
        /// </summary>
        public string no
        {
            get;
            set;
        }

        /// <summary>
        /// 是否展开：工具页导航栏显示第一个展开的命令组
        /// </summary>
        public bool IsExpanded
        {
            // Plain flag defaulting to false; nothing here enforces that only one group is
            // expanded.
            get;
            set;
        }
    }
}
