/*
 * Gives static access to the host CAD session. The document, editor and database properties
 * re-read the document manager on every call, so they follow whichever drawing is active and are
 * null when none is. ReadCADVersion sets CADVersion once at start-up, and IsDBEventEnd is a shared
 * switch raised around the program's own drawing edits.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using FSCommon;

namespace ZenleVio.CAD
{
    /// <summary>
    /// CAD基础工具：当前文档、编辑器、数据库及数据库事件开关。
    /// 成员都是静态的；类不设为static，绘图工具类可以继承它而直接使用这些成员
    /// </summary>
    public class BaseTools
    {
        /// <summary>
        /// 当前活动文档（没有打开的图纸时为null）
        /// </summary>
        public static Document ActiveDocument
        {
            get { return Application.DocumentManager.MdiActiveDocument; }
        }

        /// <summary>
        /// 当前活动文档的编辑器
        /// </summary>
        public static Editor ActiveEditor
        {
            get { return ActiveDocument?.Editor; }
        }

        /// <summary>
        /// 当前活动图纸的数据库
        /// </summary>
        public static Database CADDB
        {
            get { return ActiveDocument?.Database; }
        }

        /// <summary>
        /// 文档集合
        /// </summary>
        public static DocumentCollection DocCollection
        {
            get { return Application.DocumentManager; }
        }

        /// <summary>
        /// 宿主CAD版本：插件启动时由ReadCADVersion按宿主报告的产品名和版本读取一次
        /// </summary>
        public static emCADVer CADVersion { get; private set; }

        /// <summary>
        /// 图纸数据库事件处理（追加、修改对象时维护Handle扩展数据）
        /// </summary>
        public static DatabaseTools DBTools { get; } = new DatabaseTools();

        /// <summary>
        /// 为true时数据库事件处理不响应（程序自身修改图纸时设置）
        /// </summary>
        public static bool IsDBEventEnd { get; set; }

        /// <summary>
        /// 按宿主的系统变量PRODUCT（产品名）、ACADVER（版本，16.x为AutoCAD 2004）确定宿主CAD版本
        /// </summary>
        public static void ReadCADVersion()
        {
            // Convert.ToString turns a missing variable into an empty string, so the checks below
            // never see null.
            string product = Convert.ToString(Application.GetSystemVariable("PRODUCT"));
            string version = Convert.ToString(Application.GetSystemVariable("ACADVER"));
            // Order decides: a product name starting with ZWCAD wins even if ACADVER starts with
            // 16., then a name containing Mechanical, then version 16.x; anything else counts as
            // plain AutoCAD.
            CADVersion = product.StartsWith("ZWCAD") ? emCADVer.ZWCAD
                : product.Contains("Mechanical") ? emCADVer.MechCAD
                : version.StartsWith("16.") ? emCADVer.CAD2004
                : emCADVer.AutoCAD;
        }

        /// <summary>
        /// Imported under another name so the Win32 call doesn't clash with the public SetFocus
        /// below.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        private static extern IntPtr SetFocusWindow(IntPtr hWnd);

        /// <summary>
        /// 把焦点交回当前图纸窗口
        /// </summary>
        public static void SetFocus()
        {
            Document doc = ActiveDocument;
            // 没有原生窗口句柄（如脱离AutoCAD运行）时无窗口可设焦点
            if (doc != null && doc.Window.Handle != IntPtr.Zero)
            {
                SetFocusWindow(doc.Window.Handle);
            }
        }

        /// <summary>
        /// 把"x,y,z"（可带括号，z可省略）转为点
        /// </summary>
        public static Point3d StringToPoint3d(string text)
        {
            // Trim strips brackets and spaces only at the ends, and InvariantCulture makes the
            // point the decimal sign. "(1.5, 2,3)" splits into "1.5", " 2" and "3" and gives (1.5,
            // 2, 3); "10,20" gives z 0; a single number throws IndexOutOfRangeException.
            string[] parts = text.Trim('(', ')', ' ').Split(',');
            double x = double.Parse(parts[0], CultureInfo.InvariantCulture);
            double y = double.Parse(parts[1], CultureInfo.InvariantCulture);
            double z = parts.Length > 2 ? double.Parse(parts[2], CultureInfo.InvariantCulture) : 0.0;
            return new Point3d(x, y, z);
        }
    }
}
