/*
 * Edits a multi-line text, or just shows it when read-only; OK copies the box into returnTxt and
 * closes with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenleVio.Property
{
    /// <summary>
    /// 长文本编辑窗口：确定时由returnTxt返回编辑后的文字；只读时只能查看
    /// </summary>
    public class FrmTxtEditor : Form
    {
        /// <summary>
        /// 确定时的文字
        /// </summary>
        public string returnTxt = string.Empty;

        private TextBox tbText;
        private Panel panel1;
        private Button btnOK;
        private Button btnClose;

        public FrmTxtEditor(string text, bool readOnly)
        {
            InitializeComponent();
            this.tbText.Text = text;
            this.tbText.ReadOnly = readOnly;
            // Presetting returnTxt means a cancelled dialog still yields the text it was given.
            this.returnTxt = text;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.returnTxt = this.tbText.Text;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// AcceptsReturn lets Enter add a line break inside the box.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbText = new TextBox();
            this.panel1 = new Panel();
            this.btnOK = new Button();
            this.btnClose = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbText
            // 
            this.tbText.AcceptsReturn = true;
            this.tbText.Dock = DockStyle.Fill;
            this.tbText.Multiline = true;
            this.tbText.Name = "tbText";
            this.tbText.ScrollBars = ScrollBars.Vertical;
            this.tbText.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOK.Location = new Point(218, 8);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "确定(&Q)";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(301, 8);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 25);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "关闭(&C)";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(384, 41);
            this.panel1.TabIndex = 1;
            // 
            // FrmTxtEditor
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(384, 261);
            this.Controls.Add(this.tbText);
            this.Controls.Add(this.panel1);
            this.Name = "FrmTxtEditor";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "文本编辑";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
