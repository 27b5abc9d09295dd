// Part of the small replacement of the UPnP stack (stubs/UPnP), written from 009's callers: the helpers
// they call (DText, Utils, UPnPStringFormatter, LifeTimeMonitor, RandomAccessFile, WeakEvent, EventLogger).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Windows.Storage;

namespace OpenSource.UPnP
{
    /// <summary>
    /// Delimited text: fields split by ATTRMARK, each field into values by MULTMARK, each value into
    /// subvalues by SUBVMARK. Indexes are 1-based; a missing part reads as "". Assign the text to [0].
    /// </summary>
    public partial class DText
    {
        public string ATTRMARK = "\u0080";
        public string MULTMARK = "\u0081";
        public string SUBVMARK = "\u0082";
        private string Text = "";

        private static string[] Split(string s, string mark)
        {
            return s.Split(new string[] { mark }, StringSplitOptions.None);
        }

        private static string Part(string[] parts, int index)
        {
            return index >= 1 && index <= parts.Length ? parts[index - 1] : "";
        }

        public string this[int i]
        {
            get { return i == 0 ? Text : Part(Split(Text, ATTRMARK), i); }
            set { if (i == 0) Text = value ?? ""; }
        }

        public string this[int i, int j]
        {
            get { return Part(Split(this[i], MULTMARK), j); }
        }

        public string this[int i, int j, int k]
        {
            get { return Part(Split(this[i, j], SUBVMARK), k); }
        }

        /// <summary>Number of fields; 0 for empty text.</summary>
        public int DCOUNT()
        {
            return Text == "" ? 0 : Split(Text, ATTRMARK).Length;
        }

        /// <summary>Number of values in field f; 0 for an empty field.</summary>
        public int DCOUNT(int f)
        {
            string field = this[f];
            return field == "" ? 0 : Split(field, MULTMARK).Length;
        }
    }

    public static partial class Utils
    {
        public static int GetCurrentThreadId()
        {
            return Thread.CurrentThread.ManagedThreadId;
        }

        public static string CurrentTimeRFC1123String()
        {
            return DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture);
        }

        /// <summary>Reads up to count bytes from the start of the file.</summary>
        public static byte[] LoadFileBuffer(StorageFile f, int count)
        {
            using (FileStream s = new FileStream(f.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                byte[] buffer = new byte[Math.Min(count, s.Length)];
                int read = 0, n;
                while (read < buffer.Length && (n = s.Read(buffer, read, buffer.Length - read)) > 0) read += n;
                return buffer;
            }
        }

        /// <summary>Normal play time ("h:mm:ss.fff" or seconds "123.45") to a TimeSpan.</summary>
        public static TimeSpan NptToTimeSpan(string npt)
        {
            string[] parts = npt.Trim().Split(':');
            double seconds = 0;
            foreach (string p in parts) seconds = seconds * 60 + double.Parse(p, CultureInfo.InvariantCulture);
            return TimeSpan.FromMilliseconds(Math.Round(seconds * 1000));
        }

        public static string TimeSpanToNpt(TimeSpan t)
        {
            return ((int)t.TotalHours).ToString(CultureInfo.InvariantCulture) + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00") + "." + t.Milliseconds.ToString("000");
        }
    }

    public static partial class UPnPStringFormatter
    {
        /// <summary>Escapes text for XML content and attribute values.</summary>
        public static string EscapeString(string s)
        {
            return System.Security.SecurityElement.Escape(s ?? "");
        }
    }

    /// <summary>Raises OnExpired for each object once its time is up; adding an object again restarts its time.</summary>
    public partial class LifeTimeMonitor
    {
        public delegate void LifeTimeHandler(LifeTimeMonitor sender, object obj);
        public event LifeTimeHandler OnExpired;
        private readonly Dictionary<object, Timer> Timers = new Dictionary<object, Timer>();

        public void Add(object obj, int seconds)
        {
            lock (Timers)
            {
                Remove(obj);
                Timer timer = null;
                timer = new Timer(state =>
                {
                    lock (Timers)
                    {
                        Timer current;
                        if (!Timers.TryGetValue(obj, out current) || current != timer) return;
                        Timers.Remove(obj);
                        timer.Dispose();
                    }
                    LifeTimeHandler h = OnExpired;
                    if (h != null) h(this, obj);
                });
                Timers[obj] = timer;
                timer.Change(Math.Max(0, seconds) * 1000L, Timeout.Infinite);
            }
        }

        public bool Remove(object obj)
        {
            lock (Timers)
            {
                Timer timer;
                if (!Timers.TryGetValue(obj, out timer)) return false;
                Timers.Remove(obj);
                timer.Dispose();
                return true;
            }
        }

        public void Clear()
        {
            lock (Timers)
            {
                foreach (Timer t in Timers.Values) t.Dispose();
                Timers.Clear();
            }
        }
    }

    /// <summary>A seekable read stream over a StorageFile; SF is the file it reads.</summary>
    public partial class RandomAccessFile : Stream
    {
        public StorageFile SF;
        private readonly FileStream Inner;

        public RandomAccessFile(StorageFile f, FileAccessMode mode)
        {
            SF = f;
            Inner = mode == FileAccessMode.Read
                ? new FileStream(f.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
                : new FileStream(f.Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
        }

        public override bool CanRead { get { return Inner.CanRead; } }
        public override bool CanSeek { get { return Inner.CanSeek; } }
        public override bool CanWrite { get { return Inner.CanWrite; } }
        public override long Length { get { return Inner.Length; } }
        public override long Position { get { return Inner.Position; } set { Inner.Position = value; } }
        public override void Flush() { Inner.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { return Inner.Read(buffer, offset, count); }
        public override long Seek(long offset, SeekOrigin origin) { return Inner.Seek(offset, origin); }
        public override void SetLength(long value) { Inner.SetLength(value); }
        public override void Write(byte[] buffer, int offset, int count) { Inner.Write(buffer, offset, count); }
        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace OpenSource.Utilities
{
    /// <summary>An event whose handlers are held weakly: a handler whose target was collected is dropped.</summary>
    public partial class WeakEvent
    {
        private readonly List<KeyValuePair<WeakReference, MethodInfo>> Handlers = new List<KeyValuePair<WeakReference, MethodInfo>>();

        public void Register(Delegate d)
        {
            if (d == null) return;
            lock (Handlers)
                foreach (Delegate single in d.GetInvocationList())
                    Handlers.Add(new KeyValuePair<WeakReference, MethodInfo>(single.Target == null ? null : new WeakReference(single.Target), single.Method));
        }

        public void UnRegister(Delegate d)
        {
            if (d == null) return;
            lock (Handlers)
                foreach (Delegate single in d.GetInvocationList())
                    Handlers.RemoveAll(h => h.Value == single.Method && (h.Key == null ? single.Target == null : h.Key.Target == single.Target));
        }

        public void Fire(params object[] args)
        {
            List<KeyValuePair<object, MethodInfo>> live = new List<KeyValuePair<object, MethodInfo>>();
            lock (Handlers)
            {
                Handlers.RemoveAll(h => h.Key != null && !h.Key.IsAlive);
                foreach (var h in Handlers) live.Add(new KeyValuePair<object, MethodInfo>(h.Key == null ? null : h.Key.Target, h.Value));
            }
            foreach (var h in live)
                if (h.Key != null || h.Value.IsStatic) h.Value.Invoke(h.Key, args);
        }
    }

    /// <summary>The stack's log: entries go to the trace listeners once Init has been called.</summary>
    public static partial class EventLogger
    {
        public enum EventLogEntryType
        {
            Error = 1,
            Warning = 2,
            Information = 4,
            SuccessAudit = 8,
            FailureAudit = 16,
        }

        private static bool Enabled;

        public static void Init()
        {
            Enabled = true;
        }

        public static void Log(EventLogEntryType type, string message)
        {
            if (Enabled) Trace.WriteLine("[" + type + "][" + DateTime.Now.ToString("HH:mm:ss.fff") + "]" + message);
        }

        public static void Log(EventLogEntryType type, Exception e)
        {
            Log(type, e.ToString());
        }

        public static void Log(string message)
        {
            Log(EventLogEntryType.Information, message);
        }

        public static void Log(Exception e)
        {
            Log(EventLogEntryType.Error, e.ToString());
        }

        public static void Log(Exception e, string message)
        {
            Log(EventLogEntryType.Error, message + ": " + e);
        }
    }
}
