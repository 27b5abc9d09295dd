/*
 * Entry point that decides whether this launch becomes the running notification app. It exits
 * quietly unless the service is reachable and reports permission for the current user name. If an
 * older instance is already running in the same session, it sends its own command line to that
 * instance over the named pipe and exits; otherwise it runs App.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MelraNix;
namespace Notification
{
    /// <summary>
    /// program launcher
    /// </summary>
    public class Launcher
    {
        /// <summary>
        /// program entry
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Trace.Write("---------------notification app Launcher Main");

            var svc = WcfController.SharedInstance.GetServiceInterface();
            if (svc == null)
                return;

            if (!svc.GetPermissionStatus(Environment.UserName))
                return;

            // Only a process in the same session counts, so each logged-on session can run its own
            // instance.
            var existsProcess = GetExistsUserProcess(Process.GetCurrentProcess());
            if (existsProcess != null && !existsProcess.HasExited)
            {
                var cmdline = GetCmdLine();
                if (!string.IsNullOrEmpty(cmdline))
                {
                    // The reply, which is the server's user name, is not used.
                    NamedPipNative.SysIONamedPipe.SendMessageToPipService(cmdline);
                }
                return;
            }
            try
            {
                App application = new App();
                application.Run();
            }
            catch(Exception ex)
            {
                Trace.WriteLine("Final Exception Handler: " + ex.Message);
                Trace.WriteLine("Final Exception Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Removes the executable path from the raw command line. Example: for "C:\a\n.exe"
        /// -OpenFilePicker the first argument is C:\a\n.exe, and Replace leaves "" -OpenFilePicker.
        /// Trim keeps it unchanged, and removing the two quote characters gives " -OpenFilePicker"
        /// with a leading space, which ContainsArg's padding tolerates.
        /// </summary>
        public static string GetCmdLine()
        {
            var args = Environment.GetCommandLineArgs().ToList();
            string cmdline = Environment.CommandLine;
            if (!string.IsNullOrEmpty(args.First()))
                cmdline = cmdline.Replace(args.First(), "").Trim();
            if (cmdline.StartsWith("\"\""))
                cmdline = cmdline.Substring(2);
            return cmdline;
        }

        /// <summary>
        /// Returns the earliest-started other live process with the same name in the same session
        /// that started no later than the given one, or null when there is none or enumeration
        /// fails. Processes whose properties throw when read are skipped.
        /// </summary>
        public static Process GetExistsUserProcess(Process process)
        {
            Process rtnProcess = null;
            try
            {
                var processList = Process.GetProcessesByName(process.ProcessName);

                foreach (var p in processList)
                {
                    try
                    {
                        // Skipping newer processes means that when two launches overlap, only the
                        // later one finds the other and forwards to it.
                        if (p.Id == process.Id || p.HasExited || p.StartTime > process.StartTime)
                            continue;
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    if (p.SessionId == process.SessionId)
                    {
                        try
                        {
                            if (rtnProcess == null && !p.HasExited)
                                rtnProcess = p;
                            // Keeps whichever candidate started earliest.
                            if (!p.HasExited && rtnProcess.StartTime > p.StartTime)
                                rtnProcess = p;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return rtnProcess;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
