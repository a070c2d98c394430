// Stand-in for the Aliyun OSS SDK's StreamTransferProgressArgs: how far an upload has got.
using System;

namespace Aliyun.OSS
{
    /// <summary>
    /// Bytes transferred so far out of the total.
    /// </summary>
    public class StreamTransferProgressArgs : EventArgs
    {
        public StreamTransferProgressArgs(long transferredBytes, long totalBytes)
        {
            TransferredBytes = transferredBytes;
            TotalBytes = totalBytes;
        }

        public long TransferredBytes { get; private set; }

        public long TotalBytes { get; private set; }
    }
}
