// Stand-in for the maker's web service: runs WebApiServer until standard input closes or Ctrl+C.
using System;
using System.Threading;

namespace WebApi
{
    /// <summary>
    /// WebApi.exe [address] [folder]: answers on the address (default http://127.0.0.1:18080/, the one in the plug-in's
    /// settings.json) and keeps the rows in folder/webapi.json (in memory when no folder is given).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefix = "http://127.0.0.1:18080/";
            string folder = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                {
                    prefix = arg;
                }
                else
                {
                    folder = arg;
                }
            }
            WebApiServer server = new WebApiServer(folder);
            server.Start(prefix);
            Console.WriteLine("WebApi stand-in on " + prefix + (folder == null ? " (rows in memory)" : " (rows in " + folder + ")"));

            ManualResetEvent done = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            Thread input = new Thread(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }
                done.Set();
            });
            input.IsBackground = true;
            input.Start();
            done.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
