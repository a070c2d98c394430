using System.Windows;
using App = Autodesk.AutoCAD.ApplicationServices.Application;
using FSCommon;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 浮动面板
    /// </summary>
    public class PalettePanel
    {
        private emPaletteType _paletteType = emPaletteType.Preset;

        private PaletteBase _paletteObj = null;

        public Autodesk.AutoCAD.Windows.PaletteSet ps = null;

        private Autodesk.AutoCAD.Windows.Palette _palette = null;

        private string paletteName = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ps"></param>
        public PalettePanel(Autodesk.AutoCAD.Windows.PaletteSet ps)
        {
            this.ps = ps;
        }

        /// <summary>
        /// 是否显示浮动面板
        /// </summary>
        public bool IsShow
        {
            // This reads the visibility of the palette's own set, and it stays false until Show
            // has added this panel's palette.
            get { return ps != null && _palette != null && _palette.PaletteSet.Visible; }
        }

        /// <summary>
        /// 获取面板类型
        /// </summary>
        public emPaletteType PaletteType
        {
            get
            {
                return _paletteType;
            }
            set
            {
                // Each set builds a new panel object, and only Show adds it to the set. Preset and
                // unknown types leave the panel object null, so Show returns without adding
                // anything.
                switch (value)
                {
                    case emPaletteType.Tool:
                        paletteName = "工具栏";
                        _paletteObj = new ToolPalette();
                        break;
                    case emPaletteType.CAD:
                        paletteName = "对象属性";
                        _paletteObj = new EntityPalette();
                        break;
                    case emPaletteType.Compose:
                        paletteName = "成套组合"; 
                        _paletteObj = new ComposePalette();
                        break;
                    default:
                        _paletteObj = null;
                        break;
                }
                _paletteType = value;
            }
        }

        /// <summary>
        /// 获取浮动面板索引
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public int PaletteIndex(emPaletteType type)
        {
            int index = 0;

            // Tabs are added in the order the panels are first shown, so the index is the position
            // of this type's palette in the set. Preset and unknown types fall back to the first tab.
            PalettePanel panel = PaletteTools.GetPalette(type);
            int i = 0;
            foreach (var obj in this.ps)
            {
                if (panel != null && obj == panel._palette)
                {
                    index = i;
                }
                i++;
            }

            return index;
        }

        /// <summary>
        /// 当前显示的面板对象
        /// </summary>
        public PaletteBase PaletteObj
        {
            get 
            {
                return this._paletteObj;
            }
        }

        /// <summary>
        /// 激活此面板
        /// </summary>
        /// <param name="type"></param>
        public void Active(emPaletteType type)
        {
            // Showing goes through the CAD panel (this panel while no CAD panel is registered), so the
            // shared palette set is visible before a tab index is activated. If it were already
            // showing, Show is skipped.
            PalettePanel prePalette = PaletteTools.GetPalette(emPaletteType.CAD) ?? this;

            if (!prePalette.IsShow)
            {
                prePalette.Show();
            }

            // The index is the tab's position in the set, whatever order the panels were shown in.
            this.ps.Activate(PaletteIndex(type));
        }

        /// <summary>
        /// 显示浮动面板
        /// </summary>
        public void Show()
        {
            //面板对象为空，或者是预置条件面板
            if (_paletteType == emPaletteType.Preset || this._paletteObj == null)
            {
                return;
            }

            // The flag is true when no palette with this name is in the set yet, so a repeat Show
            // adds no duplicate tab and does not call Init twice.
            bool isNew = !PaletteExists(paletteName);

            if (isNew)
            {
                _palette = this.ps.Add(paletteName, this._paletteObj);

                // Init runs once, right after the palette is added to the set.
                this._paletteObj.Init();
            }

            // Visibility is only set when the set is hidden, so a repeat Show on a visible set
            // changes nothing.
            bool isHidden = !ps.Visible;

            if (isHidden)
            {
                this.ps.Visible = true;
            }
        }

        /// <summary>
        /// 是否存在相关名称的面板
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool PaletteExists(string name)
        {
            bool result = false;

            bool isEmpty = ps.Count == 0;

            if (!isEmpty)
            {
                foreach (var obj in this.ps)
                {
                    Autodesk.AutoCAD.Windows.Palette item = (Autodesk.AutoCAD.Windows.Palette)obj;

                    if (item == null) continue;

                    if (item.Name == name)
                    {
                        result = true;
                        break;
                    }

                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// 隐藏浮动面板
        /// </summary>
        public void Hide()
        {
            // This hides the whole shared set, not just this panel's tab.
            this.ps.Visible = false;
        }

        /// <summary>
        /// 关闭面板
        /// </summary>
        public void Close()
        {
            // 面板对象清空内容，再隐藏面板集（面板仍留在面板集中，再次显示时沿用）
            if (this._paletteObj != null)
            {
                this._paletteObj.Close();
            }
            Hide();
        }
    }
}
