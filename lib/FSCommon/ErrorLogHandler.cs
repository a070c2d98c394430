/*
 * Appends exception details to error.log in an FSCommon folder under the temp path. Any error
 * raised while logging is swallowed, so it can be called from catch blocks.
 */
using System;
using System.IO;
using System.Text;

namespace FSCommon
{
    /// <summary>
    /// 错误日志：追加写入临时目录下的 FSCommon/error.log
    /// </summary>
    public static class ErrorLogHandler
    {
        private static readonly object locker = new object();

        /// <summary>
        /// 记录异常（时间、消息和堆栈）；写日志失败时不影响调用方
        /// </summary>
        public static void LogException(Exception ex)
        {
            if (ex == null)
            {
                return;
            }
            try
            {
                string folder = Path.Combine(Path.GetTempPath(), "FSCommon");
                Directory.CreateDirectory(folder);
                string text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ex.GetType().FullName + ": " + ex.Message
                    + Environment.NewLine + ex.StackTrace + Environment.NewLine + Environment.NewLine;
                // The lock keeps appends from threads in this process from interleaving. It has no
                // effect on other processes writing the same file.
                lock (locker)
                {
                    File.AppendAllText(Path.Combine(folder, "error.log"), text, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
