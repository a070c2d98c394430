using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using ZenleVio.CAD;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace ZenleVio.Tests
{
    /// <summary>
    /// What the tests need of the host: a new drawing, the lines a user types, and a hand that closes message boxes.
    /// </summary>
    internal static class TestHost
    {
        private static Timer closer;

        /// <summary>Captions of the modal dialogs closed since the last call of NewDrawing.</summary>
        public static readonly List<string> Dialogs = new List<string>();

        /// <summary>When set, a test answers the modal dialogs of its type itself; it returns true for those it answered.</summary>
        public static Func<Form, bool> Answering;

        /// <summary>Opens a new drawing in the stand-in host and makes it the active one.</summary>
        public static Document NewDrawing()
        {
            if (closer == null)
            {
                closer = new Timer { Interval = 50 };
                closer.Tick += (s, e) => CloseDialogs();
                closer.Start();
                // The palettes live as long as the test domain; they are disposed while the display is still there,
                // since Mono's finalizers would dispose their tool strips' hosted boxes after it is gone.
                AppDomain.CurrentDomain.DomainUnload += (s, e) =>
                {
                    foreach (PalettePanel panel in PaletteTools.palettes.Values)
                    {
                        panel.PaletteObj.Dispose();
                    }
                };
            }
            Dialogs.Clear();
            return AcApp.DocumentManager.Add("acad.dwt");
        }

        /// <summary>The lines the user types at the following prompts and drags.</summary>
        public static void Answer(params string[] lines)
        {
            Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
        }

        /// <summary>A modal dialog runs a message loop on the test's thread, so the timer closes it there.</summary>
        private static void CloseDialogs()
        {
            List<Form> open = new List<Form>();
            foreach (Form form in System.Windows.Forms.Application.OpenForms)
            {
                if (form.Modal)
                {
                    open.Add(form);
                }
            }
            foreach (Form form in open)
            {
                if (Answering != null && Answering(form))
                {
                    continue;
                }
                Dialogs.Add(form.Text);
                form.Close();
            }
        }
    }
}
