using System.Collections.Specialized;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 局部CUI工具：创建和装载插件的局部CUI文件，添加命令宏、下拉菜单和工具栏
    /// </summary>
    public static class CUITools
    {
        /// <summary>
        /// 插件的局部CUI文件（插件目录下的MyCustom.cui）
        /// </summary>
        public static string CuiFile
        {
            get { return FSCommon.Utilities.GetDllPath() + "MyCustom.cui"; }
        }

        /// <summary>
        /// 添加局部CUI文件：文件不存在时新建并保存，否则打开它
        /// </summary>
        public static CustomizationSection AddCui(Document doc, string cuiFile, string menuGroupName)
        {
            CustomizationSection cs = new CustomizationSection(cuiFile);
            if (!File.Exists(cuiFile))
            {
                cs.MenuGroup.Name = menuGroupName;
                cs.Save();
            }
            return cs;
        }

        /// <summary>
        /// 获取主CUI文件
        /// </summary>
        public static CustomizationSection GetMainCustomizationSection(Document doc)
        {
            string mainCuiFile = Application.GetSystemVariable("MENUNAME") + ".cuix";
            return new CustomizationSection(mainCuiFile);
        }

        /// <summary>
        /// 保存并装载局部CUI文件（关闭文件对话框，命令行输入文件名）
        /// </summary>
        public static void LoadCui(CustomizationSection cs)
        {
            cs.Save();
            object oldFileDia = Application.GetSystemVariable("FILEDIA");
            Application.SetSystemVariable("FILEDIA", 0);
            Document doc = Application.DocumentManager.MdiActiveDocument;
            CommandTools.PostCommand(doc.Editor, "cuiload " + cs.CUIFileName + " ");
            Application.SetSystemVariable("FILEDIA", oldFileDia);
        }

        /// <summary>
        /// 添加命令宏（放在与菜单组同名的宏组中）；标识已存在时返回null
        /// </summary>
        public static MenuMacro AddMacro(CustomizationSection cs, string name, string command, string tag, string helpString, string imagePath)
        {
            MenuGroup menuGroup = cs.MenuGroup;
            MacroGroup mg = null;
            foreach (MacroGroup group in menuGroup.MacroGroups)
            {
                if (group.Name == menuGroup.Name) mg = group;
            }
            if (mg == null) mg = new MacroGroup(menuGroup.Name, menuGroup);
            foreach (MenuMacro macro in mg.MenuMacros)
            {
                if (macro.ElementID == tag) return null;
            }
            MenuMacro menuMacro = new MenuMacro(mg, name, command, tag);
            menuMacro.macro.HelpString = helpString;
            menuMacro.macro.LargeImage = menuMacro.macro.SmallImage = imagePath;
            return menuMacro;
        }

        /// <summary>
        /// 添加下拉菜单；同名菜单已存在时返回null
        /// </summary>
        public static PopMenu AddPopMenu(MenuGroup menuGroup, string name, StringCollection aliasList, string tag)
        {
            foreach (PopMenu menu in menuGroup.PopMenus)
            {
                if (menu.Name == name) return null;
            }
            return new PopMenu(name, aliasList, tag, menuGroup);
        }

        /// <summary>
        /// 添加菜单项（index为-1时加在最后）；同名菜单项已存在时返回null
        /// </summary>
        public static PopMenuItem AddMenuItem(PopMenu parentMenu, int index, string name, string macroId)
        {
            foreach (PopMenuItem item in parentMenu.PopMenuItems)
            {
                if (item.Name == name) return null;
            }
            PopMenuItem newItem = new PopMenuItem(parentMenu, index);
            newItem.Name = name;
            newItem.MacroID = macroId;
            return newItem;
        }

        /// <summary>
        /// 添加菜单分隔条
        /// </summary>
        public static PopMenuItem AddSeparator(PopMenu parentMenu, int index)
        {
            return new PopMenuItem(parentMenu, index);
        }

        /// <summary>
        /// 添加工具栏；同名工具栏已存在时返回null
        /// </summary>
        public static Toolbar AddToolbar(MenuGroup menuGroup, string name)
        {
            foreach (Toolbar toolbar in menuGroup.Toolbars)
            {
                if (toolbar.Name == name) return null;
            }
            return new Toolbar(name, menuGroup);
        }

        /// <summary>
        /// 添加工具栏分隔条
        /// </summary>
        public static ToolbarSeparator AddToolbarSeparator(Toolbar parent, int index)
        {
            return new ToolbarSeparator(parent, index);
        }

        /// <summary>
        /// 添加工具栏按钮，按钮运行标识为macroId的命令宏
        /// </summary>
        public static ToolbarButton AddToolbarButton(Toolbar parent, int index, string name, string macroId)
        {
            return new ToolbarButton(macroId, name, parent, index);
        }
    }
}
