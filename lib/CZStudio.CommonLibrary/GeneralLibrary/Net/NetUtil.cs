using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

namespace CZStudio.CommonLibrary.GeneralLibrary.Net
{
    /// <summary>
    /// 网络工具：whether the maker's services can be reached.
    /// </summary>
    public static class NetUtil
    {
        /// <summary>
        /// How long one service may take to accept a connection.
        /// </summary>
        private const int ConnectTimeout = 1000;

        /// <summary>
        /// True when a network connection other than the loopback is up, or, without one, when
        /// a service named in the settings file next to this library
        /// (Resources\Config\settings.json, e.g. the web service on 127.0.0.1) accepts a
        /// connection.
        /// </summary>
        public static bool IsConnectInternet()
        {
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
        /// The http(s) addresses in the settings file, one per host and port; none when the file
        /// is missing or unreadable.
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
        /// True when host:port accepts a TCP connection within the timeout.
        /// </summary>
        private static bool CanConnect(string host, int port)
        {
            using (TcpClient client = new TcpClient())
            {
                try
                {
                    IAsyncResult result = client.BeginConnect(host, port, null, null);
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
