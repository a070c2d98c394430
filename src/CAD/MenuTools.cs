/*
 * Loads the plugin's user interface into the host CAD program. On AutoCAD it only builds a ribbon
 * panel. On ZWCAD it opens a scratch drawing and creates or finds the plugin's CUI section. When
 * that section is not yet loaded, it adds menu macros, the pop-up menu, the toolbar and the entity
 * context menu from ConfigHelper.Config, then loads the section. Macros are added before the
 * pop-up menu and toolbar, which refer to the same config ids.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.EditorInput;
using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;

namespace ZenleVio.CAD
{
    public class MenuTools
    {
        public static bool LoadMenu()
        {
            // Only ZWCAD goes on to the CUI route; any other detected version takes the ribbon
            // branch.
            var isZWCAD = BaseTools.CADVersion == FSCommon.emCADVer.ZWCAD;

            var successLoad = false;
            if (!isZWCAD)
            {
                // 功能区用WPF建立，只在AutoCAD中可用；没有WPF时建立失败，按未加载返回
                try
                {
                    successLoad = RibbonTools.CreatePanel();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                // An exception while building the ribbon is only written to the console, and the
                // method returns false.
                return successLoad;
            }

            var extension = "cui";

            var menuPath = FSCommon.Utilities.GetDllPath() + "MyCustom." + extension;
            // A MyCustom.cui beside the DLL counts as already loaded, so the method returns true
            // without opening the template drawing.
            var isLoadMenu = File.Exists(menuPath);
            if (isLoadMenu)
            {
                successLoad = true;
                return successLoad;
            }

            CustomizationSection customSect = null;

            // A new drawing is opened from this template to host the work. It is closed after the
            // load, or at once when the menus are already loaded, and its changes are discarded.
            Document doc = Application.DocumentManager.Add("acadiso.dwt");

            customSect = CUITools.AddCui(BaseTools.ActiveDocument, CUITools.CuiFile, FSCommon.Constant.con_menugroup_name);

            var partCuiFiles = customSect.PartialCuiFiles;
            var cuiFileName = customSect.CUIFileName;
            // The section counts as loaded when its own CUI file name is already among its partial
            // CUI files; then only a message is shown.
            var hasLoad = partCuiFiles.Contains(cuiFileName);
            if (!hasLoad)
            {
                CreateMenu(customSect, doc);

                CreateToolbar(customSect);

                AddContextMenu();

                // Loading comes after menu, toolbar and context menu are built, so the loaded
                // section already holds them.
                CUITools.LoadCui(customSect);

                doc.CloseAndDiscard();
            }
            else
            {
                BaseTools.ActiveEditor.WriteMessage("\n \u00A0已加载插件！");
                doc.CloseAndDiscard();
            }
            successLoad = true;
            return successLoad;
        }

        private static void CreateMenu(CustomizationSection customSect, Document doc)
        {
            ConfigItem config = ConfigHelper.Config;
            if (config.Menus == null || config.Menus.Count == 0)
            {
                return;
            }

            // If the main customization section already lists the plugin's CUI file, the menu
            // group is unloaded by a posted command. The trailing space ends the command line.
            var mainSect = CUITools.GetMainCustomizationSection(doc);
            if (mainSect.PartialCuiFiles.Contains(CUITools.CuiFile))
            {
                CommandTools.PostCommand(doc.Editor, "cuiunload " + FSCommon.Constant.con_menugroup_name + " ");
            }

            foreach (var item in config.Menus)
            {
                //路径
                string smallImageFilePath = string.Empty;
                // Image paths in the config are relative to the DLL folder; an entry without one
                // gets an empty path.
                if (!string.IsNullOrEmpty(item.imgpath))
                {
                    smallImageFilePath = FSCommon.Utilities.GetDllPath() + item.imgpath;
                }
                else
                {
                    smallImageFilePath = string.Empty;
                }

                // A macro is added for every entry, including ones with an empty name, which later
                // appear as separators.
                CUITools.AddMacro(customSect, item.name, item.cmd, item.id, item.help, smallImageFilePath);
            }

            StringCollection aliases = new StringCollection();

            aliases.Add("MyPop1");

            // If the pop-up menu cannot be created, the method stops, but the macros added above
            // stay in the section.
            var popMenu = CUITools.AddPopMenu(customSect.MenuGroup, "FSCAD", aliases, FSCommon.Constant.con_menu_id);
            if (popMenu == null)
            {
                return;
            }

            foreach (var item in config.Menus)
            {
                // Entries are walked in config order; an empty name yields a separator instead of
                // an item.
                if (!string.IsNullOrEmpty(item.name))
                {
                    CUITools.AddMenuItem(popMenu, -1, item.name, item.id);
                }
                else
                {
                    CUITools.AddSeparator(popMenu, -1);
                }
            }
        }

        private static void CreateToolbar(CustomizationSection customSect)
        {
            if (customSect.MenuGroup.Toolbars.Capacity > 0) return;

            ConfigItem config = ConfigHelper.Config;
            if (config.Toolbars == null || config.Toolbars.Count == 0)
            {
                return;
            }
            // Toolbar buttons are only built when menu entries exist, since buttons refer to macro
            // ids added by CreateMenu.
            if (config.Menus == null || config.Menus.Count == 0)
            {
                return;
            }

            var toolbar = CUITools.AddToolbar(customSect.MenuGroup, "FSCAD");

            foreach (ToolbarCfg item in config.Toolbars)
            {
                if (string.IsNullOrEmpty(item.name))
                    CUITools.AddToolbarSeparator(toolbar, -1);
                else
                    CUITools.AddToolbarButton(toolbar, -1, item.name, item.id);
            }
        }

        private static void AddContextMenu()
        {
            ConfigItem config = ConfigHelper.Config;
            if (config.ContextMenus == null || config.ContextMenus.Count == 0)
            {
                return;
            }

            ContextMenuExtension contextMenu = new ContextMenuExtension();

            foreach (ContextMenuCfg menu in config.ContextMenus)
            {
                var item = new Autodesk.AutoCAD.Windows.MenuItem(menu.name);
                // The loop variable is captured, so each click sends the command of its own config
                // entry.
                item.Click += delegate (object sender, EventArgs e)
                {
                    var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    // The command goes to the document active at click time, is not echoed, and
                    // does not wrap up an inactive document.
                    doc.SendStringToExecute(menu.cmd, true, false, false);
                };
                contextMenu.MenuItems.Add(item);
            }
            var rClass = Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Entity));
            // Registered for the Entity class, so the items appear in the right-click menu of
            // selected entities.
            Autodesk.AutoCAD.ApplicationServices.Application.AddObjectContextMenuExtension(rClass, contextMenu);
        }
    }
}
