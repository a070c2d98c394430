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
    }

    /// <summary>The named group that owns a section's menus and toolbars.</summary>
    public class MenuGroup
    {
        public string Name { get; set; }

        public List<Toolbar> Toolbars { get; } = new List<Toolbar>();
    }

    /// <summary>A toolbar of a menu group.</summary>
    public class Toolbar
    {
        public Toolbar(string name, MenuGroup owner)
        {
            Name = name;
            MenuGroup = owner;
            owner.Toolbars.Add(this);
        }

        public string Name { get; set; }

        public MenuGroup MenuGroup { get; }
    }
}
