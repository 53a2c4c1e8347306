using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace MMO
{
    /// <summary>
    /// Thin P/Invoke wrappers for window scrolling, the system beep and freeing an icon; callers
    /// pass native handles and flag values straight through.
    /// </summary>
    class User32
    {
        /// <summary>
        /// Fields in the Win32 RECT order of left, top, right, bottom.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
            public RECT(Rectangle rect)
            {
                this.left = rect.Left;
                this.right = rect.Right;
                this.top = rect.Top;
                this.bottom = rect.Bottom;
            }
        }
        /// <summary>
        /// A zero IntPtr for prcScroll or prcClip means the whole client area is scrolled and
        /// nothing is clipped.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ScrollWindow(
            IntPtr hWnd,
            int dx,
            int dy,
            IntPtr prcScroll,
            IntPtr prcClip);
        [DllImport("user32.dll")]
        public static extern int ScrollWindowEx(
            IntPtr hWnd,
            int dx,
            int dy,
            IntPtr prcScroll,
            IntPtr prcClip,
            IntPtr hrgnUpdate,
            IntPtr prcUpdate,
            uint flags);
        [DllImport("User32.dll")]
        public static extern void MessageBeep(uint uType);
        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);
    }
}
