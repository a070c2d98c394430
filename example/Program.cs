using System;
using System.Collections.Concurrent;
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

            // One reader owns standard input: a typed line answers the prompt that waits for it (the editor reads
            // Console.In), else the UI thread runs it as the next command, in the order typed.
            TextReader typed = Console.In;
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Console.SetIn(new LineQueueReader(lines));
            WindowsFormsSynchronizationContext ui = new WindowsFormsSynchronizationContext();
            Thread input = new Thread(() =>
            {
                string line;
                while ((line = typed.ReadLine()) != null)
                {
                    lines.Add(line);
                    ui.Post(_ =>
                    {
                        string next;
                        if (lines.TryTake(out next))
                        {
                            AcApp.DocumentManager.MdiActiveDocument?.SendStringToExecute(next + " ", true, false, true);
                        }
                    }, null);
                }
                // End of input cancels a waiting prompt, then quits.
                lines.CompleteAdding();
                ui.Post(_ =>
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

    /// <summary>Console.In of the host: each ReadLine takes the next typed line, waiting for it; null after end of input.</summary>
    internal sealed class LineQueueReader : TextReader
    {
        private readonly BlockingCollection<string> lines;

        internal LineQueueReader(BlockingCollection<string> lines)
        {
            this.lines = lines;
        }

        public override string ReadLine()
        {
            string line;
            return lines.TryTake(out line, Timeout.Infinite) ? line : null;
        }
    }
}
