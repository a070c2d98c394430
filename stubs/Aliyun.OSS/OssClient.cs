// Stand-in for the Aliyun OSS SDK's OssClient: the storage server is a local folder named by the endpoint.
using System;
using System.IO;

namespace Aliyun.OSS
{
    /// <summary>
    /// OSS client. The endpoint is a file:// address or a folder path (relative to the folder of this DLL);
    /// each bucket is a sub-folder of it and each object a file at its key under the bucket. Keys are not checked.
    /// </summary>
    public class OssClient
    {
        /// <summary>Bytes copied per progress report.</summary>
        private const int ChunkSize = 8192;

        private readonly string root;

        /// <summary>The access key is not checked.</summary>
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            Uri uri;
            if (Uri.TryCreate(endpoint, UriKind.Absolute, out uri) && uri.IsFile)
            {
                root = uri.LocalPath;
            }
            else
            {
                root = Path.Combine(Path.GetDirectoryName(typeof(OssClient).Assembly.Location), endpoint);
            }
        }

        /// <summary>
        /// Stores the request's content as the object bucket/key, replacing any object of that key, and reports
        /// the bytes stored so far to the request's StreamTransferProgress after every chunk.
        /// </summary>
        public void PutObject(PutObjectRequest putObjectRequest)
        {
            string path = Path.Combine(root, putObjectRequest.BucketName, putObjectRequest.Key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Stream content = putObjectRequest.Content;
            long total = content.Length;
            long transferred = 0;
            byte[] buffer = new byte[ChunkSize];
            using (FileStream file = File.Create(path))
            {
                int count;
                while ((count = content.Read(buffer, 0, buffer.Length)) > 0)
                {
                    file.Write(buffer, 0, count);
                    transferred += count;
                    if (putObjectRequest.StreamTransferProgress != null)
                    {
                        putObjectRequest.StreamTransferProgress(this, new StreamTransferProgressArgs(transferred, total));
                    }
                }
            }
        }
    }
}
