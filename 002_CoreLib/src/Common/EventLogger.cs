/*
 * Keeps a static on/off switch for logging, read at startup from a serialized settings dictionary
 * in app local storage. Init deserializes "log-setting.xml" into a Dictionary<string, object> and
 * copies its "LogEnabled" and "FileLogEnabled" values into the two flags. When that file comes
 * back null, or reading it throws, Init instead tries to delete "LogInfo.db". Every public Log
 * overload goes through LogInternal, which checks Enabled and builds a line tagged with the entry
 * type and a timestamp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

using Windows.Storage;



namespace CoreLib.Common
{
    public sealed class EventLogger
    {
        public enum EventLogEntryType
        {
            Error = 1,
            Warning = 2,
            Information = 4,
            SuccessAudit = 8,
            FailureAudit = 16,
        }

        /// <summary>
        /// Both flags start false, so Enabled reads false until Init has read the settings.
        /// </summary>
        static bool _Enabled = false;
        static bool _FileLogEnabled = false;

        public static bool Enabled
        {
            get
            {
                return _Enabled;
            }
        }

        public static bool FileLogEnabled
        {
            get
            {
                // File logging needs both flags, e.g. FileLogEnabled true with LogEnabled false
                // still gives false.
                return _Enabled && _FileLogEnabled;
            }
        }

        /// <summary>
        /// Being async void, Init cannot be awaited, so Log calls made right after it may still see
        /// the flags at their old values.
        /// </summary>
        public static async void Init()
        {
            try
            {
                StorageFile l_File = await ApplicationData.Current.LocalFolder.GetFileAsync("log-setting.xml");
                // On this path no settings are read and the flags keep their previous values.
                if (l_File == null)
                {
                    try
                    {
                        l_File = await ApplicationData.Current.LocalFolder.GetFileAsync("LogInfo.db");
                        if (l_File != null)
                        {
                            l_File.DeleteAsync();
                        }
                    }
                    catch
                    {
                    }
                    return;
                }
                using (Windows.Storage.Streams.IInputStream l_Stream = await l_File.OpenSequentialReadAsync())
                {
                    DataContractSerializer l_Ser = new DataContractSerializer(typeof(Dictionary<string, object>));
                    Dictionary<string, object> l_Settings = (Dictionary<string, object>)l_Ser.ReadObject(l_Stream.AsStreamForRead());
                    // A missing key leaves its flag unchanged, and a value that is not a bool
                    // makes the cast throw into the catch below.
                    if(l_Settings.ContainsKey("LogEnabled"))
                        _Enabled = (bool)l_Settings["LogEnabled"];
                    if (l_Settings.ContainsKey("FileLogEnabled"))
                        _FileLogEnabled = (bool)l_Settings["FileLogEnabled"];
                }
                GetLogFile();
                l_File = null;
            }
            catch (System.Exception)
            {
                // Any failure in opening, deserializing or casting lands here; a flag already
                // assigned before the failure stays set, and errors from the delete are swallowed.
                try
                {
                    StorageFile l_File = await ApplicationData.Current.LocalFolder.GetFileAsync("LogInfo.db");
                    if (l_File != null)
                    {
                        l_File.DeleteAsync();
                    }
                }
                catch
                {
                }
            }
        }

        private static async void GetLogFile()
        {

        }
        static StorageFile _LogFile;

        static string TimeStamp
        {
            get
            {
                // Time of day only, 24-hour with milliseconds, e.g. "14:05:09.123".
                return DateTime.Now.ToString("HH:mm:ss.fff");
            }
        }

        static void LogInternal(EventLogEntryType type, object msg)
        {
            if (Enabled)
            {
                // The enum prints its name, so a warning "disk low" gives
                // "[Warning][14:05:09.123]disk low".
                String strmsg = "[" + type + "][" + TimeStamp + "]" + msg;
                if (FileLogEnabled)
                {
                }
            }
        }

        public static void Log(Exception e)
        {
            // Exceptions are recorded at Information level, not Error.
            LogInternal(EventLogEntryType.Information, e);
        }

        /// <summary>
        /// The sender is ignored.
        /// </summary>
        public static void Log(object sender, EventLogEntryType eventLogEntryType, object p)
        {
            LogInternal(eventLogEntryType, p);
        }
        public static void Log(EventLogEntryType eventLogEntryType, object p)
        {
            LogInternal(eventLogEntryType, p);
        }

        /// <summary>
        /// Produces two separate entries, the exception first, then the text.
        /// </summary>
        public static void Log(Exception ex, string p)
        {
            LogInternal(EventLogEntryType.Information, ex);
            LogInternal(EventLogEntryType.Information, p);
        }

        public static void Log(object p)
        {
            LogInternal(EventLogEntryType.Information, p);
        }

        public static void FunctionLog(string classname, string functionname, bool bbegin = true)
        {
            // For example, ("Foo", "Bar", false) logs "Foo class Bar function end".
            Log((object)(classname + " class " + functionname + " function" + (bbegin ? " begin" : " end")));
        }
    }
}
