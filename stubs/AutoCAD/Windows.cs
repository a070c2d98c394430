// Stand-in for the AutoCAD .NET API: host windows, palette sets (a Windows Forms window with one tab per palette) and context menu data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.Runtime;

// The tests click what the stand-in has no window for: the object context menu.
[assembly: InternalsVisibleTo("ZenleVio.Tests")]

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>A host window; the documents owner gives one to each document.</summary>
    public class Window : DisposableWrapper
    {
        private bool visible;

        protected internal Window()
        {
        }

        /// <summary>The native handle; a document window of the stand-in has none.</summary>
        public virtual IntPtr Handle
        {
            get { return IntPtr.Zero; }
        }

        public virtual bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
    }

    /// <summary>Sides a palette set may dock to.</summary>
    [Flags]
    public enum DockSides
    {
        Left = 0x1000,
        Right = 0x2000,
        Top = 0x4000,
        Bottom = 0x8000
    }

    /// <summary>Palette set decorations.</summary>
    [Flags]
    public enum PaletteSetStyles
    {
        ShowCloseButton = 0x20
    }

    /// <summary>The state a palette set changed to.</summary>
    public enum StateEventIndex
    {
        Hide = 0,
        Show = 1
    }

    /// <summary>Arguments of PaletteSet.StateChanged.</summary>
    public class PaletteSetStateEventArgs : EventArgs
    {
        public PaletteSetStateEventArgs(StateEventIndex newState)
        {
            NewState = newState;
        }

        public StateEventIndex NewState { get; }
    }

    /// <summary>Arguments of PaletteSet.Load and PaletteSet.Save.</summary>
    public class PalettePersistEventArgs : EventArgs
    {
    }

    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    public delegate void PalettePersistEventHandler(object sender, PalettePersistEventArgs e);

    /// <summary>One tab of a palette set.</summary>
    public class Palette
    {
        private readonly TabPage page;

        internal Palette(PaletteSet set, TabPage page)
        {
            PaletteSet = set;
            this.page = page;
        }

        public PaletteSet PaletteSet { get; }

        public string Name
        {
            get { return page.Text; }
        }
    }

    /// <summary>A tool window holding one tab per palette; the form is created when first needed.</summary>
    public class PaletteSet : Window, IEnumerable<Palette>
    {
        private readonly List<Palette> palettes = new List<Palette>();
        private Form form;
        private TabControl tabs;
        private bool shown;
        private bool loaded;
        private string name;
        private Size size = new Size(300, 400);
        private PaletteSetStyles style;
        private DockSides dock;

        /// <summary>A set with a title; the id (under which the host keeps its place and size) is not used here.</summary>
        public PaletteSet(string name, Guid id)
        {
            this.name = name;
        }

        public event PaletteSetStateEventHandler StateChanged;

        public event PalettePersistEventHandler Load;

        public event PalettePersistEventHandler Save;

        public Size Size
        {
            get { return form != null ? form.Size : size; }
            set { size = value; Apply(); }
        }

        public PaletteSetStyles Style
        {
            get { return style; }
            set { style = value; Apply(); }
        }

        public DockSides Dock
        {
            get { return dock; }
            set { dock = value; Apply(); }
        }

        public DockSides DockEnabled { get; set; }

        public bool KeepFocus { get; set; }

        public int Count
        {
            get { return palettes.Count; }
        }

        public override IntPtr Handle
        {
            get { return EnsureForm().Handle; }
        }

        /// <summary>Shows (without blocking) or hides the window and raises StateChanged on a change.</summary>
        public override bool Visible
        {
            get { return shown; }
            set
            {
                if (value == shown)
                {
                    return;
                }
                shown = value;
                if (value)
                {
                    Form f = EnsureForm();
                    if (!loaded)
                    {
                        loaded = true;
                        Load?.Invoke(this, new PalettePersistEventArgs());
                    }
                    f.Show();
                }
                else if (form != null)
                {
                    form.Hide();
                }
                StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
            }
        }

        /// <summary>Adds a tab holding the control, docked to fill it.</summary>
        public Palette Add(string name, Control control)
        {
            EnsureForm();
            TabPage page = new TabPage(name);
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            tabs.TabPages.Add(page);
            Palette palette = new Palette(this, page);
            palettes.Add(palette);
            return palette;
        }

        /// <summary>Selects the tab at the index.</summary>
        public void Activate(int index)
        {
            if (index < 0 || index >= palettes.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            tabs.SelectedIndex = index;
        }

        public IEnumerator<Palette> GetEnumerator()
        {
            return palettes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private Form EnsureForm()
        {
            if (form != null)
            {
                return form;
            }
            form = new Form
            {
                FormBorderStyle = FormBorderStyle.SizableToolWindow,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.Manual,
                MinimizeBox = false,
                MaximizeBox = false
            };
            tabs = new TabControl { Dock = DockStyle.Fill };
            form.Controls.Add(tabs);
            // The close button hides the set (raising Save and StateChanged); it is never disposed by it.
            form.FormClosing += (s, e) =>
            {
                if (e.CloseReason != CloseReason.UserClosing)
                {
                    return;
                }
                e.Cancel = true;
                Save?.Invoke(this, new PalettePersistEventArgs());
                Visible = false;
            };
            Apply();
            return form;
        }

        /// <summary>Copies the settings onto the form and places it on its docked side of the screen.</summary>
        private void Apply()
        {
            if (form == null)
            {
                return;
            }
            form.Text = name;
            form.ControlBox = (style & PaletteSetStyles.ShowCloseButton) != 0;
            form.Size = size;
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            switch (dock)
            {
                case DockSides.Left:
                    form.Bounds = new Rectangle(area.Left, area.Top, size.Width, area.Height);
                    break;
                case DockSides.Right:
                    form.Bounds = new Rectangle(area.Right - size.Width, area.Top, size.Width, area.Height);
                    break;
                case DockSides.Top:
                    form.Bounds = new Rectangle(area.Left, area.Top, area.Width, size.Height);
                    break;
                case DockSides.Bottom:
                    form.Bounds = new Rectangle(area.Left, area.Bottom - size.Height, area.Width, size.Height);
                    break;
            }
        }
    }

    /// <summary>Items added to the host's right-click menu.</summary>
    public class ContextMenuExtension
    {
        public List<MenuItem> MenuItems { get; } = new List<MenuItem>();
    }

    /// <summary>One context menu entry; the stand-in shows no right-click menu, so only PerformClick clicks it.</summary>
    public class MenuItem
    {
        public MenuItem(string text)
        {
            Text = text;
        }

        public event EventHandler Click;

        public string Text { get; set; }

        internal void PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }
}
