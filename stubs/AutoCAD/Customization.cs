// Stand-in for the AutoCAD .NET API: customization (CUI) data: sections, menu groups and toolbars.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace Autodesk.AutoCAD.Customization
{
    /// <summary>A customization file: its main menu group and the partial files it loads.</summary>
    public class CustomizationSection
    {
        public CustomizationSection()
        {
            MenuGroup = new MenuGroup();
        }

        public CustomizationSection(string fileName) : this()
        {
            CUIFileName = fileName;
            MenuGroup.Name = Path.GetFileNameWithoutExtension(fileName);
        }

        public string CUIFileName { get; private set; }

        public MenuGroup MenuGroup { get; }

        public StringCollection PartialCuiFiles { get; } = new StringCollection();

        /// <summary>Writes the section to its file as plain text: the group, its macros, menus and toolbars, one line each.</summary>
        public void Save()
        {
            List<string> lines = new List<string> { "MenuGroup\t" + MenuGroup.Name };
            foreach (MacroGroup group in MenuGroup.MacroGroups)
            {
                foreach (MenuMacro macro in group.MenuMacros)
                {
                    lines.Add("MenuMacro\t" + macro.ElementID + "\t" + macro.macro.Name + "\t" + macro.macro.Command + "\t" + macro.macro.SmallImage);
                }
            }
            foreach (PopMenu menu in MenuGroup.PopMenus)
            {
                lines.Add("PopMenu\t" + menu.ElementID + "\t" + menu.Name);
                foreach (PopMenuItem item in menu.PopMenuItems)
                {
                    lines.Add("PopMenuItem\t" + item.MacroID + "\t" + item.Name);
                }
            }
            foreach (Toolbar toolbar in MenuGroup.Toolbars)
            {
                lines.Add("Toolbar\t" + toolbar.Name);
                foreach (ToolbarItem item in toolbar.ToolbarItems)
                {
                    ToolbarButton button = item as ToolbarButton;
                    lines.Add(button == null ? "ToolbarSeparator" : "ToolbarButton\t" + button.MacroID + "\t" + button.Name);
                }
            }
            File.WriteAllLines(CUIFileName, lines);
        }
    }

    /// <summary>The named group that owns a section's menus and toolbars.</summary>
    public class MenuGroup
    {
        public string Name { get; set; }

        public List<Toolbar> Toolbars { get; } = new List<Toolbar>();

        public List<MacroGroup> MacroGroups { get; } = new List<MacroGroup>();

        public List<PopMenu> PopMenus { get; } = new List<PopMenu>();
    }

    /// <summary>A named group of menu macros.</summary>
    public class MacroGroup
    {
        public MacroGroup(string name, MenuGroup owner)
        {
            Name = name;
            owner.MacroGroups.Add(this);
        }

        public string Name { get; set; }

        public List<MenuMacro> MenuMacros { get; } = new List<MenuMacro>();
    }

    /// <summary>A macro that menu items and toolbar buttons run by its element id.</summary>
    public class MenuMacro
    {
        public MenuMacro(MacroGroup owner, string name, string command, string tag)
        {
            ElementID = tag;
            macro = new Macro { Name = name, Command = command };
            owner.MenuMacros.Add(this);
        }

        public string ElementID { get; }

        public Macro macro { get; }
    }

    /// <summary>The name, command text, help and images of a menu macro.</summary>
    public class Macro
    {
        public string Name { get; set; }

        public string Command { get; set; }

        public string HelpString { get; set; }

        public string SmallImage { get; set; }

        public string LargeImage { get; set; }
    }

    /// <summary>A pull-down menu of a menu group.</summary>
    public class PopMenu
    {
        public PopMenu(string name, StringCollection aliases, string tag, MenuGroup owner)
        {
            Name = name;
            ElementID = tag;
            owner.PopMenus.Add(this);
        }

        public string Name { get; set; }

        public string ElementID { get; }

        public List<PopMenuItem> PopMenuItems { get; } = new List<PopMenuItem>();
    }

    /// <summary>An item of a pull-down menu, placed at the index (-1 appends); one without a name is a separator.</summary>
    public class PopMenuItem
    {
        public PopMenuItem(PopMenu owner, int index)
        {
            if (index < 0 || index > owner.PopMenuItems.Count)
            {
                owner.PopMenuItems.Add(this);
            }
            else
            {
                owner.PopMenuItems.Insert(index, this);
            }
        }

        public string Name { get; set; }

        public string MacroID { get; set; }
    }

    /// <summary>A toolbar of a menu group.</summary>
    public class Toolbar
    {
        public Toolbar(string name, MenuGroup owner)
        {
            Name = name;
            owner.Toolbars.Add(this);
        }

        public string Name { get; set; }

        public List<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();
    }

    /// <summary>An item of a toolbar, placed at the index (-1 appends).</summary>
    public class ToolbarItem
    {
        protected ToolbarItem(Toolbar owner, int index)
        {
            if (index < 0 || index > owner.ToolbarItems.Count)
            {
                owner.ToolbarItems.Add(this);
            }
            else
            {
                owner.ToolbarItems.Insert(index, this);
            }
        }
    }

    /// <summary>A toolbar button running a menu macro.</summary>
    public class ToolbarButton : ToolbarItem
    {
        public ToolbarButton(string macroId, string name, Toolbar owner, int index) : base(owner, index)
        {
            MacroID = macroId;
            Name = name;
        }

        public string MacroID { get; set; }

        public string Name { get; set; }
    }

    /// <summary>A separator between toolbar buttons.</summary>
    public class ToolbarSeparator : ToolbarItem
    {
        public ToolbarSeparator(Toolbar owner, int index) : base(owner, index)
        {
        }
    }
}
