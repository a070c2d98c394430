/*
 * Windows Forms versions of cursor and window-rectangle lookups. Each reports success as a bool
 * and writes its result through a ref parameter; any exception becomes false and leaves the ref
 * argument unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FSCommon
{
    /// <summary>
    /// 光标位置与窗口矩形（通过Windows Forms取得）
    /// </summary>
    public static class API
    {
        /// <summary>
        /// 窗口矩形（屏幕坐标）
        /// </summary>
        public struct RECT
        {
            /// <summary>
            /// 左边界
            /// </summary>
            public int Left;

            /// <summary>
            /// 上边界
            /// </summary>
            public int Top;

            /// <summary>
            /// 右边界
            /// </summary>
            public int Right;

            /// <summary>
            /// 下边界
            /// </summary>
            public int Bottom;
        }

        /// <summary>
        /// 取得光标的屏幕坐标
        /// </summary>
        public static bool GetCursorPos(ref Point lpPoint)
        {
            try
            {
                lpPoint = Cursor.Position;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 取得窗口的屏幕矩形；句柄不是本进程的窗口时取其所在屏幕的范围
        /// </summary>
        public static bool GetWindowRect(int hWnd, ref RECT lpRect)
        {
            try
            {
                IntPtr handle = new IntPtr(hWnd);
                Rectangle bounds;
                Control control = Control.FromHandle(handle);
                if (control != null)
                {
                    // A top-level control's Bounds are already in screen coordinates, while a
                    // child's are relative to its parent's client area and must be converted. For
                    // example, a child at (10,20) sized 100x50, in a parent whose client origin is
                    // at screen (200,300), gives Left 210, Top 320, Right 310, Bottom 370.
                    bounds = control.Parent == null ? control.Bounds : control.Parent.RectangleToScreen(control.Bounds);
                }
                else if (handle != IntPtr.Zero)
                {
                    // A handle that belongs to no control of this process falls back to the bounds
                    // of the whole screen containing it.
                    bounds = Screen.FromHandle(handle).Bounds;
                }
                else
                {
                    return false;
                }
                lpRect.Left = bounds.Left;
                lpRect.Top = bounds.Top;
                lpRect.Right = bounds.Right;
                lpRect.Bottom = bounds.Bottom;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
