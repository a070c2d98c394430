// Stand-in for the AutoCAD .NET API: the ribbon palette set and the ribbon data classes (Autodesk.Windows).
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>Access to the host's ribbon; the stand-in creates it on first use.</summary>
    public static class RibbonServices
    {
        private static RibbonPaletteSet ribbonPaletteSet;

        public static RibbonPaletteSet RibbonPaletteSet
        {
            get { return ribbonPaletteSet ?? (ribbonPaletteSet = new RibbonPaletteSet()); }
        }
    }

    /// <summary>The palette set that holds the ribbon control.</summary>
    public class RibbonPaletteSet : PaletteSet
    {
        internal RibbonPaletteSet() : base("Ribbon", Guid.NewGuid())
        {
        }

        public Autodesk.Windows.RibbonControl RibbonControl { get; } = new Autodesk.Windows.RibbonControl();
    }
}

namespace Autodesk.Windows
{
    /// <summary>The ribbon: a list of tabs.</summary>
    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
    }

    /// <summary>A ribbon tab holding panels.</summary>
    public class RibbonTab
    {
        public string Title { get; set; }

        public string Id { get; set; }

        public bool IsActive { get; set; }

        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();
    }

    /// <summary>A ribbon panel showing its source.</summary>
    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    /// <summary>The titled item list of a ribbon panel.</summary>
    public class RibbonPanelSource
    {
        public string Title { get; set; }

        public ObservableCollection<RibbonItem> Items { get; } = new ObservableCollection<RibbonItem>();
    }

    /// <summary>Size of a ribbon item.</summary>
    public enum RibbonItemSize
    {
        Standard = 0,
        Large = 1
    }

    /// <summary>Base of every ribbon item.</summary>
    public class RibbonItem
    {
        public string Text { get; set; }

        public RibbonItemSize Size { get; set; }

        public bool ShowImage { get; set; }

        public bool ShowText { get; set; }

        public object ToolTip { get; set; }
    }

    /// <summary>A row of items inside a panel.</summary>
    public class RibbonRowPanel : RibbonItem
    {
        public ObservableCollection<RibbonItem> Items { get; } = new ObservableCollection<RibbonItem>();
    }

    /// <summary>Ends a row in a row panel.</summary>
    public class RibbonRowBreak : RibbonItem
    {
    }

    /// <summary>A button that runs its command handler with its parameter.</summary>
    public class RibbonButton : RibbonItem
    {
        public ImageSource Image { get; set; }

        public ImageSource LargeImage { get; set; }

        public Orientation Orientation { get; set; }

        public ICommand CommandHandler { get; set; }

        public object CommandParameter { get; set; }
    }
}
