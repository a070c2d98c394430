/*
 * Sends commands and LISP expressions to the active AutoCAD drawing, choosing a route by CAD
 * version: the COM document's SendCommand called through reflection, the managed
 * SendStringToExecute, or a native acedPostCommand export on CAD2004. The loader methods build
 * LISP strings with doubled backslashes and pass them to those senders. Load switches off CMDECHO
 * and FILEDIA around its work, restores them in a finally block, and deletes existing MyCustom
 * menu files when menus are configured.
 */
using System;
using FSConfig;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using System.Runtime.InteropServices;
using FSCommon;
using System.IO;

namespace ZenleVio.CAD
{
    public static class CommandTools
    {
        /// <summary>
        /// Binds a native export of acad.exe; only PostCommand calls it, and only when the version
        /// is CAD2004.
        /// </summary>
        [DllImport("acad.exe", EntryPoint = "?acedPostCommand@@YAHPB_W@Z", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern int acedPostCommand(string strExpr);

        public static void SendCommand(string cmd)
        {
            Document doc = BaseTools.ActiveDocument;
            // SendStringToExecute queues the string on the document's command line with activate
            // and echo on, instead of running it at once.
            doc.SendStringToExecute(cmd, true, false, true);
        }

        public static bool SendCommand(Document doc, params string[] args)
        {
            Type type = CompatibilityTools.GetAcadDocument(doc).GetType();
            try
            {
                object[] parameters = args;
                // The args array becomes the argument list of the COM SendCommand, so each string
                // is a separate argument.
                type.InvokeMember("SendCommand", System.Reflection.BindingFlags.InvokeMethod, //方法
                    null, CompatibilityTools.GetAcadDocument(doc), parameters);
                return true;
            }
            catch (System.Exception e0)
            {
                Console.WriteLine(e0.Message);
                try
                {
                    // If the reflective call throws, each string is queued one by one through
                    // SendStringToExecute.
                    foreach (string cmd in args)
                    {
                        SendCommand(cmd);
                    }
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            // True is returned only when the reflective call did not throw; the path through the
            // fallback always ends here with false.
            return false;
        }

        /// <summary>
        /// 执行AutoCAD命令
        /// </summary>
        /// <param name="strcmd"></param>
        public static void SendCommand(string[] strcmd)
        {
            try
            {
                Document doc = BaseTools.ActiveDocument;
                var ed = doc.Editor;

                Type type = CompatibilityTools.GetAcadDocument(doc).GetType();
                object[] parameters = strcmd;
                try
                {
                    type.InvokeMember("SendCommand", System.Reflection.BindingFlags.InvokeMethod, //方法
                        null, CompatibilityTools.GetAcadDocument(doc), parameters);
                }
                catch (System.Exception e)
                {
                    Console.WriteLine(e.Message);
                    // Errors from the COM call are only written to the console, while failures in
                    // getting the document reach the message box below.
                    return;
                }
            }
            catch (System.Exception ex)
            {
                CADUtilities.CADMsgBox(ex.Message);
            }
        }

        //用acedPostCommand发送CAD命令
        public static void PostCommand(this Editor ed, string expression)
        {
            try
            {
                bool isCad2004 = BaseTools.CADVersion == emCADVer.CAD2004;
                // Other versions go through SendStringToExecute on the active document, not the
                // given editor.
                if (isCad2004) acedPostCommand(expression);
                else SendCommand(expression);
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public static void LoadQTTools()
        {
            bool isCad2004 = BaseTools.CADVersion == emCADVer.CAD2004;

            // 获取自定义文件路径
            string sFile = Utilities.GetDllPath() + "SimpleTool_V2.VLX";
            // Doubles each backslash so LISP reads the path correctly, e.g. C:\a\ becomes C:\\a\\
            // inside the literal.
            sFile = sFile.Replace("\\", "\\\\");

            // Gives (load "<path>" ) with a trailing space, which ends the input like Enter.
            string cmd1 = "(load \"" + sFile + "\" ) ";

            if (isCad2004) CommandTools.SendCommand(new string[] { cmd1 });
            else CommandTools.SendCommand(cmd1);
        }

        public static void Load()
        {
            object oldFileDia = 0, oldCmdEcho = 0;

            oldCmdEcho = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDECHO");
            oldFileDia = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("FILEDIA");

            // CMDECHO 0 hides command echo, and FILEDIA 0 makes file commands prompt on the
            // command line instead of opening dialogs.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CMDECHO", 0);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("FILEDIA", 0);

            //加载菜单
            try
            {
                //netload
                string p = Utilities.GetDllPath() + "GALVEDOR.dll";
                p = p.Replace("\\", "\\\\");
                // Runs NETLOAD through the LISP command function with the escaped DLL path.
                string cmd = "(command \"netload\" \"" + p + "\" ) ";

                if (BaseTools.CADVersion == emCADVer.CAD2004) CommandTools.SendCommand(new string[] { cmd });
                else CommandTools.SendCommand(cmd);

                if (ConfigHelper.Config.Menus != null && ConfigHelper.Config.Menus.Count > 0)
                {
                    string ex = "cui";
                    // CAD2004 uses the .cui extension and every other version uses .cuix.
                    if (BaseTools.CADVersion != emCADVer.CAD2004) ex = "cuix";

                    //工具条文件
                    string ctrlpath = Utilities.GetCurrentPath() + "MyCustom." + ex;

                    if (File.Exists(ctrlpath)) File.Delete(ctrlpath);

                    //菜单资源文件
                    string src = Utilities.GetCurrentPath() + "MyCustom.mnr";
                    if (File.Exists(src)) File.Delete(src);
                }
            }
            catch (System.Exception ex)
            {
                CADUtilities.CADMsgBox(ex.Message);
            }
            finally
            {
                // Restores the saved values even when the try block threw.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("FILEDIA", oldFileDia);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CMDECHO", oldCmdEcho);
            }
        }
    }
}
