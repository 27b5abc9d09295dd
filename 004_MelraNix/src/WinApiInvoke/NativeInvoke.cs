/*
 * Win32 interop for window messaging: message constants, the COPYDATASTRUCT layout and user32
 * imports. CopyDataToWnd uses them to send a string to another process's window through
 * WM_COPYDATA.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WinApiInvoke
{
    public class NativeInvoke
    {
        /// ---------------------------------------------------
        ///  winuser 定义的消息 start
        /// ---------------------------------------------------
        public enum WinMsg : uint
        {
            WM_USER = 0x0400,
        }

        /// <summary>
        /// 发送数据的结构体
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CopyDataStruct
        {
            /// <summary>
            /// Left at zero by CopyDataToWnd, so the receiver gets no type tag with the data.
            /// </summary>
            public IntPtr dwData;
            /// <summary>
            /// Byte length of the ANSI text including its terminating null.
            /// </summary>
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        // Windows 定义的消息 
        public const int WM_COPYDATA = 0x004A;
        public const uint WM_CLOSE = 0x0010;
        public const uint WM_DESTROY = 0x0002;

        /// <summary>
        /// SendMessage is synchronous and waits until the target window has handled the message.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]

        private static extern int SendCopyData(IntPtr hwnd, uint msg, IntPtr wParam,
                                                    ref CopyDataStruct lParam);

        [DllImport("user32.dll", EntryPoint = "PostMessage",
           CharSet = CharSet.Auto)]
        public static extern int PostMessage(IntPtr hwnd, uint msg,
                           IntPtr wParam,
                           IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "FindWindowEx")]
        internal static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpClassName, string lpWindowName);

        /// <summary>
        /// 向指定进程发送数据
        /// </summary>
        /// <param name="hwnd">目标进程</param>
        /// <param name="data">要发送的数据</param>
        public static void CopyDataToWnd(IntPtr hwnd, string data)
        {
            CopyDataStruct cds = new CopyDataStruct();
            cds.dwData = IntPtr.Zero;
            cds.lpData = data;
            // Counted in the system default code page, which is also the code page that LPStr
            // marshalling uses, plus one byte for the terminating null; "ab" gives 3.
            cds.cbData = Encoding.Default.GetBytes(data).Length + 1;
            // The result of the send is not checked.
            SendCopyData(hwnd, (uint)WM_COPYDATA, IntPtr.Zero, ref cds);
        }
    }
}
