/*
 * Declares Win32 interop for reading a window's rectangle, finding top-level and child windows by
 * class or title, and blocking the current thread. Also declares the native RECT and POINT layouts
 * these calls use.
 */
using System;
using System.Runtime.InteropServices;

namespace Notification
{
    public class NativeInvoke
    {
        /// <summary>
        /// Sequential layout keeps the fields in the same order as the native RECT, so the struct
        /// can be passed by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public RECT(int nLeft, int nTop, int nRight, int nBottom) { left = nLeft; top = nTop; right = nRight; bottom = nBottom; }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// On success, fills rc with the window's bounds in screen coordinates; returns false on
        /// failure.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowRect", CharSet = CharSet.Auto)]
        internal static extern bool GetWindowRect(IntPtr hWnd, ref RECT rc);

        [DllImport("user32.dll")]
        internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Passing IntPtr.Zero as hwndChildAfter starts the search at the first child of
        /// hwndParent.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter,
       string lpClassName, string lpWindowName);

        /// <summary>
        /// Blocks the calling thread for the given number of milliseconds.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern void Sleep(int dwMilliseconds);
    }
}
