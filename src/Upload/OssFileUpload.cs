/*
 * Wraps an Aliyun OSS upload of one local drawing file in a WinForms control that shows the file
 * name, a status line and a percentage progress bar. UploadFile checks the project, fills an
 * UploadFileItem with the remote key, size and design hours, hooks the uploader's events and
 * starts the transfer. Progress events move the bar. On completion the item is posted as JSON to a
 * web API, and only if the reply reports OK or 200 is the project saved and OnOssFileComplete
 * raised. IsUploading stays true from the start of a transfer until the completion or error
 * handler runs.
 */
using Aliyun.OSS;
using CZStudio.CommonLibrary.GeneralLibrary.Serializer;
using ZenleVio.CAD;
using FSCommon;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ZenleVio.Upload
{
    /// <summary>
    /// 阿里云OSS文件上传控件
    /// </summary>
    public class OssFileUpload : UserControl
    {
        /// <summary>
        /// Each instance of this control has its own uploader, so one control's handlers never
        /// react to another control's upload. Each call to UploadFile hooks its events.
        /// </summary>
        private AliOssUpload _upload = null;
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 上传状态
        /// </summary>
        public bool IsUploading { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public OssFileUpload()
        {
            InitializeComponent();
            if (!DesignMode)
            {
                // This runs after InitializeComponent because it writes to the labels and the
                // progress bar that it creates.
                ResetControl();
            }
        }

        /// <summary>
        /// Upload metadata that is built by UploadFile and posted by SaveUploadFileInfo; one
        /// instance is reused, and its fields are overwritten on each call.
        /// </summary>
        UploadFileItem _upItem = null;
        /// <summary>
        /// The project passed to the latest UploadFile call; HandleUploadComplete saves it only
        /// after the metadata post succeeds.
        /// </summary>
        ProjectItem _pi = null;

        /// <summary>
        /// Raised only after the metadata post succeeds and the project info is saved, never after
        /// an error or a rejected post.
        /// </summary>
        public event OssFileUploadComplete OnOssFileComplete = null; //文件上传成功之后的事件
        /// <summary>
        /// 状态的重置
        /// </summary>
        public void ResetControl()
        {
            // The 0 to 100 range matches the percentage that HandleUploadProgress writes into
            // Value.
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;
            progressBar.Value = 0;
            SetName("None");
            SetStatus("等待数据上传");
        }
        /// <summary>
        /// 设置文件名
        /// </summary>
        /// <param name="name"></param>
        public void SetName(string name)
        {
            lblName.Text = "文件名称：" + name;
        }
        /// <summary>
        /// 设置当前文件的状态
        /// </summary>
        /// <param name="status"></param>
        public void SetStatus(string status)
        {
            lblStatus.Text = "上传状态：" + status;
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="pi"></param>
        /// <param name="filePath"></param>
        public void UploadFile(ProjectItem pi, string filePath)
        {
            _pi = pi;
            // A missing project or empty PROJECT_ID shows a message and returns before FilePath,
            // the labels or the uploader are touched.
            if (_pi == null || string.IsNullOrEmpty(_pi.PROJECT_ID))
            {
                FSCommon.Utilities.MsgBox(FSCommon.Internationalize.GetResourceString("ERR_NOTSELPROJ"));
                return;
            }

            this.FilePath = filePath;
            this.SetName(Path.GetFileName(filePath));
            SetStatus("waiting......");
            string fileName = Path.GetFileName(filePath);
            // FileInfo.Length throws if the file does not exist, so a missing path stops the call
            // here before any upload starts.
            FileInfo fi = new FileInfo(filePath);
            // The remote key is the project id, then a fixed folder path, then the bare file name;
            // for example PROJECT_ID "P1" and "C:\a\plan.dwg" give "P1/设计文档/方案图纸/plan.dwg".
            string saveAs = _pi.PROJECT_ID + "/设计文档/方案图纸/" + fileName;
            if (_upItem == null)
                _upItem = new UploadFileItem();
            _upItem.project_id = _pi.PROJECT_ID;
            _upItem.filePath = saveAs;
            _upItem.fileLen = fi.Length;
            _upItem.catalogNo = "007017";
            // END_DATETIME is written on the project item here, but it is persisted only if
            // HandleUploadComplete reaches SaveProjectInfo.
            _pi.END_DATETIME = CAD.ProjectTools.RecordEndDateTime();
            _upItem.duration = _pi.CalcDesignHours();

            if (_upload == null)
            {
                _upload = new AliOssUpload();
            }
            // Removing before adding keeps each handler attached at most once on this control's
            // uploader. A repeat upload from this control would otherwise raise progress, error
            // and completion events twice.
            _upload.OnUploadProgress -= this.HandleUploadProgress;
            _upload.OnUploadError -= HandleUploadError;
            _upload.OnUploadComplete -= this.HandleUploadComplete;
            _upload.OnUploadProgress += this.HandleUploadProgress;
            _upload.OnUploadError += HandleUploadError;
            _upload.OnUploadComplete += this.HandleUploadComplete;

            // This is cleared by HandleUploadError or HandleUploadComplete, whichever the uploader
            // raises.
            this.IsUploading = true;
            SetStatus("uploading......");
            _upload.BeginPutObjectProgress(saveAs, filePath);
        }
        /// <summary>
        /// 上传进度
        /// </summary>
        /// <param name="args"></param>
        private void HandleUploadProgress(StreamTransferProgressArgs args)
        {
            this.progressBar.Maximum = 100;
            this.progressBar.Minimum = 0;
            // This gives whole percent by integer division; for example 512 of 2048 bytes gives
            // 51200 / 2048 = 25.
            this.progressBar.Value = Convert.ToInt16(args.TransferredBytes * 100 / args.TotalBytes);
            // Pending window messages are processed so the bar and labels repaint during the
            // transfer.
            Application.DoEvents();
        }
        /// <summary>
        /// 保存上传文件的信息
        /// </summary>
        /// <returns></returns>
        private bool SaveUploadFileInfo()
        {
            bool r = false;
            SetStatus("save......");
            if (_upItem != null)
            {
                // Null members are left out of the JSON sent to the web API.
                string jsonData = JsonHelper.SerializeNotNull(_upItem);
                string activeUrl = FSCommon.AppInstance.SaveDetailFileInfoUrl;
                string result = FSCommon.Utilities.PostData(activeUrl, jsonData, Encoding.UTF8, true, "application/json", "POST", 1200000);
                if (!string.IsNullOrEmpty(result))
                {
                    FSCommon.WebAPIResult_Base web = (FSCommon.WebAPIResult_Base)JsonHelper.DeSerialize(result, typeof(FSCommon.WebAPIResult_Base));
                    // Success needs a non-empty reply that deserializes and has a status of "OK"
                    // or "200"; any other reply counts as failure.
                    if (web != null && ("OK".Equals(web.status) || "200".Equals(web.status)))
                    {
                        r = true;
                    }
                    else
                    {
                        r = false;
                    }
                }
                else
                {
                    r = false;
                }
            }
            else
            {
                r = false;
            }
            return r;
        }
        /// <summary>
        /// 上传过程中出错
        /// </summary>
        /// <param name="ex"></param>
        private void HandleUploadError(Exception ex)
        {
            this.IsUploading = false;
            // The status label is not changed here, so it still reads "uploading......" after an
            // error.
            FSCommon.MessageBox.Show(ex.Message);
        }
        /// <summary>
        /// 上传成功
        /// </summary>
        private void HandleUploadComplete()
        {
            // The metadata is posted before anything else, so a failed post skips saving the
            // project and raising OnOssFileComplete.
            if (!this.SaveUploadFileInfo())
            {
                this.SetStatus("failure......");
                FSCommon.Utilities.MsgBox(FSCommon.Internationalize.GetResourceString("ERR_FILEUPLOAD_FAIL"));
            }
            else
            {
                SetStatus("complete......");
                CAD.ProjectTools.SaveProjectInfo(this._pi);
                FSCommon.Utilities.MsgBox(FSCommon.Internationalize.GetResourceString("DIA_FILEUPLOAD_COMPLETE"));
                if (OnOssFileComplete != null)
                {
                    OnOssFileComplete();
                }
            }
            // This is cleared on both branches, so a failed metadata post also ends the uploading
            // state.
            this.IsUploading = false;
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base Control.Dispose also disposes the child label and progress bar controls.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoEllipsis = true;
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(4, 3);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(161, 12);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "文件名称：xxxxxxxxxxxx.dwg";
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(4, 22);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(143, 12);
            this.lblStatus.TabIndex = 1;
            this.lblStatus.Text = "上传状态：等待文件上传.";
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar.Location = new System.Drawing.Point(0, 42);
            this.progressBar.Name = "progressBar1";
            this.progressBar.Size = new System.Drawing.Size(273, 23);
            this.progressBar.TabIndex = 2;
            // 
            // OssFileUpload
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblName);
            this.Name = "OssFileUpload";
            this.Size = new System.Drawing.Size(273, 65);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// SetName and SetStatus write these labels with a fixed prefix before the value.
        /// </summary>
        private Label lblName;
        private Label lblStatus;
        private ProgressBar progressBar;
    }
}
