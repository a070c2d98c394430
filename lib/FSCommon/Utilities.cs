/*
 * Static helpers for the plugin: install folders of this assembly or of the caller, UTF-8 file
 * reading, message boxes, GUID strings, GZip unpacking, HTTP requests and price-permission checks.
 * ReadFile and PostData log exceptions through ErrorLogHandler and return null instead of
 * throwing, so callers must check for null. Both path helpers go through FolderOf, which falls
 * back to the application base directory and always ends the folder with a separator, so a file
 * name can be appended directly.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace FSCommon
{
    /// <summary>
    /// 通用工具：路径、文件、提示框、GUID、解压、HTTP请求、价格权限
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// 插件DLL所在目录（FSCommon.dll与插件DLL放在同一目录），末尾带目录分隔符
        /// </summary>
        public static string GetDllPath()
        {
            return FolderOf(typeof(Utilities).Assembly);
        }

        /// <summary>
        /// 调用方程序集所在目录，末尾带目录分隔符
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentPath()
        {
            return FolderOf(Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// 以UTF-8读取文本文件的全部内容；文件不存在或读取失败时返回null
        /// </summary>
        public static string ReadFile(string path)
        {
            try
            {
                // A null, empty or missing path returns null without logging; only exceptions
                // thrown while reading are logged.
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    return null;
                }
                return File.ReadAllText(path, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                ErrorLogHandler.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// 显示提示信息
        /// </summary>
        public static void MsgBox(string message)
        {
            System.Windows.Forms.MessageBox.Show(message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 显示确定/取消选择框，返回用户的选择
        /// </summary>
        public static DialogResult SelectBox(string message)
        {
            return System.Windows.Forms.MessageBox.Show(message, "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        }

        /// <summary>
        /// 新的GUID字符串
        /// </summary>
        public static string GuidString()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 由新GUID生成的16位十六进制字符串
        /// </summary>
        public static string GuidTo16String()
        {
            byte[] bytes = Guid.NewGuid().ToByteArray();
            // XOR folds the 16 GUID bytes into one 64-bit value, and "x16" pads it to exactly 16
            // lowercase hex digits, so 0x1A becomes "000000000000001a".
            long value = BitConverter.ToInt64(bytes, 0) ^ BitConverter.ToInt64(bytes, 8);
            return value.ToString("x16");
        }

        /// <summary>
        /// 解压数据库FILE_CONTENT中以GZip压缩的内容；不是GZip数据时原样返回
        /// </summary>
        public static byte[] UnCompressed(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            // 0x1F 0x8B are the GZip magic bytes; data shorter than two bytes or without them is
            // returned as the same array, unchanged.
            if (data.Length < 2 || data[0] != 0x1F || data[1] != 0x8B)
            {
                return data;
            }
            using (MemoryStream input = new MemoryStream(data))
            using (GZipStream zip = new GZipStream(input, CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                // The whole stream is unpacked into memory; a damaged GZip body throws from here,
                // because this method has no catch.
                zip.CopyTo(output);
                return output.ToArray();
            }
        }

        /// <summary>
        /// 以表单方式（application/x-www-form-urlencoded，UTF-8）POST数据，返回响应文本；失败时返回null
        /// </summary>
        /// <param name="url">服务地址</param>
        /// <param name="postData">表单内容，如 a=1&amp;b=2</param>
        /// <param name="keepAlive">是否保持连接</param>
        /// <param name="timeout">超时（毫秒）</param>
        public static string PostData(string url, string postData, bool keepAlive, int timeout)
        {
            // Form-post shortcut: UTF-8, the form content type and the POST method.
            return PostData(url, postData, Encoding.UTF8, keepAlive, "application/x-www-form-urlencoded", "POST", timeout);
        }

        /// <summary>
        /// 发送HTTP请求，返回响应文本；失败时返回null
        /// </summary>
        /// <param name="url">服务地址</param>
        /// <param name="postData">请求内容</param>
        /// <param name="encoding">请求与响应的编码</param>
        /// <param name="keepAlive">是否保持连接</param>
        /// <param name="contentType">内容类型，如 application/json</param>
        /// <param name="method">请求方法，如 POST</param>
        /// <param name="timeout">超时（毫秒）</param>
        public static string PostData(string url, string postData, Encoding encoding, bool keepAlive, string contentType, string method, int timeout)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // An empty method falls back to POST.
                request.Method = string.IsNullOrEmpty(method) ? "POST" : method;
                request.KeepAlive = keepAlive;
                // Timeout limits connecting and getting the response; ReadWriteTimeout limits
                // reading and writing the streams. Both take the same value, in milliseconds.
                request.Timeout = timeout;
                request.ReadWriteTimeout = timeout;
                // The charset comes from the encoding, so with UTF-8 the header reads
                // "application/json; charset=utf-8".
                request.ContentType = contentType + "; charset=" + encoding.WebName;

                // GET requests send no body; any other method writes postData, where null becomes
                // an empty body with ContentLength 0.
                if (!"GET".Equals(request.Method, StringComparison.OrdinalIgnoreCase))
                {
                    byte[] body = encoding.GetBytes(postData ?? string.Empty);
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }

                // A non-success HTTP status makes GetResponse throw WebException, which the catch
                // below turns into null.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, encoding))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                ErrorLogHandler.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// 当前登录用户是否有成本价（内部价）权限。没有登录服务，所以一律无权限
        /// </summary>
        public static bool IsIniorPriceAuth()
        {
            return false;
        }

        /// <summary>
        /// 当前登录用户是否有销售价权限。没有登录服务，所以一律无权限
        /// </summary>
        public static bool IsSalePriceAuth()
        {
            return false;
        }

        /// <summary>
        /// 程序集所在目录，末尾带目录分隔符
        /// </summary>
        private static string FolderOf(Assembly assembly)
        {
            // If no directory can be taken from the assembly location, the application base
            // directory is used instead.
            string folder = Path.GetDirectoryName(assembly.Location);
            if (string.IsNullOrEmpty(folder))
            {
                folder = AppDomain.CurrentDomain.BaseDirectory;
            }
            // Both separators are checked so a folder that already ends with a backslash is not
            // given a second one.
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()) && !folder.EndsWith("\\"))
            {
                folder += Path.DirectorySeparatorChar;
            }
            return folder;
        }
    }
}
