using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace ZenleVio.Example
{
    /// <summary>
    /// The host's part: opens a drawing in the stand-in host, loads the plug-in as AutoCAD would, and sends each
    /// line typed on standard input to the active document as command text.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            AcApp.DocumentManager.Add("acad.dwt");
            Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZenleVio.dll"));
            Type[] types;
            try
            {
                types = plugin.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Types that name WPF (the ribbon) do not load under Mono; the host skips them.
                types = ex.Types;
            }
            Type startType = types.First(t => t != null && typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract);
            IExtensionApplication start = (IExtensionApplication)Activator.CreateInstance(startType);
            start.Initialize();
            Console.WriteLine("Loaded " + startType.FullName + "; type a command per line, end of input quits.");

            WindowsFormsSynchronizationContext ui = new WindowsFormsSynchronizationContext();
            Thread input = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string text = line;
                    ui.Send(_ => AcApp.DocumentManager.MdiActiveDocument?.SendStringToExecute(text + " ", true, false, true), null);
                }
                ui.Send(_ =>
                {
                    start.Terminate();
                    Application.Exit();
                }, null);
            });
            input.IsBackground = true;
            input.Start();
            Application.Run();
        }
    }
}
