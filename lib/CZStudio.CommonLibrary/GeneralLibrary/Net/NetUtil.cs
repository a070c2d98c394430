/*
 * Decides whether the machine is online in two stages. It first checks the operating system's
 * network-available flag. If that is false or cannot be read, it tries a TCP connect to each http
 * or https address in settings.json beside the assembly and stops at the first that answers. The
 * addresses are read again on every call and probed one after another, each probe waiting up to
 * ConnectTimeout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

namespace CZStudio.CommonLibrary.GeneralLibrary.Net
{
    /// <summary>
    /// 网络工具
    /// </summary>
    public static class NetUtil
    {
        /// <summary>
        /// 连接一个服务的超时（毫秒）
        /// </summary>
        private const int ConnectTimeout = 1000;

        /// <summary>
        /// 是否联网：有环回以外的网络连接，或者设置文件（Resources\Config\settings.json）中的某个服务可以连接
        /// </summary>
        public static bool IsConnectInternet()
        {
            // An exception from the availability query is swallowed so that the settings-based
            // probe still runs.
            try
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    return true;
                }
            }
            catch (NetworkInformationException)
            {
            }

            foreach (Uri uri in GetServiceUris())
            {
                if (CanConnect(uri.Host, uri.Port))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 设置文件中的http(s)地址，每个主机和端口一个
        /// </summary>
        private static List<Uri> GetServiceUris()
        {
            List<Uri> uris = new List<Uri>();
            string folder = Path.GetDirectoryName(typeof(NetUtil).Assembly.Location);
            string file = Path.Combine(Path.Combine(Path.Combine(folder, "Resources"), "Config"), "settings.json");
            if (!File.Exists(file))
            {
                return uris;
            }

            JObject settings;
            try
            {
                settings = JObject.Parse(File.ReadAllText(file));
            }
            catch (Exception)
            {
                return uris;
            }
            foreach (JProperty property in settings.Properties())
            {
                Uri uri;
                // Only top-level string values that parse as absolute http or https URIs count;
                // nested objects, numbers and other schemes are skipped.
                if (property.Value.Type != JTokenType.String
                    || !Uri.TryCreate((string)property.Value, UriKind.Absolute, out uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    continue;
                }
                if (!uris.Exists(u => u.Host == uri.Host && u.Port == uri.Port))
                {
                    uris.Add(uri);
                }
            }
            return uris;
        }

        /// <summary>
        /// 能否在超时内连接host:port
        /// </summary>
        private static bool CanConnect(string host, int port)
        {
            using (TcpClient client = new TcpClient())
            {
                try
                {
                    IAsyncResult result = client.BeginConnect(host, port, null, null);
                    // If the connect has not finished within ConnectTimeout, the probe reports
                    // false; the using block disposes the client on the way out.
                    if (!result.AsyncWaitHandle.WaitOne(ConnectTimeout))
                    {
                        return false;
                    }
                    client.EndConnect(result);
                    return client.Connected;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }
    }
}
