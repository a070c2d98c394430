/*
 * Callback signatures for an Aliyun OSS upload's completion, failure exception and stream-transfer
 * progress.
 */
using System;
using System.Windows.Forms;
using Aliyun.OSS;

namespace ZenleVio.Upload
{
    public delegate void OssFileUploadComplete();
    public delegate void OssFileUploadError(Exception ex);
    public delegate void OssFileUploadProgress(StreamTransferProgressArgs args);
}
