/*
 * Sets a Windows service to delayed automatic start and makes sure it runs, then exits. The
 * service name defaults to a fixed value unless the first command-line argument replaces it.
 * ChangeService compares the registry start mode from GetServiceStartMode with the wanted one,
 * runs sc.exe config only on a mismatch, then starts or stops the service through GetSvcCtrller,
 * retrying up to five times.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Windows;

namespace InfoBoardSvcHelper
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public static string ServiceName = "InfoBoardCONNECTService";
        /// <summary>
        /// Values 2 to 4 match the registry Start codes; 1 stands for delayed auto start, and each
        /// value also indexes the sc.exe keyword list.
        /// </summary>
        public enum StartupType:int
        {
            DelayedAutostart = 1,
            Automatic,
            Manual,
            Disabled
        }
        public MainWindow()
        {
            InitializeComponent();
            string[] para = Environment.GetCommandLineArgs();
            if (para.Length > 1)
            {
                ServiceName = para[1].Trim();
            }
            ChangeService(StartupType.DelayedAutostart);
            Application.Current.Shutdown();
        }
        private static string GetStartupTypeCommand(StartupType type)
        {
            // Index 0 is empty so the enum values line up with the list; Manual (3) gives " start=
            // demand".
            List<string> list = new List<string>() {"", "delayed-auto", "auto", "demand", "disabled" };
            return string.Concat(" start= ", list[(int)type]);
        }
        public static void ChangeService(StartupType startupType, bool ToRun = true)
        {
            int retry = 5;
            // Allows five passes; only reaching the requested running state ends the loop early.
            while(retry-- > 0)
            {
                try
                {
                    // A 0 from a failed registry read matches no StartupType, so sc.exe then
                    // always runs.
                    if (GetServiceStartMode() != (int)startupType)
                    {
                        // Example arguments: config "InfoBoardCONNECTService" start= delayed-auto;
                        // quotes are stripped from the name to keep it one argument.
                        Process process = Process.Start(new ProcessStartInfo()
                        {
                            FileName = "sc.exe",
                            Arguments = string.Concat(new object[] { "config \"", ServiceName.Replace("\"", string.Empty), "\"", GetStartupTypeCommand(startupType) }),
                            UseShellExecute = false,
                            CreateNoWindow = true
                        });
                        process.WaitForExit(3000);
                    }
                    ServiceController ctrland = GetSvcCtrller();
                    bool isRunning = ctrland.Status == ServiceControllerStatus.Running;
                    if (ToRun && !isRunning)
                    {
                        // The loop continues after starting, so a later pass confirms Running and
                        // breaks.
                        ctrland.Start();
                        ctrland.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(2000));

                    }
                    else if (!ToRun && isRunning)
                    {
                        ctrland.Stop();
                        ctrland.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(2000));
                    }
                    else 
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is traced and the pass retried after a one-second pause.
                    System.Diagnostics.Trace.WriteLine("An error occured while trying to change service:" + ex.Message + ";StackTrace-->" + ex.StackTrace);
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                }
            }
        }

        public static ServiceController GetSvcCtrller()
        {
            string SvcName = ServiceName;
            ServiceController[] scServices;
            scServices = ServiceController.GetServices();

            if (scServices == null || scServices.Length == 0)
            {
                return null;
            }
            // Null when no service matches exactly; the comparison is case-sensitive.
            return scServices.FirstOrDefault(svc => svc.ServiceName == SvcName);
        }
        public static int GetServiceStartMode()
        {
            int retVal = 0;
            try
            {
                bool isDelayedAutoStart = false;
                var reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\" + ServiceName);
                var v = reg.GetValue("DelayedAutostart");
                // Equals(1) holds only for a boxed int value such as a REG_DWORD.
                if(v != null && v.Equals(1))
                {
                    isDelayedAutoStart = true;
                }
                retVal = Convert.ToInt32(reg.GetValue("Start"));
                // Example: Start 2 plus DelayedAutostart 1 yields 1; Start 2 alone stays Automatic
                // (2).
                if(isDelayedAutoStart && retVal == 2)
                {
                    retVal = (int)StartupType.DelayedAutostart;
                }
                reg.Close();
            }
            catch (Exception)
            {
                return (int)0;
            }
            return retVal;
        }

    }
}
