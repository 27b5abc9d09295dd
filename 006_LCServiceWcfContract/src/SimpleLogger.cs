/*
 * Writes timestamped log lines to a file beneath a vendor folder in the common application data
 * directory. Logging is enabled only when a per-process subfolder already exists. Each log call
 * takes a shared lock, runs Init with the caller's source file path, and appends one line. The
 * first caller's file path picks the subfolder and the log file name. After that, every caller
 * writes to the same file.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace LCService.Wcf.Contract
{
    /// <summary>
    /// All state is static, so one log file serves the whole process.
    /// </summary>
    public class SimpleLogger
    {
        public enum EventLogEntryType
        {
            Information,
            Warning,
            Error
        }

        /// <summary>
        /// Starts false and is set by Init. While false, LogInternal writes nothing.
        /// </summary>
        private static bool _enabled = false;
        public static bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>
        /// Created once, by the first successful Init, and reused for every later write.
        /// </summary>
        private static FileInfo _LogFile = null;
        /// <summary>
        /// Guards Init so its setup runs once. It is reset only in the case that keeps logging off.
        /// </summary>
        private static bool _inited = false;
        /// <summary>
        /// The per-process log folder path, filled in by Init.
        /// </summary>
        private static string RootFolder = string.Empty;
        private static readonly string corp = "ExampleVendor";
        private static DirectoryInfo EVelromexLogFolder = null;

        /// <summary>
        /// filePath comes from CallerFilePath, so it is the path of the source file that called a
        /// Log method. Substring checks on that path pick both the folder and the file-name suffix.
        /// </summary>
        public static void Init(string filePath)
        {
            if (_inited == false)
            {
                // Set before the try block, so a failure still counts as initialized and Init is
                // not retried.
                _inited = true;

                //Get RootFolder. (Notification.exe will create service log dir as IBCONNECTService.exe) 
                try
                {
                    //AAF (asm area folder) : company folder under ProgramData
                    DirectoryInfo aaf = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), corp));
                    // Creates the company folder under common application data if it is missing.
                    if (!aaf.Exists)
                    {
                        aaf.Create();
                    }

                    //saf (spec area folder): child folder of the company folder, such as Notification.exe
                    //vap (virtual assembly path): child folder name, such as IBCONNECTService.exe
                    var vap = (filePath.Contains("LCWcf_Client") || filePath.Contains("Callback_Client")) ? "IBCONNECTService.exe" : AppDomain.CurrentDomain.FriendlyName;
                    // When the first caller is LCWcf_Client and the process name contains
                    // Notification.exe, logging stays off. Resetting _inited makes every later
                    // call repeat this check.
                    if (filePath.Contains("LCWcf_Client") && AppDomain.CurrentDomain.FriendlyName.Contains("Notification.exe"))
                    {
                        Enabled = false;
                        _inited = false;
                        return;
                    }

                    // For example, a caller path containing LCWcf_Client resolves to the
                    // IBCONNECTService.exe folder under the company folder. Any other caller path
                    // uses the process's own name.
                    var saf = new DirectoryInfo(Path.Combine(aaf.FullName, vap));
                    RootFolder = saf.FullName;
                    // Only an existing folder enables logging. This code never creates it, so
                    // removing the folder turns logging off at the next startup.
                    if (saf.Exists)
                    {
                        Enabled = true;
                    } 
                }
                catch (Exception)
                {
                    // Any error while resolving the folders leaves logging disabled.
                    Enabled = false;
                }

                //Create the log file
                if (Enabled)
                {
                    try
                    {
                        if (EVelromexLogFolder == null)
                        {
                            EVelromexLogFolder = new DirectoryInfo(RootFolder);
                        }

                        // Name pattern: process name, then _Proxy_, _Client_ or _Service_, then
                        // the init time in yyyy-MM-dd_HHmmss format, then .log. A caller path
                        // matching SessionProxy takes precedence.
                        if (_LogFile == null)
                        {
                            string logFileName = string.Empty;

                            if (filePath.Contains("SessionProxy"))
                            {
                                logFileName = AppDomain.CurrentDomain.FriendlyName + "_Proxy_" + DateTime.Now.ToString("yyyy-MM-dd_HHmmss") + ".log";
                            }
                            else if (filePath.Contains("LCWcf_Client") || filePath.Contains("Callback_Client"))
                            {
                                logFileName = AppDomain.CurrentDomain.FriendlyName + "_Client_" + DateTime.Now.ToString("yyyy-MM-dd_HHmmss") + ".log";
                            }
                            else
                            {
                                logFileName = AppDomain.CurrentDomain.FriendlyName + "_Service_" + DateTime.Now.ToString("yyyy-MM-dd_HHmmss") + ".log";
                            }

                            _LogFile = new FileInfo(Path.Combine(RootFolder, logFileName));
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex);
                        // If the log file cannot be set up, logging is turned off; the error goes
                        // only to debug output.
                        Enabled = false;
                    }
                }
            }
        }

        private static object _syncRoot = new Object();
        /// <summary>
        /// The lock serializes Init and the file append, so lines from concurrent threads are not
        /// interleaved.
        /// </summary>
        private static void LogInternal(EventLogEntryType type, object msg, string filePath)
        {
            lock (_syncRoot)
            {
                Init(filePath);
                
                string Message = string.Empty;

                if (Enabled)
                {
                    // The line format is [Type][HH:mm:ss.fff] followed by the message, where Type
                    // is the enum name.
                    Message = "[" + type + "]" + "[" + DateTime.Now.ToString("HH:mm:ss.fff") + "]" + msg;
                }

                if (Enabled == false)
                    return;

                try
                {
                    // The file is reopened in append mode for every line and closed after it, so
                    // each line is flushed to disk on its own.
                    using (StreamWriter sw = _LogFile.AppendText())
                    {
                        sw.Write(Message + "\r\n");
                        sw.Flush();
                    }
                }
                catch (Exception ex)
                {
                    // Write failures are swallowed after a debug trace, so logging never throws to
                    // the caller.
                    System.Diagnostics.Debug.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Do not pass filePath explicitly: Init relies on the compiler-supplied caller path.
        /// </summary>
        public static void LogInfo(object message, [CallerFilePath]string filePath = "")
        {
            LogInternal(EventLogEntryType.Information, message, filePath);
        }

        public static void LogWarning(object message, [CallerFilePath]string filePath = "")
        {
            LogInternal(EventLogEntryType.Warning, message, filePath);
        }

        public static void LogError(object message, [CallerFilePath]string filePath = "")
        {
            LogInternal(EventLogEntryType.Error, message, filePath);
        }
    }
}
