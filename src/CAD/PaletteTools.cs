/*
 * Manages one shared AutoCAD PaletteSet and one PalettePanel per emPaletteType, all held in static
 * state. ShowPalette is the entry point: it configures the set once, creates the dictionary on
 * first use, creates and registers the panel for the requested type if none exists, then shows it
 * if it is not already shown. GetPalette, ActivePalette, PaletteIsShow and ClosePalette only look
 * panels up, so for a type never shown they return null or false or do nothing. When the set is
 * hidden, each panel's PaletteObj is cleared through PaletteBase.Clear. The small internal helpers
 * wrap single property or method calls on object arguments and cast them.
 */
using System.Diagnostics;
using FSCommon;
using System.Collections.Generic;

using System.Drawing;
using Autodesk.AutoCAD.Windows;
using System;
using System.Runtime.CompilerServices;

namespace ZenleVio.CAD
{
    public partial class PaletteTools
    {
        /// <summary>
        /// Built during type initialization with a Guid produced by NewToolId, so the identifier is
        /// different every time the type is loaded.
        /// </summary>
        public static PaletteSet ps = new PaletteSet("TOOLS", NewToolId());
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static Dictionary<emPaletteType, PalettePanel> _palettes;

        /// <summary>
        /// 选项板字体：图例面板设置字号后，各面板按此字体刷新；未设置时为null
        /// </summary>
        public static Font PaletteFont { get; set; }

        /// <summary>
        /// Stays null until the first ShowPalette call; before it GetPalette returns null, PaletteIsShow
        /// false, and ActivePalette and ClosePalette do nothing.
        /// </summary>
        public static Dictionary<emPaletteType, PalettePanel> palettes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get

            {
                return _palettes;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set

            {
                _palettes = value;
            }
        }

        /// <summary>
        /// Object-typed wrapper around GetPalette; ActivePalette casts the result back to
        /// PalettePanel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPaletteObject(emPaletteType paletteType)
        {
            return GetPalette(paletteType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ActivatePanel(object a, emPaletteType type)
        {
            ((PalettePanel)a).Active(type);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsPanelShown(object a)
        {
            return ((PalettePanel)a).IsShow;
        }

        /// <summary>
        /// 获取基础类
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PalettePanel GetPalette(emPaletteType paletteType)
        {
            PalettePanel palettePanel;
            // The null check guards the time before the first ShowPalette, and ContainsKey avoids
            // KeyNotFoundException for a type never shown.
            if (palettes != null && palettes.ContainsKey(paletteType))
            {
                palettePanel = palettes[paletteType];
            }
            else
            {
                palettePanel = null;
            }
            return palettePanel;
        }

        /// <summary>
        /// 激活窗口
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ActivePalette(emPaletteType paletteType)
        {
            // Casting a null result is allowed, so an unknown type reaches the null check below
            // instead of throwing.
            PalettePanel panel = (PalettePanel)GetPaletteObject(paletteType);
            // A type with no panel yet has nothing to activate.
            if (panel == null)
            {
                return;
            }
            ActivatePanel(panel, paletteType);
        }

        /// <summary>
        /// 获取窗口状态
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PaletteIsShow(emPaletteType paletteType)
        {
            PalettePanel panel = null;
            // Same two guards as GetPalette: no dictionary yet, or no panel for this type, both
            // report not shown.
            if (palettes == null || !palettes.ContainsKey(paletteType))
            {
                return false;
            }
            panel = palettes[paletteType];
            return (IsPanelShown(panel));
        }

        /// <summary>
        /// 初始化面板集
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetupPaletteSet()
        {
            // Setup runs only while the set holds no palettes; once it holds any, later calls
            // return here, which also keeps the three event handlers from being attached a second
            // time.
            if (GetPaletteSetCount(ps) != 0)
            {
                return;
            }
            SetPaletteSetStyle(ps, PaletteSetStyles.ShowCloseButton);
            // Initial size is 280 wide by 100 high.
            SetPaletteSetSize(ps, new Size(280, 100));
            SetWindowVisible(ps, true);
            SetKeepFocus(ps, true);
            // Docking is allowed only on the left side, and the set starts docked there.
            SetDockEnabled(ps, DockSides.Left);
            SetDock(ps, DockSides.Left);
            // The state handler is what clears the panels on hide; the load and save handlers only
            // write debug traces.
            AddStateChangedHandler(ps, new PaletteSetStateEventHandler(OnPaletteSetStateChanged));
            AddLoadHandler(ps, new PalettePersistEventHandler(OnPaletteSetLoad));
            AddSaveHandler(ps, new PalettePersistEventHandler(OnPaletteSetSave));
        }

        /// <summary>
        /// 显示基础窗口类
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowPalette(emPaletteType paletteType)
        {
            PalettePanel panel;
            // The set is configured before any panel is built against it.
            InitPaletteSet();
            if (palettes == null)
            {
                // The dictionary is created lazily here, on the first show.
                palettes = new Dictionary<emPaletteType, PalettePanel>();
            }
            panel = null;
            if (!palettes.ContainsKey(paletteType))
            {
                // A new panel is bound to the shared set and tagged with its type before being
                // stored, so the dictionary never holds an untagged panel.
                panel = new PalettePanel(ps);
                SetPanelType(panel, paletteType);
                palettes.Add(paletteType, panel);
            }
            else
            {
                panel = palettes[paletteType];
            }
            // Repeated calls for the same type reuse the stored panel and only show it again if it
            // is hidden.
            if (!IsPanelShown(panel))
            {
                ShowPanel(panel);
            }
        }

        /// <summary>
        /// 关闭基础窗口类
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClosePalette(emPaletteType paletteType)
        {
            PalettePanel panel = null;
            if (palettes == null || !palettes.ContainsKey(paletteType))
            {
                return;
            }
            panel = palettes[paletteType];
            // The panel stays in the dictionary after closing, so a later ShowPalette reuses it
            // and PaletteIsShow reads that panel's IsShow.
            ClosePanel(panel);
        }

        #region Private Delegate functions

        /// <summary>
        /// Nothing is written to the persisted settings; the handler only traces the event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnPaletteSetSave(object a, PalettePersistEventArgs b)
        {
            DebugWrite("SAVE");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnPaletteSetLoad(object a, PalettePersistEventArgs b)
        {
            DebugWrite("LOAD");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnPaletteSetStateChanged(object a, PaletteSetStateEventArgs b)
        {
            // Only the transition to Hide is acted on; every other new state returns immediately.
            if (GetNewState(b) != StateEventIndex.Hide)
            {
                return;
            }
            // Nothing to clear when no panel has been created yet.
            if (palettes == null || GetPaletteCount(palettes) <= 0)
            {
                return;
            }
            foreach (PalettePanel current in palettes.Values)
            {
                // Panels without a PaletteObj are skipped; a PaletteObj that is not a PaletteBase
                // makes ClearPalette throw InvalidCastException.
                if (GetPaletteObj(current) != null)
                {
                    ClearPalette(GetPaletteObj(current));
                }
            }
        }

        #endregion

        /// <summary>
        /// Every member of the class is static, so an instance carries no state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PaletteTools()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPaletteSetCount(object a)
        {
            return ((PaletteSet)a).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPaletteSetStyle(object a, PaletteSetStyles b)
        {
            ((PaletteSet)a).Style = b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPaletteSetSize(object a, Size b)
        {
            ((PaletteSet)a).Size = b;
        }

        /// <summary>
        /// Cast to Window rather than PaletteSet because Visible is reached through the Window base
        /// type that PaletteSet derives from.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWindowVisible(object a, bool b)
        {
            ((Window)a).Visible = b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetKeepFocus(object a, bool b)
        {
            ((PaletteSet)a).KeepFocus = b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDockEnabled(object a, DockSides b)
        {
            ((PaletteSet)a).DockEnabled = b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDock(object a, DockSides b)
        {
            ((PaletteSet)a).Dock = b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddStateChangedHandler(object a, object b)
        {
            ((PaletteSet)a).StateChanged += (PaletteSetStateEventHandler)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddLoadHandler(object a, object b)
        {
            ((PaletteSet)a).Load += (PalettePersistEventHandler)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddSaveHandler(object a, object b)
        {
            ((PaletteSet)a).Save += (PalettePersistEventHandler)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitPaletteSet()
        {
            SetupPaletteSet();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPanelType(object a, emPaletteType value)
        {
            ((PalettePanel)a).PaletteType = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowPanel(object a)
        {
            ((PalettePanel)a).Show();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClosePanel(object a)
        {
            ((PalettePanel)a).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DebugWrite(object a)
        {
            // Debug.WriteLine is conditional on the DEBUG symbol, so these traces vanish from
            // release builds.
            Debug.WriteLine((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static StateEventIndex GetNewState(object a)
        {
            return ((PaletteSetStateEventArgs)a).NewState;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPaletteCount(object a)
        {
            return ((Dictionary<emPaletteType, PalettePanel>)a).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPaletteObj(object a)
        {
            return ((PalettePanel)a).PaletteObj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]


        internal static void ClearPalette(object a)
        {
            ((PaletteBase)a).Clear();
        }

        /// <summary>
        /// A fresh Guid is returned on every call; it is used only to build the palette set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Guid NewToolId()
        {
            return Guid.NewGuid();
        }
    }
}
