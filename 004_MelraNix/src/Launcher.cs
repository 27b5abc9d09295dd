/*
 * Entry point that allows one running copy per user session. When an earlier live process with the
 * same name runs in this session, any command line arguments are sent to its main window through
 * WM_COPYDATA and this process exits; otherwise the WPF App is created and run.
 * GetExistsUserProcess picks the earliest-started such process.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Linq;
using WinApiInvoke;

namespace MelraNix
{
    public class Launcher
    {
        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Process curWnd = GetExistsUserProcess(Process.GetCurrentProcess());
            if (      null != curWnd 
                && !curWnd.HasExited)
            {
                // Without arguments, a second launch simply exits without sending anything to the
                // running copy.
                var sub_cmd = GetCmdLine();
                if (!string.IsNullOrEmpty(sub_cmd))
                {
                    NativeInvoke.CopyDataToWnd(curWnd.MainWindowHandle, sub_cmd);
                }
             
                return;
            }
            try
            {
                //实例化并显示应用程序主窗口
                App app = new App();
                //为主窗口加载UI资源
                app.Run();
            }
            catch (Exception ex)
            {
                // Exceptions that escape the application run are only traced, and Main then
                // returns.
                Trace.WriteLine(@"Final Exception Handler: " + ex.Message);
                Trace.WriteLine(@"Final Exception Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// 获取命令行参数
        /// </summary>
        /// <returns></returns>
        public static string GetCmdLine()
        {
            // Element 0 is the program path and is dropped. The rest are joined with single
            // spaces, so quoting is lost: the arguments "a b" and "c" arrive as "a b c".
            System.Collections.Generic.List<string> args = Environment.GetCommandLineArgs().ToList();
            args.RemoveAt(0);
            if (0 >= args.Count)
            {
                return "";
            }

            return string.Join(" ", args).Trim();
        }

        public static Process GetExistsUserProcess(Process process)
        {
            Process processExists = null;

            try
            {
                Process[] gcProcesses = Process.GetProcessesByName(process.ProcessName);
                foreach (Process pro in gcProcesses)
                {
                    try
                    {
                        // Skips this process, exited processes, and any process started after this
                        // one; if reading one of these properties throws, that process is skipped
                        // too.
                        if (pro.Id == process.Id || pro.HasExited || pro.StartTime > process.StartTime) continue;
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    // Only processes in the same logon session count, so copies run by other users
                    // don't block this launch.
                    if (pro.SessionId == process.SessionId)
                    {
                        try
                        {
                            if (null == processExists && !pro.HasExited)
                            {
                                processExists = pro;
                            }
                            // Keeps whichever candidate started earliest. Example: candidates that
                            // started at 9:00 and 8:30 leave the 8:30 one.
                            if (!pro.HasExited && processExists.StartTime > pro.StartTime)
                            {
                                processExists = pro;
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                return processExists;
            }
            catch(Exception)
            {

            }

            // Returns null when no candidate exists or when listing the processes fails.
            return null;
        }
    }
}
