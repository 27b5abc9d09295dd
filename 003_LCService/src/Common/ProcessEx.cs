using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using LCService.Wcf.Contract;

namespace LCService.Common
{
    /// <summary>
    /// Windows terminal-session helpers for the service, which runs as LocalSystem in session 0:
    /// finds the logged-on user sessions and starts a process as the active user, on that user's
    /// desktop.
    /// </summary>
    public static class ProcessEx
    {
        /// <summary>
        /// Starts appPath in the active user session with the user's token and environment.
        /// cmdLine is the whole command line after the program name, so it starts with a space.
        /// Returns false when no user is logged on or the start fails.
        /// </summary>
        public static bool StartProcessAsCurrentUser(string appPath, string cmdLine, string workDir, bool visible)
        {
            // uint.MaxValue marks "none", because 0 is a valid session id.
            uint sessionId = GetCurrentUserSession();
            if (sessionId == uint.MaxValue)
            {
                SimpleLogger.LogInfo("No active user session, cannot start: " + appPath);
                return false;
            }

            IntPtr impersonationToken = IntPtr.Zero, userToken = IntPtr.Zero, environment = IntPtr.Zero;
            var procInfo = new PROCESS_INFORMATION();
            try
            {
                if (!WTSQueryUserToken(sessionId, out impersonationToken))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "WTSQueryUserToken");

                // CreateProcessAsUser needs a primary token, so one is made from the session
                // token. Access 0 asks for the same rights as the source token.
                if (!DuplicateTokenEx(impersonationToken, 0, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out userToken))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "DuplicateTokenEx");

                // The block from CreateEnvironmentBlock is Unicode, so CREATE_UNICODE_ENVIRONMENT
                // must be set with it.
                uint creationFlags = CREATE_UNICODE_ENVIRONMENT | (visible ? CREATE_NEW_CONSOLE : CREATE_NO_WINDOW);
                if (!CreateEnvironmentBlock(out environment, userToken, false))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "CreateEnvironmentBlock");

                var startInfo = new STARTUPINFO();
                startInfo.cb = Marshal.SizeOf(typeof(STARTUPINFO));
                // Names the user's interactive desktop; without it the window would not appear to
                // the logged-on user.
                startInfo.lpDesktop = @"winsta0\default";
                startInfo.dwFlags = STARTF_USESHOWWINDOW;
                startInfo.wShowWindow = (short)(visible ? SW_SHOW : SW_HIDE);

                if (!CreateProcessAsUser(userToken, appPath, cmdLine, IntPtr.Zero, IntPtr.Zero, false,
                    creationFlags, environment, workDir, ref startInfo, out procInfo))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "CreateProcessAsUser");

                // The finally block still runs here, so the process and thread handles are closed
                // while the process keeps running.
                return true;
            }
            catch (Exception e)
            {
                SimpleLogger.LogError("StartProcessAsCurrentUser " + appPath + " failed: " + e.Message);
                return false;
            }
            finally
            {
                // The handles and blocks are released in reverse order of creation; each is
                // skipped when the step that makes it never ran.
                if (procInfo.hThread != IntPtr.Zero) CloseHandle(procInfo.hThread);
                if (procInfo.hProcess != IntPtr.Zero) CloseHandle(procInfo.hProcess);
                if (environment != IntPtr.Zero) DestroyEnvironmentBlock(environment);
                if (userToken != IntPtr.Zero) CloseHandle(userToken);
                if (impersonationToken != IntPtr.Zero) CloseHandle(impersonationToken);
            }
        }

        /// <summary>
        /// Returns the ids of the sessions that have a logged-on user (active or disconnected) and
        /// sets currentSessionId to the active one; it is left unchanged when none is active.
        /// </summary>
        public static IEnumerable<uint> GetUserSessions(ref uint currentSessionId)
        {
            var sessions = new List<uint>();
            IntPtr sessionInfo = IntPtr.Zero;
            int count = 0;
            // Reserved must be 0 and version 1.
            if (!WTSEnumerateSessions(WTS_CURRENT_SERVER_HANDLE, 0, 1, ref sessionInfo, ref count))
            {
                SimpleLogger.LogError("WTSEnumerateSessions failed: " + Marshal.GetLastWin32Error());
                return sessions;
            }

            try
            {
                int size = Marshal.SizeOf(typeof(WTS_SESSION_INFO));
                for (int i = 0; i < count; i++)
                {
                    // The entries lie back to back, so entry i starts i * size bytes into the
                    // buffer. ToInt64 keeps the address whole on 64-bit.
                    var si = (WTS_SESSION_INFO)Marshal.PtrToStructure(new IntPtr(sessionInfo.ToInt64() + i * size), typeof(WTS_SESSION_INFO));
                    if (si.State != WTS_CONNECTSTATE_CLASS.WTSActive && si.State != WTS_CONNECTSTATE_CLASS.WTSDisconnected)
                        continue;
                    // Sessions with no user name, such as the services session or a listener, are
                    // left out.
                    if (string.IsNullOrEmpty(GetSessionUserName(si.SessionID)))
                        continue;

                    sessions.Add(si.SessionID);
                    // With several active sessions, the last one listed wins.
                    if (si.State == WTS_CONNECTSTATE_CLASS.WTSActive)
                        currentSessionId = si.SessionID;
                }
            }
            finally
            {
                // The buffer is freed only after every entry has been copied out.
                WTSFreeMemory(sessionInfo);
            }
            return sessions;
        }

        /// <summary>
        /// The active user session, or uint.MaxValue when no user is logged on at it.
        /// </summary>
        public static uint GetCurrentUserSession()
        {
            uint current = uint.MaxValue;
            GetUserSessions(ref current);
            return current;
        }

        private static string GetSessionUserName(uint sessionId)
        {
            IntPtr buffer;
            int bytes;
            if (!WTSQuerySessionInformation(WTS_CURRENT_SERVER_HANDLE, sessionId, WTSUserName, out buffer, out bytes))
                return null;
            try
            {
                // An empty name means no user is logged on in that session.
                return Marshal.PtrToStringUni(buffer);
            }
            finally
            {
                WTSFreeMemory(buffer);
            }
        }

        #region Win32
        private static readonly IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;
        private const int WTSUserName = 5;
        private const int SecurityImpersonation = 2;
        private const int TokenPrimary = 1;
        private const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        private const uint CREATE_NEW_CONSOLE = 0x00000010;
        private const uint CREATE_NO_WINDOW = 0x08000000;
        private const int STARTF_USESHOWWINDOW = 0x00000001;
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;

        /// <summary>
        /// The member order gives the native numbering, starting from WTSActive = 0, so it must not
        /// be reordered.
        /// </summary>
        private enum WTS_CONNECTSTATE_CLASS
        {
            WTSActive, WTSConnected, WTSConnectQuery, WTSShadow, WTSDisconnected,
            WTSIdle, WTSListen, WTSReset, WTSDown, WTSInit
        }

        /// <summary>
        /// The field order and layout must match the native struct, because Marshal.SizeOf of it is
        /// the stride through the session array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WTS_SESSION_INFO
        {
            public uint SessionID;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pWinStationName;
            public WTS_CONNECTSTATE_CLASS State;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            /// <summary>
            /// Must be set to the struct size before CreateProcessAsUser.
            /// </summary>
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess, hThread;
            public uint dwProcessId, dwThreadId;
        }

        [DllImport("wtsapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "WTSEnumerateSessionsW")]
        private static extern bool WTSEnumerateSessions(IntPtr hServer, int reserved, int version, ref IntPtr ppSessionInfo, ref int pCount);

        [DllImport("wtsapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "WTSQuerySessionInformationW")]
        private static extern bool WTSQuerySessionInformation(IntPtr hServer, uint sessionId, int wtsInfoClass, out IntPtr ppBuffer, out int pBytesReturned);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr pMemory);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, out IntPtr phToken);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr hExistingToken, uint dwDesiredAccess, IntPtr lpTokenAttributes,
            int impersonationLevel, int tokenType, out IntPtr phNewToken);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CreateProcessAsUserW")]
        private static extern bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, string lpCommandLine,
            IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags,
            IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr lpEnvironment, IntPtr hToken, bool bInherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr lpEnvironment);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);
        #endregion
    }
}
