/*
 * Builds one AutoCAD ribbon tab from the shared configuration and keeps it in a static field so
 * later calls reuse it. CreatePanel first makes one panel per command group, keyed by group
 * number. It then walks the command list in order, turns each entry into a button through
 * makeButton, and places the button either directly in its group's panel or in a row panel of
 * stacked standard-size buttons. On the first build, the tab is added to the ribbon and activated
 * only after every panel is filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CZStudio.CommonLibrary.GeneralLibrary;
using System.Windows;

namespace ZenleVio.CAD
{
    public static class RibbonTools
    {
        /// <summary>
        /// Cached tab shared across calls. Once assigned it is never rebuilt, so CreatePanel
        /// ignores configuration changes made after the first build.
        /// </summary>
        private static Autodesk.Windows.RibbonTab ribbonTab = null;
        /// <summary>
        /// cad环境下加载fscad工具栏
        /// </summary>
        public static bool CreatePanel()
        {
            bool result = true;
            ConfigItem config = null;
            Autodesk.Windows.RibbonControl ribbon = null;
            Dictionary<string, Autodesk.Windows.RibbonPanelSource> panelSourceList = new Dictionary<string, Autodesk.Windows.RibbonPanelSource>();
            Autodesk.Windows.RibbonPanel ribPanel = null;
            Autodesk.Windows.RibbonPanelSource panelSource = null;
            config = ConfigHelper.Config;
            // An empty or missing group list returns before the cached tab is created, so a later
            // call with groups can still build it.
            if (config.CmdGroups == null || config.CmdGroups.Count == 0) { return false; }
            //判断是否初始化
            if ((Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet as Autodesk.AutoCAD.Runtime.DisposableWrapper) == null || Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.RibbonControl == null) { return false; }
            ribbon = Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.RibbonControl;
            //判断是否已经加载
            bool hasLoaded = ribbonTab != null;
            // The tab is already built, so the command list is not read again. The cached tab is
            // only re-added if it is no longer among the ribbon's tabs.
            if (hasLoaded)
            {
                if (!ribbon.Tabs.Contains(ribbonTab))
                {
                    ribbon.Tabs.Add(ribbonTab);
                }
                return true;
            }
            ribbonTab = new Autodesk.Windows.RibbonTab();
            ribbonTab.Title = config.name;
            ribbonTab.Id = config.name + "_Tab";
            //按组加载菜单命令
            foreach (CmdGroup grp in config.CmdGroups)
            {
                ribPanel = new Autodesk.Windows.RibbonPanel() ;
                panelSource = new Autodesk.Windows.RibbonPanelSource();
                panelSource.Title = grp.name;
                ribPanel.Source = panelSource;
                ribbonTab.Panels.Add(ribPanel);
                // Dictionary.Add throws ArgumentException on a repeated group number, and nothing
                // here catches it.
                panelSourceList.Add(grp.no, panelSource);
            }

            Autodesk.Windows.RibbonRowPanel rowPanel = null;
            Autodesk.Windows.RibbonButton btn = null;
            string size = "";
            Autodesk.Windows.RibbonItemSize rsize = Autodesk.Windows.RibbonItemSize.Large;
            System.Windows.Controls.Orientation ori = System.Windows.Controls.Orientation.Vertical;
            //按配置文件中的顺序加载菜单命令
            foreach (CmdCfg cmd in config.Cmds)
            {
                size = cmd.size;
                // Only "large", in any case, yields Large. Any other value, including null, empty
                // or another enum name such as "Small", becomes Standard: "LARGE" parses to Large,
                // while "medium" gives Standard.
                if (!string.IsNullOrEmpty(size) && size.ToLower() == "large")
                {
                    rsize = (Autodesk.Windows.RibbonItemSize)System.Enum.Parse(typeof(Autodesk.Windows.RibbonItemSize), size, true);
                }
                else
                {
                    rsize = Autodesk.Windows.RibbonItemSize.Standard;
                }
                if (rsize == Autodesk.Windows.RibbonItemSize.Large)
                {
                    ori = System.Windows.Controls.Orientation.Vertical;
                }
                else
                {
                    ori = System.Windows.Controls.Orientation.Horizontal;
                }
                // Standard buttons go into a row panel. A large button clears it, so the next
                // standard button starts a new row panel rather than joining one placed before the
                // large button.
                if (rsize != Autodesk.Windows.RibbonItemSize.Large)
                {
                    if (rowPanel == null)
                    {
                        rowPanel = new Autodesk.Windows.RibbonRowPanel();
                    }
                    if (cmd.newrow)
                    {
                        // A "newrow" command starts a fresh row panel; later standard-size
                        // commands keep joining it until another newrow, a large command or a
                        // command of another group.
                        rowPanel = new Autodesk.Windows.RibbonRowPanel();
                    }
                }
                else
                {
                    rowPanel = null;
                }

                btn = makeButton(cmd.name, true, cmd.imgpath, ori, rsize, cmd.cmd, cmd.name + "(" + cmd.cmd + ")");
                // On a miss, TryGetValue sets panelSource to null. A command whose group_no
                // matches no group is then built but never placed, and the previous command's
                // panel is not reused.
                panelSourceList.TryGetValue(cmd.group_no, out panelSource);
                if (panelSource != null)
                {
                    if (rowPanel == null)
                    {
                        panelSource.Items.Add(btn);
                    }
                    else
                    {
                        // A row panel already placed in another group's panel stays there; this
                        // group's standard buttons start a row panel of their own.
                        if (rowPanel.Items.Count > 0 && !panelSource.Items.Contains(rowPanel))
                        {
                            rowPanel = new Autodesk.Windows.RibbonRowPanel();
                        }
                        rowPanel.Items.Add(btn);
                        // A row break after every button stacks the standard buttons inside the
                        // row panel, one per row.
                        rowPanel.Items.Add(new Autodesk.Windows.RibbonRowBreak());
                        // This check keeps the row panel from being added to the panel twice while
                        // later buttons keep joining it.
                        if (!panelSource.Items.Contains(rowPanel))
                        {
                            panelSource.Items.Add(rowPanel);
                        }
                    }
                }
            }
            // If the add fails, the message goes to the console and false is returned. ribbonTab
            // stays assigned, so the next call takes the early path and tries the add again.
            try
            {
                ribbon.Tabs.Add(ribbonTab);
                ribbonTab.IsActive = true;
                result = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// 制作菜单按钮
        /// </summary>
        /// <param name="text"></param>
        /// <param name="pimage"></param>
        /// <param name="pimagepath"></param>
        /// <param name="porientation"></param>
        /// <param name="pRbtnSize"></param>
        /// <param name="pCmd"></param>
        /// <param name="pTip"></param>
        /// <returns></returns>
        private static Autodesk.Windows.RibbonButton makeButton(string text, bool pimage, string pimagepath, System.Windows.Controls.Orientation porientation, Autodesk.Windows.RibbonItemSize pRbtnSize, string pCmd, string pTip = null)
        {
            Autodesk.Windows.RibbonButton oBtn = new Autodesk.Windows.RibbonButton();
            oBtn.Text = text;//显示的文字
            // The image path is appended to whatever GetDllPath returns. The result must be an
            // absolute URI, or the Uri constructor throws.
            string strPicPath = FSCommon.Utilities.GetDllPath() + pimagepath;
            System.Windows.Media.ImageSource imgSrc;
            imgSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri(strPicPath, UriKind.Absolute));
            bool isLargeSize = pRbtnSize == Autodesk.Windows.RibbonItemSize.Large;
            //设置图标
            oBtn.ShowImage = pimage;
            oBtn.Size = pRbtnSize;
            
            //设置排列方式
            oBtn.Orientation = porientation;
            oBtn.ShowText = true;
            // Large buttons get only LargeImage and standard buttons only Image, both from the
            // same file.
            if (isLargeSize)
            {
                //如果是大图标则增加一个较大的图片
                oBtn.LargeImage = imgSrc;
            }
            else
                oBtn.Image = imgSrc;
            //设置命令参数
            oBtn.CommandHandler = new AdskCommandHandler();
            // Underscores are stripped from the command text, so "_LINE" becomes "LINE". The
            // tooltip passed in by CreatePanel keeps the original text, giving "Draw(_LINE)" for a
            // command named Draw.
            oBtn.CommandParameter = pCmd.Replace("_", "");
            oBtn.ToolTip = pTip;
            return oBtn;
        }
    }
}
