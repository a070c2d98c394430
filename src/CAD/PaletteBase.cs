/*
 * Provides a WinForms user control that serves as the base for panels hosted in a palette, with
 * virtual hooks (Init, both RefreshData overloads, Close, RefreshFont, Clear) whose default bodies
 * only write their own name to the console, so subclasses supply the real behaviour by overriding
 * them. The constructor builds a component container and switches the control to font-based
 * auto-scaling. Dispose releases that container before handing off to the base control. The static
 * helpers take object arguments and cast them, so a wrong type throws InvalidCastException.
 */
using System;
using System.Collections.Generic;



using System.Windows.Forms;


using Autodesk.AutoCAD.DatabaseServices;

using System.Runtime.CompilerServices;


namespace ZenleVio.CAD
{
    /// <summary>
    /// 界面窗口基类
    /// </summary>
    public partial class PaletteBase : UserControl
    {
        private System.ComponentModel.IContainer components;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PaletteBase()
        {
            // InitializeComponent replaces this null with a new Container, so after construction
            // the field is always non-null.
            components = null;
            InitializeComponent();
            
        }


        /// <summary>
        /// 初始化方法
        /// </summary>
        /// <remarks>
        /// 初始化方法
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Init()
        {
            Console.WriteLine("Init");
        }


        /// <summary>
        /// 刷新方法
        /// </summary>
        /// <remarks>
        /// 刷新方法
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void RefreshData()
        {
            Console.WriteLine("Refresh");
        }




        /// <summary>
        /// 刷新方法
        /// </summary>
        /// <remarks>
        /// 刷新方法
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void RefreshData(List<ObjectId> ids)
        {
            // The default ignores the ids list entirely; only an override can act on the given
            // object ids.
            Console.WriteLine("Refresh");
        }


        /// <summary>
        /// 关闭方法
        /// </summary>
        /// <remarks>
        /// 关闭方法
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Close()
        {
            Console.WriteLine("Close");
        }


        /// <summary>
        /// 刷新字体
        /// </summary>
        /// <remarks>
        /// 面板字体改变后按新字体刷新显示
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void RefreshFont()
        {
            Console.WriteLine("RefreshFont");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Clear()
        {
            // PaletteTools calls this on each panel's PaletteObj when the palette set is hidden,
            // so overrides should drop whatever the panel shows.
            Console.WriteLine("Clear");
        }

        #region Private Delegate functions

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // The container is released only on an explicit Dispose (disposing true), not from a
            // finalizer, and only when it exists.
            if (disposing && (components != null))
            {
                DisposeObject(components);
            }
            // The base call must still run in every case so the control releases its own
            // resources.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Font auto-scaling makes the control rescale its layout with the font, which matters when
        /// PaletteFont changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            SetAutoScaleMode(this, AutoScaleMode.Font);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteMessage(object a)
        {
            // The cast means a non-string argument throws InvalidCastException rather than being
            // formatted.
            Console.WriteLine((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object a)
        {
            ((IDisposable)a).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleMode(object a, AutoScaleMode b)
        {
            ((ContainerControl)a).AutoScaleMode = b;
        }

        #endregion
    }
}
