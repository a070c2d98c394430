// Stand-in for the Aliyun OSS SDK's PutObjectRequest: what to store, where, and whom to tell of the progress.
using System;
using System.IO;

namespace Aliyun.OSS
{
    /// <summary>
    /// One object to upload: bucket, key and content stream.
    /// </summary>
    public class PutObjectRequest
    {
        public PutObjectRequest(string bucketName, string key, Stream content)
        {
            BucketName = bucketName;
            Key = key;
            Content = content;
        }

        public string BucketName { get; set; }

        public string Key { get; set; }

        public Stream Content { get; set; }

        /// <summary>Called after every chunk stored.</summary>
        public EventHandler<StreamTransferProgressArgs> StreamTransferProgress { get; set; }
    }
}
