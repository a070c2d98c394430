/*
 * Uploads a local file to the fixed OSS bucket through an OssClient built once from
 * AppInstance.OssEndpoint. BeginPutObjectProgress runs the whole upload on the caller's thread and
 * returns when it ends. It forwards each transfer progress report to OnUploadProgress, then raises
 * either OnUploadError or OnUploadComplete.
 */
using Aliyun.OSS;
using System;
using System.IO;

namespace ZenleVio.Upload
{
    /// <summary>
    /// 阿里云OSS文件上传
    /// </summary>
    public class AliOssUpload
    {
        /// <summary>
        /// 存储空间名称
        /// </summary>
        private const string BucketName = "zenlevio";
        /// <summary>
        /// 访问密钥（原密钥不在本代码中）
        /// </summary>
        private const string AccessKeyId = "";
        private const string AccessKeySecret = "";

        private OssClient client = null;

        /// <summary>
        /// Handlers run synchronously inside BeginPutObjectProgress, on the caller's thread.
        /// </summary>
        public event OssFileUploadProgress OnUploadProgress = null; //上传进度
        public event OssFileUploadError OnUploadError = null; //上传出错
        public event OssFileUploadComplete OnUploadComplete = null; //上传完成

        /// <summary>
        /// 构造函数，服务地址取自设置 OssEndpoint
        /// </summary>
        public AliOssUpload()
        {
            client = new OssClient(FSCommon.AppInstance.OssEndpoint, AccessKeyId, AccessKeySecret);
        }

        /// <summary>
        /// 上传本地文件到 key，上传中报告进度，结束时报告完成或出错
        /// </summary>
        /// <param name="key"></param>
        /// <param name="localPath"></param>
        public void BeginPutObjectProgress(string key, string localPath)
        {
            try
            {
                // Any exception, including a missing or locked local file, is caught below; the
                // using closes the file whether the upload succeeds or fails.
                using (FileStream fs = File.Open(localPath, FileMode.Open, FileAccess.Read))
                {
                    PutObjectRequest request = new PutObjectRequest(BucketName, key, fs);
                    request.StreamTransferProgress += StreamProgressCallback;
                    client.PutObject(request);
                }
            }
            catch (Exception ex)
            {
                if (OnUploadError != null)
                {
                    OnUploadError(ex);
                }
                // Returning here keeps a failed upload from also reporting completion; with no
                // error subscriber, the exception is dropped.
                return;
            }
            if (OnUploadComplete != null)
            {
                OnUploadComplete();
            }
        }

        /// <summary>
        /// 上传进度
        /// </summary>
        private void StreamProgressCallback(object sender, StreamTransferProgressArgs args)
        {
            if (OnUploadProgress != null)
            {
                OnUploadProgress(args);
            }
        }
    }
}
