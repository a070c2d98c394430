/*
 * Edits two ordered lists of bay sizes, widths and depths, together with a pillar width, a steel
 * or concrete choice, label sides and starting label codes, and exposes them through public
 * fields. The constructor copies the incoming lists and loads the controls, and Load fills the
 * pick lists and binds the grid list box to the list chosen by the type radio buttons. Each edit
 * button changes GridWidths or GridDepths in place, then rebinds the list box through
 * BindGridList, refreshes the totals and redraws the preview with ShowCanvas. The OK handler
 * writes the remaining control values back into the fields and sets DialogResult.
 */
using FSCommon;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using CZStudio.CommonLibrary.GeneralLibrary;
namespace ZenleVio.Property {
    /// <summary>
    /// 轴网设置
    /// </summary>
    public class FrmGrid : Form {
        // 开间数组，进深数组
        public System.Collections.Generic.List<int> GridWidths = new System.Collections.Generic.List<int>();
        /// <summary>
        /// Order is significant: index 0 is the bay nearest the origin, and ShowCanvas adds the
        /// sizes up in list order to place the grid lines.
        /// </summary>
        public System.Collections.Generic.List<int> GridDepths = new System.Collections.Generic.List<int>();




        /// <summary>
        /// 其它参数
        /// </summary>
        public double PillarWidth = 0;
        /// <summary>
        /// Written from the material radio buttons only when OK passes validation.
        /// </summary>
        public bool IsSteel = false;



        // 标注方向

        public string W_TagDirection = "Bottom";
        /// <summary>
        /// Holds "Bottom" or "Top" for widths and "Left" or "Right" for depths, set by the
        /// constructor and by the radio click handlers.
        /// </summary>
        public string D_TagDirection = "Left";
        /// <summary>
        /// 标注起始编号
        /// </summary>
        public int wcode_start = 1;//横向起始编号
        /// <summary>
        /// Both start codes change only on OK, and only when an item is picked in the matching
        /// combo box; otherwise they keep 1 and 'A'.
        /// </summary>
        public char hcode_start = 'A';//纵向起始编号


        /// <summary>
        /// load
        /// </summary>
        public FrmGrid(System.Collections.Generic.List<int> _GridWidths, System.Collections.Generic.List<int> _GridDepths, double width, bool isSteel,
            string WDirection, string HDirection) {
            // Must run first, because every later step writes to controls that it creates.
            InitializeComponent();

            // ToList makes a new list, so edits never touch the caller's list; with null input the
            // form keeps its own empty list.
            if (_GridWidths != null)
                GridWidths = _GridWidths.ToList();

            if (_GridDepths != null)
                GridDepths = _GridDepths.ToList();

            // A width of 0 counts as unset and becomes 800.
            if (width == 0)
                width = 800;
            this.PillarWidth = width;
            // The text box is parsed again on OK, so this field only holds the starting value
            // until then.
            this.tbPillarWidth.Text = width.ToString();

            this.IsSteel = isSteel;

            // Exactly one material button is checked, which the OK handler relies on to pick
            // IsSteel.
            if (isSteel)
                rbSteel.Checked = true;
            else
                rbConcrete.Checked = true;

            //方向 
            if (string.IsNullOrEmpty(WDirection))
                WDirection = "Bottom";
            if (string.IsNullOrEmpty(HDirection))
                HDirection = "Left";
            W_TagDirection = WDirection;
            D_TagDirection = HDirection;

            // Any value other than "Bottom" checks the top button, and any value other than "Left"
            // checks the right button.
            if (WDirection == "Bottom") {
                radioButton_W_Bottom.Checked = true;
                radioButton_W_Top.Checked = false;
            }
            else {
                radioButton_W_Bottom.Checked = false;
                radioButton_W_Top.Checked = true;
            }
            if (HDirection == "Left") {
                radioButton_D_Left.Checked = true;
                radioButton_D_Right.Checked = false;
            }
            else {
                radioButton_D_Right.Checked = true;
                radioButton_D_Left.Checked = false;
            }


        }
        /// <summary>
        /// The pick lists are filled before binding, so the first selection events find their lists
        /// populated.
        /// </summary>
        void FrmGrid_Load(object sender, EventArgs e) {
            InitCountList();
            InitSizeList();
            // Calling the handler directly binds the grid list to whichever type is checked
            // (Width, by the designer default) and sets the list caption.
            radioButton_GridType_CheckedChanged(null, null);

            //初始化总尺寸
            ShowTotalSize();

            ShowCanvas();
        }

        /// <summary>
        /// 更新总尺寸
        /// </summary>
        void ShowTotalSize() {
            // Totals are summed from scratch each time; an empty list shows 0.
            this.label_TotalWidth.Text = this.GridWidths.Sum().ToString();
            this.label_TotalDepth.Text = this.GridDepths.Sum().ToString();
        }




        /// <summary>
        /// Converts model units to bitmap pixels: x is scaled and shifted 8 px right, y is scaled
        /// and flipped so model y grows upward from pixel row 207. With n = 60, (6000, 0) maps to
        /// (108, 207) and (0, 9000) maps to (8, 57).
        /// </summary>
        PointF ChangeToCanvasPoint(Point point, float n) {
            return new PointF(8f + point.X / n, 207f - point.Y / n);
        }

        void ShowCanvas() {
            List<int> widths_xy = new List<int>();//开间画线
            // Each list starts at 0 and holds running sums, giving one more grid line than there
            // are bays; widths 3000 and 4000 give lines at 0, 3000 and 7000.
            widths_xy.Add(0);
            List<int> heights_xy = new List<int>();//进深画线
            heights_xy.Add(0);
            foreach (var width in GridWidths) {
                widths_xy.Add(widths_xy.Last() + width);
            }
            foreach (var depth in GridDepths) {
                heights_xy.Add(heights_xy.Last() + depth);
            }

            // n is chosen so the longer total side spans 200 px, leaving about 8 px of margin in
            // the 216 px bitmap. For example, widths totalling 12000 against depths of 9000 give n
            // = 60. With no bays at all the total is taken as 1, so n is never zero.
            var n = Math.Max(Math.Max(widths_xy.Last(), heights_xy.Last()), 1) / 200f;//放大倍数

            // Matches the 216 × 216 picture box, so the image shows unscaled.
            Bitmap bg = new Bitmap(216, 216);
            Graphics g = Graphics.FromImage(bg);
            g.Clear(Color.Black);

            // The selected index points into whichever list the box is bound to, so the radio
            // check below chooses which list it indexes.
            var selected = this.listBox_GridList.SelectedIndex;
            if (selected != -1) {
                Brush brush = new SolidBrush(Color.Gray);
                if (radioButton_GridType_Width.Checked) {
                    // A width bay runs from its left grid line across its own width and fills the
                    // full bitmap height.
                    PointF bayLeft = ChangeToCanvasPoint(new Point(widths_xy[selected], 0), n);//选中开间
                    g.FillRectangle(brush, new RectangleF(bayLeft.X, 0f, GridWidths[selected] / n, bg.Height));
                }
                else if (radioButton_GridType_Depth.Checked) {
                    // The depth bay uses its upper line, selected + 1, because canvas y grows
                    // downward: with depths 4000 and 5000 and selection 1, the fill starts at the
                    // 9000 line and extends down by 5000 / n.
                    PointF bayTop = ChangeToCanvasPoint(new Point(0, heights_xy[selected + 1]), n);//选中进深
                    g.FillRectangle(brush, new RectangleF(0f, bayTop.Y, bg.Width, GridDepths[selected] / n));
                }
                brush.Dispose();
            }

            // Each grid line is drawn 2 px past the outermost lines at both ends, so the lines
            // cross visibly at the corners.
            Pen p = new Pen(Color.Red, 1f);
            foreach (int x in widths_xy) {
                PointF wu = ChangeToCanvasPoint(new Point(x, 0), n);
                // On the canvas +2 in y points down, below the y = 0 line.
                wu = new PointF(wu.X, wu.Y + 2f);
                PointF wd = ChangeToCanvasPoint(new Point(x, heights_xy.Last()), n);
                wd = new PointF(wd.X, wd.Y - 2f);
                g.DrawLine(p, wu, wd);
            }
            foreach (int y in heights_xy) {
                PointF hl = ChangeToCanvasPoint(new Point(0, y), n);
                hl = new PointF(hl.X - 2f, hl.Y);
                PointF hr = ChangeToCanvasPoint(new Point(widths_xy.Last(), y), n);
                hr = new PointF(hr.X + 2f, hr.Y);
                g.DrawLine(p, hl, hr);
            }

            //原点
            p.Color = Color.White;
            // A small white cross marks the model origin, which always falls at pixel (8, 207).
            PointF origin = ChangeToCanvasPoint(new Point(0, 0), n);
            g.DrawLine(p, new PointF(origin.X - 2f, origin.Y - 2f), new PointF(origin.X + 2f, origin.Y + 2f));
            g.DrawLine(p, new PointF(origin.X + 2f, origin.Y - 2f), new PointF(origin.X - 2f, origin.Y + 2f));

            p.Dispose();
            g.Dispose();
            // A new bitmap is built on every call and takes the place of the shown image.
            pictureBox_View.Image = bg;
        }

        /// <summary>
        /// 重新绑定开间或进深列表
        /// </summary>
        void BindGridList(int index) {
            // List<int> raises no change events, so setting DataSource to null and back is what
            // makes the box show the current contents after an edit.
            listBox_GridList.DataSource = null;
            if (radioButton_GridType_Width.Checked) {
                listBox_GridList.DataSource = GridWidths;
                // The index is clamped to the last item; -1, or an empty list, leaves nothing
                // selected. Setting SelectedIndex to a real item raises the selection handler,
                // which fills the editors and redraws.
                if (index > GridWidths.Count - 1)
                    index = GridWidths.Count - 1;
                listBox_GridList.SelectedIndex = index;
            }
            else if (radioButton_GridType_Depth.Checked) {
                listBox_GridList.DataSource = GridDepths;
                if (index > GridDepths.Count - 1)
                    index = GridDepths.Count - 1;
                listBox_GridList.SelectedIndex = index;
            }
        }

        void InitSizeList() {
            // Offers 1800 to 9900 in steps of 300, 28 entries; 10000 is never reached by the step.
            for (int size = 1800; size <= 10000; size = size + 300) {
                listBox_SizeList.Items.Add(size);
            }
        }

        void InitCountList() {
            // Offers counts 1 to 30.
            for (int count = 1; count <= 30; count++) {
                listBox_CountList.Items.Add(count);
            }
        }




        #region 事件


        /// <summary>
        /// 下一步执行按钮
        /// </summary>
        private void button_OK_Click(object sender, EventArgs e) {

            // Non-numeric pillar width shows a localized message and returns, so no field changes
            // and the dialog stays open.
            if (DataTypeHelper.IsDouble(this.tbPillarWidth.Text) == false) {
                FSCommon.Utilities.MsgBox(FSCommon.Internationalize.GetResourceString("ERR_MUSTINPUTNUM"));
                return;
            }

            this.PillarWidth = double.Parse(this.tbPillarWidth.Text);

            if (this.rbConcrete.Checked) {
                IsSteel = false;
            }
            else if (this.rbSteel.Checked) {
                IsSteel = true;
            }

            // Items are the digit strings "1" to "6", so int.Parse succeeds on any picked item.
            if (this.comboBox1.SelectedIndex != -1)
                this.wcode_start = int.Parse(this.comboBox1.SelectedItem.ToString());

            // Only the first character of the picked item, "A" to "F", is kept.
            if (this.comboBox2.SelectedIndex != -1)
                this.hcode_start = this.comboBox2.SelectedItem.ToString()[0];

            // Setting DialogResult on a modal form closes it.
            this.DialogResult = DialogResult.OK;

        }

        private void button_Cancel_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// 单个删除开间或进深
        /// </summary>
        private void button_Del_Click(object sender, EventArgs e) {
            // Nothing happens without a selection.
            int selectedindex = listBox_GridList.SelectedIndex;
            if (selectedindex == -1)
                return;

            if (radioButton_GridType_Width.Checked)
                GridWidths.RemoveAt(selectedindex);
            else if (radioButton_GridType_Depth.Checked)
                GridDepths.RemoveAt(selectedindex);

            // Rebinding at the same index selects the item that moved into the slot, or the new
            // last item when the last one was removed.
            BindGridList(selectedindex);

            //更新总尺寸
            ShowTotalSize();
            ShowCanvas();
        }
        /// <summary>
        /// 清空开间和进深
        /// </summary>
        private void button_Clear_Click(object sender, EventArgs e) {
            // Both lists are emptied, whichever type is shown.
            GridWidths.Clear();
            GridDepths.Clear();

            // Passing -1 leaves no selection, and the canvas falls back to its empty-grid scale.
            BindGridList(-1);

            ShowTotalSize();
            ShowCanvas();
        }
        /// <summary>
        /// 单个上移
        /// </summary>
        private void button_Up_Click(object sender, EventArgs e) {
            int selectedindex = listBox_GridList.SelectedIndex;

            // Covers both no selection (-1) and the first item, which has nothing above it.
            if (selectedindex < 1)
                return;

            if (radioButton_GridType_Width.Checked) {
                // Swaps the bay with its predecessor, and the selection follows it to previndex.
                int previndex = selectedindex - 1;
                int temp = GridWidths[selectedindex];
                GridWidths[selectedindex] = GridWidths[previndex];
                GridWidths[previndex] = temp;
                BindGridList(previndex);
            }
            else if (radioButton_GridType_Depth.Checked) {
                int previndex = selectedindex - 1;
                int temp = GridDepths[selectedindex];
                GridDepths[selectedindex] = GridDepths[previndex];
                GridDepths[previndex] = temp;
                listBox_GridList.DataSource = null;
                listBox_GridList.DataSource = GridDepths;
                BindGridList(previndex);
            }
            ShowCanvas();

        }
        /// <summary>
        /// 单个下移
        /// </summary>
        private void button_Down_Click(object sender, EventArgs e) {
            int selectedindex = this.listBox_GridList.SelectedIndex;
            if (selectedindex == -1)
                return;

            if (radioButton_GridType_Width.Checked) {
                var lastgridwidth = GridWidths.Count - 1;
                // The last bay has nothing below it to swap with.
                if (selectedindex == lastgridwidth)
                    return;

                int nextindex = selectedindex + 1;
                int temp = GridWidths[selectedindex];
                GridWidths[selectedindex] = GridWidths[nextindex];
                GridWidths[nextindex] = temp;
                listBox_GridList.DataSource = null;
                this.listBox_GridList.DataSource = GridWidths;
                // The selection follows the moved bay; setting it also raises the list's selection
                // handler.
                this.listBox_GridList.SelectedIndex = nextindex;
            }
            else if (radioButton_GridType_Depth.Checked) {
                var lastgriddepth = GridDepths.Count - 1;
                if (selectedindex == lastgriddepth)
                    return;

                int nextindex = selectedindex + 1;
                int temp = GridDepths[selectedindex];
                GridDepths[selectedindex] = GridDepths[nextindex];
                GridDepths[nextindex] = temp;
                listBox_GridList.DataSource = null;
                this.listBox_GridList.DataSource = GridDepths;
                this.listBox_GridList.SelectedIndex = nextindex;
            }
            ShowCanvas();
        }
        private void button_Add_Click(object sender, EventArgs e) {

            // Both editors must hold text; their TextChanged handlers keep them to digits, so the
            // parses below see only digits.
            if (textBox_Count.Text == "" || textBox_Size.Text == "")
                return;

            int count = int.Parse(this.textBox_Count.Text);
            int size = int.Parse(this.textBox_Size.Text);
            // The current selection is restored after adding, rather than moving to the new items.
            int selectedindex = listBox_GridList.SelectedIndex;

            // 处理
            if (radioButton_GridType_Width.Checked) {
                // New bays are always appended at the end, whatever is selected; a count of 0 adds
                // nothing.
                for (int i = 0; i < count; i++) {
                    GridWidths.Add(size);
                }
            }
            else if (radioButton_GridType_Depth.Checked) {
                for (int i = 0; i < count; i++) {
                    GridDepths.Add(size);
                }
            }

            BindGridList(selectedindex);
            ShowTotalSize();
            ShowCanvas();


        }
        /// <summary>
        ///替换按钮
        /// </summary>
        private void button_Replace_Click(object sender, EventArgs e) {
            if (textBox_Count.Text == "" || textBox_Size.Text == "")
                return;

            // Replace needs a selected bay to act on.
            int selectedindex = listBox_GridList.SelectedIndex;
            if (selectedindex == -1)
                return;

            int count = int.Parse(this.textBox_Count.Text);
            int size = int.Parse(this.textBox_Size.Text);

            // 处理
            if (radioButton_GridType_Width.Checked) {
                // The selected bay is replaced by count copies of size at the same position. A
                // count of 0 therefore just removes the bay.
                GridWidths.RemoveAt(selectedindex);
                for (int i = 0; i < count; i++) {
                    // Every copy is inserted at the same index, so [3000, 4000, 5000] with
                    // selection 1, count 2 and size 3600 becomes [3000, 3600, 3600, 5000].
                    GridWidths.Insert(selectedindex, size);
                }
            }
            else if (radioButton_GridType_Depth.Checked) {
                GridDepths.RemoveAt(selectedindex);
                for (int i = 0; i < count; i++) {
                    GridDepths.Insert(selectedindex, size);
                }
            }

            // The selection stays at the same index, clamped when the replacement removed the last
            // bay.
            BindGridList(selectedindex);
            ShowTotalSize();
            ShowCanvas();
        }

        /// <summary>
        /// 换进深或开间选中项
        /// </summary>
        private void listBox_GridList_SelectedIndexChanged(object sender, EventArgs e) {
            // -1 occurs while BindGridList clears and rebinds the box.
            if (listBox_GridList.SelectedIndex == -1) {
                return;
            }

            // Loads count 1 and the selected size into the editors, so Replace with no further
            // change puts back the same bay.
            textBox_Count.Text = "1";
            textBox_Size.Text = listBox_GridList.SelectedItem.ToString();

            ShowCanvas();
        }

        private void listBox_CountList_SelectedIndexChanged(object sender, EventArgs e) {
            textBox_Count.Text = listBox_CountList.SelectedItem.ToString();
        }

        private void listBox_SizeList_SelectedIndexChanged(object sender, EventArgs e) {
            textBox_Size.Text = listBox_SizeList.SelectedItem.ToString();
        }

        /// <summary>
        /// 数量只能是数字，最大100
        /// </summary>
        private void textBox_Count_TextChanged(object sender, EventArgs e) {
            // Keeps only ASCII digits and caps the value at 100, so "1a2" becomes "12" and "007"
            // becomes "7". Writing Text back raises this handler again, and the second pass finds
            // the text already clean.
            string digits = "";
            string text = textBox_Count.Text;
            for (int i = 0; i < text.Length; i++) {
                char ch = text[i];
                if (ch >= '0' && ch <= '9')
                    digits = digits + ch.ToString();
            }

            if (digits == "") {
                textBox_Count.Text = "";
                return;
            }

            int count = int.Parse(digits);
            if (count > 100)
                count = 100;
            textBox_Count.Text = count.ToString();
        }

        /// <summary>
        /// 尺寸只能是数字，最大10000
        /// </summary>
        private void textBox_Size_TextChanged(object sender, EventArgs e) {
            // Same filtering with a cap of 10000: "12345" becomes "10000", and "0" stays "0".
            string digits = "";
            string text = textBox_Size.Text;
            for (int i = 0; i < text.Length; i++) {
                char ch = text[i];
                if (ch >= '0' && ch <= '9')
                    digits = digits + ch.ToString();
            }

            if (digits == "") {
                textBox_Size.Text = "";
                return;
            }

            int size = int.Parse(digits);
            if (size > 10000)
                size = 10000;
            textBox_Size.Text = size.ToString();
        }

        #region 单选按钮

        /// <summary>
        /// Wired to both type buttons, so a switch raises it once for the button that is unchecked
        /// and once for the one that is checked. Each call rebinds with no selection and redraws.
        /// </summary>
        private void radioButton_GridType_CheckedChanged(object sender, EventArgs e) {
            if (radioButton_GridType_Width.Checked)
                label_SizeType.Text = "开间尺寸列表";
            else if (radioButton_GridType_Depth.Checked)
                label_SizeType.Text = "进深尺寸列表";

            BindGridList(-1);
            ShowCanvas();
        }


        /// <summary>
        /// The designer sets AutoCheck off on these buttons, so this handler checks them itself and
        /// records the side from the sender's control name.
        /// </summary>
        private void radioButton_W_Click(object sender, EventArgs e) {
            radioButton_W_Bottom.Checked = false;
            radioButton_W_Top.Checked = false;
            RadioButton radioButton = sender as RadioButton;
            if (radioButton.Name == "radioButton_W_Bottom") {
                radioButton_W_Bottom.Checked = true;
                W_TagDirection = "Bottom";
            }
            else if (radioButton.Name == "radioButton_W_Top") {
                radioButton_W_Top.Checked = true;
                W_TagDirection = "Top";
            }
        }

        /// <summary>
        /// Works like the width handler, for the Left and Right buttons.
        /// </summary>
        private void radioButton_D_Click(object sender, EventArgs e) {
            this.radioButton_D_Left.Checked = false;
            this.radioButton_D_Right.Checked = false;
            RadioButton radioButton = sender as RadioButton;
            if (radioButton.Name == "radioButton_D_Left") {
                this.radioButton_D_Left.Checked = true;
                D_TagDirection = "Left";
            }
            else if (radioButton.Name == "radioButton_D_Right") {
                this.radioButton_D_Right.Checked = true;
                D_TagDirection = "Right";
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Frees the designer component container when the form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 窗体设计

        private System.ComponentModel.IContainer components = null;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private GroupBox groupBox1;
        private RadioButton radioButton_GridType_Depth;
        private RadioButton radioButton_GridType_Width;
        private GroupBox groupBox2;
        private Label label_TotalDepth;
        private Label label_TotalWidth;
        private Label label2;
        private Label label1;
        private Panel panel1;
        private Label label4;
        private RadioButton rbSteel;
        private RadioButton rbConcrete;
        private TextBox tbPillarWidth;
        private Label label3;
        private TextBox textBox_Count;
        private ListBox listBox_CountList;
        private Label label5;
        private Button button_Down;
        private Label label6;
        private Button button_Clear;
        private TextBox textBox_Size;
        private Button button_Replace;
        private ListBox listBox_SizeList;
        private Button button_Up;
        private PictureBox pictureBox_View;
        private Button button_Del;
        private Label label_SizeType;
        private Button button_Add;
        private ListBox listBox_GridList;
        private GroupBox groupBox3;
        private RadioButton radioButton_D_Right;
        private Label label7;
        private RadioButton radioButton_D_Left;
        private RadioButton radioButton_W_Bottom;
        private Label label8;
        private RadioButton radioButton_W_Top;
        private Button button_OK;
        private Button button_Cancel;
        private ComboBox comboBox2;
        private ComboBox comboBox1;
        private Label label11;
        private Label label10;
        private Label label9;

        /// <summary>
        /// Creates and lays out the controls and wires their events. The default checks are Width
        /// type, concrete, bottom and left, the combo boxes offer "1" to "6" and "A" to "F", and
        /// the group holding the label-side buttons is hidden.
        /// </summary>
        private void InitializeComponent() {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton_GridType_Depth = new System.Windows.Forms.RadioButton();
            this.radioButton_GridType_Width = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label_TotalDepth = new System.Windows.Forms.Label();
            this.label_TotalWidth = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.rbSteel = new System.Windows.Forms.RadioButton();
            this.rbConcrete = new System.Windows.Forms.RadioButton();
            this.tbPillarWidth = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_Count = new System.Windows.Forms.TextBox();
            this.listBox_CountList = new System.Windows.Forms.ListBox();
            this.label5 = new System.Windows.Forms.Label();
            this.button_Down = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.button_Clear = new System.Windows.Forms.Button();
            this.textBox_Size = new System.Windows.Forms.TextBox();
            this.button_Replace = new System.Windows.Forms.Button();
            this.listBox_SizeList = new System.Windows.Forms.ListBox();
            this.button_Up = new System.Windows.Forms.Button();
            this.pictureBox_View = new System.Windows.Forms.PictureBox();
            this.button_Del = new System.Windows.Forms.Button();
            this.label_SizeType = new System.Windows.Forms.Label();
            this.button_Add = new System.Windows.Forms.Button();
            this.listBox_GridList = new System.Windows.Forms.ListBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.radioButton_D_Right = new System.Windows.Forms.RadioButton();
            this.label7 = new System.Windows.Forms.Label();
            this.radioButton_D_Left = new System.Windows.Forms.RadioButton();
            this.radioButton_W_Bottom = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.radioButton_W_Top = new System.Windows.Forms.RadioButton();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_View)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new System.Drawing.Point(8, 8);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(572, 324);
            this.tabControl1.TabIndex = 19;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.comboBox2);
            this.tabPage1.Controls.Add(this.comboBox1);
            this.tabPage1.Controls.Add(this.label11);
            this.tabPage1.Controls.Add(this.label10);
            this.tabPage1.Controls.Add(this.label9);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.button_Cancel);
            this.tabPage1.Controls.Add(this.button_OK);
            this.tabPage1.Controls.Add(this.panel1);
            this.tabPage1.Controls.Add(this.textBox_Count);
            this.tabPage1.Controls.Add(this.listBox_CountList);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.button_Down);
            this.tabPage1.Controls.Add(this.label6);
            this.tabPage1.Controls.Add(this.button_Clear);
            this.tabPage1.Controls.Add(this.textBox_Size);
            this.tabPage1.Controls.Add(this.button_Replace);
            this.tabPage1.Controls.Add(this.listBox_SizeList);
            this.tabPage1.Controls.Add(this.button_Up);
            this.tabPage1.Controls.Add(this.pictureBox_View);
            this.tabPage1.Controls.Add(this.button_Del);
            this.tabPage1.Controls.Add(this.label_SizeType);
            this.tabPage1.Controls.Add(this.button_Add);
            this.tabPage1.Controls.Add(this.listBox_GridList);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.tabPage1.Size = new System.Drawing.Size(564, 298);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "开间设置";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButton_GridType_Depth);
            this.groupBox1.Controls.Add(this.radioButton_GridType_Width);
            this.groupBox1.Location = new System.Drawing.Point(5, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(110, 81);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "开间/进深";
            // 
            // radioButton_GridType_Depth
            // 
            this.radioButton_GridType_Depth.AutoSize = true;
            this.radioButton_GridType_Depth.Location = new System.Drawing.Point(27, 51);
            this.radioButton_GridType_Depth.Name = "radioButton_GridType_Depth";
            this.radioButton_GridType_Depth.Size = new System.Drawing.Size(47, 16);
            this.radioButton_GridType_Depth.TabIndex = 1;
            this.radioButton_GridType_Depth.TabStop = true;
            this.radioButton_GridType_Depth.Text = "进深";
            this.radioButton_GridType_Depth.UseVisualStyleBackColor = true;
            this.radioButton_GridType_Depth.CheckedChanged += new System.EventHandler(this.radioButton_GridType_CheckedChanged);
            // 
            // radioButton_GridType_Width
            // 
            this.radioButton_GridType_Width.AutoSize = true;
            this.radioButton_GridType_Width.Checked = true;
            this.radioButton_GridType_Width.Location = new System.Drawing.Point(27, 25);
            this.radioButton_GridType_Width.Name = "radioButton_GridType_Width";
            this.radioButton_GridType_Width.Size = new System.Drawing.Size(47, 16);
            this.radioButton_GridType_Width.TabIndex = 0;
            this.radioButton_GridType_Width.TabStop = true;
            this.radioButton_GridType_Width.Text = "开间";
            this.radioButton_GridType_Width.UseVisualStyleBackColor = true;
            this.radioButton_GridType_Width.CheckedChanged += new System.EventHandler(this.radioButton_GridType_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label_TotalDepth);
            this.groupBox2.Controls.Add(this.label_TotalWidth);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Location = new System.Drawing.Point(5, 101);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(110, 84);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "总尺寸";
            // 
            // label_TotalDepth
            // 
            this.label_TotalDepth.AutoSize = true;
            this.label_TotalDepth.Location = new System.Drawing.Point(56, 54);
            this.label_TotalDepth.Name = "label_TotalDepth";
            this.label_TotalDepth.Size = new System.Drawing.Size(11, 12);
            this.label_TotalDepth.TabIndex = 3;
            this.label_TotalDepth.Text = "0";
            // 
            // label_TotalWidth
            // 
            this.label_TotalWidth.AutoSize = true;
            this.label_TotalWidth.Location = new System.Drawing.Point(56, 30);
            this.label_TotalWidth.Name = "label_TotalWidth";
            this.label_TotalWidth.Size = new System.Drawing.Size(11, 12);
            this.label_TotalWidth.TabIndex = 2;
            this.label_TotalWidth.Text = "0";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 54);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 12);
            this.label2.TabIndex = 1;
            this.label2.Text = "进深:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "开间:";
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(479, 233);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(80, 40);
            this.button_Cancel.TabIndex = 16;
            this.button_Cancel.Text = "取消";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_OK
            // 
            this.button_OK.Location = new System.Drawing.Point(393, 233);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(80, 40);
            this.button_OK.TabIndex = 15;
            this.button_OK.Text = "确定";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.rbSteel);
            this.panel1.Controls.Add(this.rbConcrete);
            this.panel1.Controls.Add(this.tbPillarWidth);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Location = new System.Drawing.Point(6, 191);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(330, 32);
            this.panel1.TabIndex = 17;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(124, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(17, 12);
            this.label4.TabIndex = 4;
            this.label4.Text = "mm";
            // 
            // rbSteel
            // 
            this.rbSteel.AutoSize = true;
            this.rbSteel.Location = new System.Drawing.Point(252, 7);
            this.rbSteel.Name = "rbSteel";
            this.rbSteel.Size = new System.Drawing.Size(59, 16);
            this.rbSteel.TabIndex = 3;
            this.rbSteel.Text = "钢结构";
            this.rbSteel.UseVisualStyleBackColor = true;
            // 
            // rbConcrete
            // 
            this.rbConcrete.AutoSize = true;
            this.rbConcrete.Checked = true;
            this.rbConcrete.Location = new System.Drawing.Point(176, 7);
            this.rbConcrete.Name = "rbConcrete";
            this.rbConcrete.Size = new System.Drawing.Size(59, 16);
            this.rbConcrete.TabIndex = 2;
            this.rbConcrete.TabStop = true;
            this.rbConcrete.Text = "混凝土";
            this.rbConcrete.UseVisualStyleBackColor = true;
            // 
            // tbPillarWidth
            // 
            this.tbPillarWidth.Location = new System.Drawing.Point(57, 5);
            this.tbPillarWidth.Name = "tbPillarWidth";
            this.tbPillarWidth.Size = new System.Drawing.Size(61, 21);
            this.tbPillarWidth.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 10);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "柱子宽";
            // 
            // textBox_Count
            // 
            this.textBox_Count.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.textBox_Count.Location = new System.Drawing.Point(121, 25);
            this.textBox_Count.MaxLength = 2;
            this.textBox_Count.Name = "textBox_Count";
            this.textBox_Count.Size = new System.Drawing.Size(50, 21);
            this.textBox_Count.TabIndex = 2;
            this.textBox_Count.TextChanged += new System.EventHandler(this.textBox_Count_TextChanged);
            // 
            // listBox_CountList
            // 
            this.listBox_CountList.FormattingEnabled = true;
            this.listBox_CountList.ItemHeight = 12;
            this.listBox_CountList.Location = new System.Drawing.Point(121, 61);
            this.listBox_CountList.Name = "listBox_CountList";
            this.listBox_CountList.Size = new System.Drawing.Size(50, 124);
            this.listBox_CountList.TabIndex = 1;
            this.listBox_CountList.SelectedIndexChanged += new System.EventHandler(this.listBox_CountList_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(130, 5);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(29, 12);
            this.label5.TabIndex = 0;
            this.label5.Text = "数量";
            // 
            // button_Down
            // 
            this.button_Down.Location = new System.Drawing.Point(96, 266);
            this.button_Down.Name = "button_Down";
            this.button_Down.Size = new System.Drawing.Size(86, 27);
            this.button_Down.TabIndex = 14;
            this.button_Down.Text = "下移";
            this.button_Down.UseVisualStyleBackColor = true;
            this.button_Down.Click += new System.EventHandler(this.button_Down_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(194, 5);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(29, 12);
            this.label6.TabIndex = 3;
            this.label6.Text = "尺寸";
            // 
            // button_Clear
            // 
            this.button_Clear.Location = new System.Drawing.Point(187, 266);
            this.button_Clear.Name = "button_Clear";
            this.button_Clear.Size = new System.Drawing.Size(86, 27);
            this.button_Clear.TabIndex = 13;
            this.button_Clear.Text = "全清";
            this.button_Clear.UseVisualStyleBackColor = true;
            this.button_Clear.Click += new System.EventHandler(this.button_Clear_Click);
            // 
            // textBox_Size
            // 
            this.textBox_Size.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.textBox_Size.Location = new System.Drawing.Point(178, 25);
            this.textBox_Size.MaxLength = 5;
            this.textBox_Size.Name = "textBox_Size";
            this.textBox_Size.Size = new System.Drawing.Size(60, 21);
            this.textBox_Size.TabIndex = 4;
            this.textBox_Size.TextChanged += new System.EventHandler(this.textBox_Size_TextChanged);
            // 
            // button_Replace
            // 
            this.button_Replace.Location = new System.Drawing.Point(96, 233);
            this.button_Replace.Name = "button_Replace";
            this.button_Replace.Size = new System.Drawing.Size(86, 27);
            this.button_Replace.TabIndex = 12;
            this.button_Replace.Text = "替换";
            this.button_Replace.UseVisualStyleBackColor = true;
            this.button_Replace.Click += new System.EventHandler(this.button_Replace_Click);
            // 
            // listBox_SizeList
            // 
            this.listBox_SizeList.FormattingEnabled = true;
            this.listBox_SizeList.ItemHeight = 12;
            this.listBox_SizeList.Location = new System.Drawing.Point(178, 61);
            this.listBox_SizeList.Name = "listBox_SizeList";
            this.listBox_SizeList.Size = new System.Drawing.Size(60, 124);
            this.listBox_SizeList.TabIndex = 5;
            this.listBox_SizeList.SelectedIndexChanged += new System.EventHandler(this.listBox_SizeList_SelectedIndexChanged);
            // 
            // button_Up
            // 
            this.button_Up.Location = new System.Drawing.Point(6, 266);
            this.button_Up.Name = "button_Up";
            this.button_Up.Size = new System.Drawing.Size(86, 27);
            this.button_Up.TabIndex = 11;
            this.button_Up.Text = "上移";
            this.button_Up.UseVisualStyleBackColor = true;
            this.button_Up.Click += new System.EventHandler(this.button_Up_Click);
            // 
            // pictureBox_View
            // 
            this.pictureBox_View.BackColor = System.Drawing.Color.Black;
            this.pictureBox_View.Location = new System.Drawing.Point(342, 5);
            this.pictureBox_View.Name = "pictureBox_View";
            this.pictureBox_View.Size = new System.Drawing.Size(216, 216);
            this.pictureBox_View.TabIndex = 6;
            this.pictureBox_View.TabStop = false;
            // 
            // button_Del
            // 
            this.button_Del.Location = new System.Drawing.Point(187, 233);
            this.button_Del.Name = "button_Del";
            this.button_Del.Size = new System.Drawing.Size(86, 27);
            this.button_Del.TabIndex = 10;
            this.button_Del.Text = "删除";
            this.button_Del.UseVisualStyleBackColor = true;
            this.button_Del.Click += new System.EventHandler(this.button_Del_Click);
            // 
            // label_SizeType
            // 
            this.label_SizeType.AutoSize = true;
            this.label_SizeType.Location = new System.Drawing.Point(251, 5);
            this.label_SizeType.Name = "label_SizeType";
            this.label_SizeType.Size = new System.Drawing.Size(77, 12);
            this.label_SizeType.TabIndex = 7;
            this.label_SizeType.Text = "开间尺寸列表";
            // 
            // button_Add
            // 
            this.button_Add.Location = new System.Drawing.Point(5, 233);
            this.button_Add.Name = "button_Add";
            this.button_Add.Size = new System.Drawing.Size(86, 27);
            this.button_Add.TabIndex = 9;
            this.button_Add.Text = "加入";
            this.button_Add.UseVisualStyleBackColor = true;
            this.button_Add.Click += new System.EventHandler(this.button_Add_Click);
            // 
            // listBox_GridList
            // 
            this.listBox_GridList.FormattingEnabled = true;
            this.listBox_GridList.ItemHeight = 12;
            this.listBox_GridList.Location = new System.Drawing.Point(243, 25);
            this.listBox_GridList.Name = "listBox_GridList";
            this.listBox_GridList.Size = new System.Drawing.Size(92, 160);
            this.listBox_GridList.TabIndex = 8;
            this.listBox_GridList.SelectedIndexChanged += new System.EventHandler(this.listBox_GridList_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.radioButton_D_Right);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.radioButton_D_Left);
            this.groupBox3.Controls.Add(this.radioButton_W_Bottom);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.radioButton_W_Top);
            this.groupBox3.Location = new System.Drawing.Point(11, 371);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBox3.Size = new System.Drawing.Size(553, 52);
            this.groupBox3.TabIndex = 20;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "平面轴网标注";
            this.groupBox3.Visible = false;
            // 
            // radioButton_D_Right
            // 
            this.radioButton_D_Right.AutoCheck = false;
            this.radioButton_D_Right.AutoSize = true;
            this.radioButton_D_Right.Location = new System.Drawing.Point(338, 20);
            this.radioButton_D_Right.Name = "radioButton_D_Right";
            this.radioButton_D_Right.Size = new System.Drawing.Size(47, 16);
            this.radioButton_D_Right.TabIndex = 5;
            this.radioButton_D_Right.Text = "右部";
            this.radioButton_D_Right.UseVisualStyleBackColor = true;
            this.radioButton_D_Right.Click += new System.EventHandler(this.radioButton_D_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(13, 22);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(59, 12);
            this.label7.TabIndex = 0;
            this.label7.Text = "开间标注:";
            // 
            // radioButton_D_Left
            // 
            this.radioButton_D_Left.AutoCheck = false;
            this.radioButton_D_Left.AutoSize = true;
            this.radioButton_D_Left.Checked = true;
            this.radioButton_D_Left.Location = new System.Drawing.Point(285, 20);
            this.radioButton_D_Left.Name = "radioButton_D_Left";
            this.radioButton_D_Left.Size = new System.Drawing.Size(47, 16);
            this.radioButton_D_Left.TabIndex = 4;
            this.radioButton_D_Left.TabStop = true;
            this.radioButton_D_Left.Text = "左部";
            this.radioButton_D_Left.UseVisualStyleBackColor = true;
            this.radioButton_D_Left.Click += new System.EventHandler(this.radioButton_D_Click);
            // 
            // radioButton_W_Bottom
            // 
            this.radioButton_W_Bottom.AutoCheck = false;
            this.radioButton_W_Bottom.AutoSize = true;
            this.radioButton_W_Bottom.Checked = true;
            this.radioButton_W_Bottom.Location = new System.Drawing.Point(79, 20);
            this.radioButton_W_Bottom.Name = "radioButton_W_Bottom";
            this.radioButton_W_Bottom.Size = new System.Drawing.Size(47, 16);
            this.radioButton_W_Bottom.TabIndex = 1;
            this.radioButton_W_Bottom.Text = "底部";
            this.radioButton_W_Bottom.UseVisualStyleBackColor = true;
            this.radioButton_W_Bottom.Click += new System.EventHandler(this.radioButton_W_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(219, 22);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(59, 12);
            this.label8.TabIndex = 3;
            this.label8.Text = "进深标注:";
            // 
            // radioButton_W_Top
            // 
            this.radioButton_W_Top.AutoCheck = false;
            this.radioButton_W_Top.AutoSize = true;
            this.radioButton_W_Top.Location = new System.Drawing.Point(132, 20);
            this.radioButton_W_Top.Name = "radioButton_W_Top";
            this.radioButton_W_Top.Size = new System.Drawing.Size(47, 16);
            this.radioButton_W_Top.TabIndex = 2;
            this.radioButton_W_Top.Text = "顶部";
            this.radioButton_W_Top.UseVisualStyleBackColor = true;
            this.radioButton_W_Top.Click += new System.EventHandler(this.radioButton_W_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(276, 233);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(59, 12);
            this.label9.TabIndex = 18;
            this.label9.Text = "标注起始:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(284, 254);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(23, 12);
            this.label10.TabIndex = 19;
            this.label10.Text = "横:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(284, 276);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(23, 12);
            this.label11.TabIndex = 20;
            this.label11.Text = "竖:";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6"});
            this.comboBox1.Location = new System.Drawing.Point(310, 249);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(50, 20);
            this.comboBox1.TabIndex = 21;
            // 
            // comboBox2
            // 
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Items.AddRange(new object[] {
            "A",
            "B",
            "C",
            "D",
            "E",
            "F"});
            this.comboBox2.Location = new System.Drawing.Point(310, 273);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(50, 20);
            this.comboBox2.TabIndex = 22;
            // 
            // FrmGrid
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(589, 337);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.groupBox3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmGrid";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "轴线设置";
            this.Load += new System.EventHandler(this.FrmGrid_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_View)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
