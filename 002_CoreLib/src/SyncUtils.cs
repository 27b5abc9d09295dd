/*
 * Static helpers for a Windows Runtime app. They cover reflection lookups that walk a type's
 * declared members, XmlReader and XmlWriter factories with prefix-aware element writing, and
 * conversions between TimeSpan or DateTime and text or epoch milliseconds. They also provide
 * blocking waits on tasks and WinRT async operations. The RunSync overloads wait in 100 ms slices
 * and pump the current thread's CoreWindow dispatcher between slices, so a UI-thread caller keeps
 * handling events while it blocks; LoadFileBuffer relies on this to open a file synchronously.
 * Mono detection is computed once and then served from two static flags.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Windows.UI.Core;
using System;
using Windows.Foundation;
using Windows.Storage;
using System.Threading.Tasks;
using System.Reflection;
using System.Net.Http;

namespace CoreLib
{
    public class SyncUtils
    {
        /// <summary>
        /// Returns the native Win32 id of the calling thread through P/Invoke.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern int GetCurrentThreadId();

        /// <summary>
        /// Set to true by the first IsMono call, after which MonoActive holds the cached answer and
        /// the type lookup is not repeated.
        /// </summary>
        static bool MonoDetected = false;
        static bool MonoActive = false;

        // Mono detection
        public static bool IsMono()
        {
            if (MonoDetected)
            {
                return MonoActive;
            }

            // The runtime is taken to be Mono when a type named Mono.Runtime can be resolved.
            MonoActive = Type.GetType("Mono.Runtime") != null;
            MonoDetected = true;
            return MonoActive;
        }

        /// <summary>
        /// The upward walks in GetField, GetFields and GetProperty stop when they reach this type,
        /// so members declared on System.Object itself are never returned.
        /// </summary>
        static Type rootType = typeof(System.Object);

        public static System.Reflection.MethodInfo GetMethod(Type ObjectType, string method)
        {
            // Only methods declared on ObjectType itself are searched, not those of base classes;
            // if the name is overloaded GetDeclaredMethod throws, so use the overload that takes
            // parameter types.
            return ObjectType.GetTypeInfo().GetDeclaredMethod(method);
        }

        public static System.Reflection.MethodInfo GetMethod(Type ObjectType, string method, Type[] TypeParm)
        {
            // Matching is by exact parameter types in order, with no assignability: TypeParm
            // {typeof(int)} does not match a method whose single parameter is long or object.
            var t2 = ObjectType.GetTypeInfo().GetDeclaredMethods(method);
            if (t2 != null)
            {
                foreach (var t1 in t2)
                {
                    var p = t1.GetParameters();
                    if (p.Length == TypeParm.Length)
                    {
                        bool same = true;
                        for (int i = 0; i < p.Length; i++)
                        {
                            if (p[i].ParameterType != TypeParm[i])
                            {
                                same = false;
                            }
                        }

                        if (same)
                        {
                            return t1;
                        }
                    }
                }
            }

            // When no declared method matches, this throws NotImplementedException instead of
            // returning null, unlike GetField and GetProperty.
            throw new NotImplementedException();
        }

        public static System.Reflection.ConstructorInfo GetConstructor(Type ObjectType, Type[] TypeParm)
        {
            // DeclaredConstructors lists the constructors declared on this type regardless of
            // visibility, and they are matched by exact parameter types as in GetMethod.
            var t2 = ObjectType.GetTypeInfo().DeclaredConstructors;
            if (t2 != null)
            {
                foreach (var t1 in t2)
                {
                    var p = t1.GetParameters();
                    if (p.Length == TypeParm.Length)
                    {
                        bool same = true;
                        for (int i = 0; i < p.Length; i++)
                        {
                            if (p[i].ParameterType != TypeParm[i])
                            {
                                same = false;
                            }
                        }

                        if (same)
                        {
                            return t1;
                        }
                    }
                }
            }

            throw new NotImplementedException();
        }

        public static System.Reflection.ConstructorInfo GetConstructor(Type ObjectType)
        {
            // Looks for a constructor with no parameters; if there is none, the call throws
            // NotImplementedException.
            return GetConstructor(ObjectType, new Type[0]);
        }

        public static System.Reflection.FieldInfo GetField(Type ObjectType, string FieldName)
        {
            // Searches from the given type upward, and the first match wins, so a field on a
            // derived class hides a same-named field on its base.
            while (ObjectType != rootType)
            {
                var o2 = ObjectType.GetTypeInfo().GetDeclaredField(FieldName);
                if (o2 != null)
                {
                    return o2;
                }

                ObjectType = ObjectType.GetTypeInfo().BaseType;
            }

            return null;
        }

        public static System.Reflection.FieldInfo[] GetFields(Type type)
        {
            List<FieldInfo> result = new List<FieldInfo>();
            // Gathers fields level by level, derived type first; private fields of base classes
            // are included, and same-named fields on different levels all appear.
            while (type != rootType)
            {
                foreach (var f in type.GetTypeInfo().DeclaredFields)
                {
                    result.Add(f);
                }

                type = type.GetTypeInfo().BaseType;
            }

            return result.ToArray();
        }

        public static System.Reflection.PropertyInfo GetProperty(Type ObjectType, string PropertyName)
        {
            while (ObjectType != rootType)
            {
                var o2 = ObjectType.GetTypeInfo().GetDeclaredProperty(PropertyName);
                if (o2 != null)
                {
                    return o2;
                }

                ObjectType = ObjectType.GetTypeInfo().BaseType;
            }

            return null;
        }

        public static T[] ToArray<T>(IList<object> list)
        {
            // Each element is cast to T, so an element of another type throws
            // InvalidCastException; an empty list gives an empty array.
            var new_list = new T[list.Count];
            for (int i = 0; i < new_list.Length; i++)
            {
                new_list[i] = (T)list[i];
            }
            return new_list;
        }

        public static List<T2> UnsafeConvertList<T1, T2>(List<T1> from)
        {
            List<T2> r = new List<T2>();
            // The whole list is cast to IEnumerable<T2>, which works only through reference-type
            // covariance, e.g. List<string> to IEnumerable<object>; List<int> to IEnumerable<long>
            // throws InvalidCastException.
            r.AddRange((IEnumerable<T2>)from);
            return r;
        }

        public static XmlReader CreateXmlReader(string xml)
        {
            var sr = new StringReader(xml);
            XmlReaderSettings xrs = new XmlReaderSettings();
            // Comments, whitespace-only nodes and processing instructions are skipped, so callers
            // reading the result see only elements, attributes and text.
            xrs.IgnoreComments = true;
            xrs.IgnoreWhitespace = true;
            xrs.IgnoreProcessingInstructions = true;

            XmlReader xmlReader = XmlReader.Create(sr, xrs);
            return xmlReader;
        }

        public static XmlWriter CreateXmlWriter(Stream output)
        {
            XmlWriterSettings xws = new XmlWriterSettings();
            xws.Encoding = Encoding.UTF8;
            xws.Indent = true;
            // With character checking off, characters that are not valid in XML are written out
            // instead of causing an exception.
            xws.CheckCharacters = false;

            XmlWriter xmlWriter = XmlWriter.Create(output, xws);
            return xmlWriter;
        }

        public static XmlWriter CreateXmlWriter(TextWriter output)
        {
            XmlWriterSettings xws = new XmlWriterSettings();
            xws.Encoding = Encoding.Unicode;
            xws.Indent = true;
            xws.CheckCharacters = false;

            XmlWriter xmlWriter = XmlWriter.Create(output, xws);
            return xmlWriter;
        }

        private static void splitPrefixLocalName(string ns_tag, out string prefix, out string local)
        {
            // Splits at the first colon only: "dc:title" gives prefix "dc" and local "title",
            // "a:b:c" gives "a" and "b:c", and a name without a colon gives a null prefix.
            int colon = ns_tag.IndexOf(':');
            if (colon != -1)
            {
                prefix = ns_tag.Substring(0, colon);
                local = ns_tag.Substring(colon + 1);
            }
            else
            {
                prefix = null;
                local = ns_tag;
            }
        }

        public static void WriteStartElement(XmlWriter xmlWriter, string ns_tag)
        {
            string prefix, name;
            splitPrefixLocalName(ns_tag, out prefix, out name);
            // The namespace argument is null, so the prefix is resolved against namespace
            // declarations already in scope in the writer.
            xmlWriter.WriteStartElement(prefix, name, null);
        }

        public static void WriteElementString(XmlWriter xmlWriter, string ns_tag, string value)
        {
            string prefix, name;
            splitPrefixLocalName(ns_tag, out prefix, out name);
            xmlWriter.WriteElementString(prefix, name, null, value);
        }

        public static TResult RunSync<TResult>(IAsyncOperation<TResult> asyncOp)
        {
            var task = asyncOp.AsTask();

            while (true)
            {
                // Wait returns after at most 100 ms; for a faulted or canceled task it throws
                // AggregateException, so the loop exits through that exception.
                task.Wait(100);

                // RanToCompletion, Canceled and Faulted are the only TaskStatus values at or above
                // RanToCompletion, so this tests for any finished state.
                if (task.Status >= TaskStatus.RanToCompletion)
                {
                    break;
                }

                // Returns null on threads without a window, where the loop simply keeps waiting.
                // On the UI thread, pumping queued events lets continuations posted back to that
                // thread run, and without it such a task could never finish while this thread
                // blocks.
                CoreWindow window = CoreWindow.GetForCurrentThread();

                if (window != null)
                {
                    window.Dispatcher.ProcessEvents(CoreProcessEventsOption.ProcessAllIfPresent);
                }
            }

            return task.Result;
        }

        public static TResult RunSync<TResult>(Task<TResult> task)
        {
            while (true)
            {
                task.Wait(100);

                if (task.Status >= TaskStatus.RanToCompletion)
                {
                    break;
                }

                CoreWindow window = CoreWindow.GetForCurrentThread();

                if (window != null)
                {
                    window.Dispatcher.ProcessEvents(CoreProcessEventsOption.ProcessAllIfPresent);
                }
            }

            return task.Result;
        }

        public static void RunSync(IAsyncAction action)
        {
            // The action is converted to a Task and waited on by the non-generic overload below.
            RunSync(action.AsTask());
        }

        public static void RunSync(Task task)
        {
            while (true)
            {
                task.Wait(100);

                if (task.Status >= TaskStatus.RanToCompletion)
                {
                    break;
                }

                CoreWindow window = CoreWindow.GetForCurrentThread();

                if (window != null)
                {
                    window.Dispatcher.ProcessEvents(CoreProcessEventsOption.ProcessAllIfPresent);
                }
            }
        }

        public static TResult RunSync<TResult, TProgress>(IAsyncOperationWithProgress<TResult, TProgress> asyncOperationWithProgress)
        {
            var task = asyncOperationWithProgress.AsTask();

            while (true)
            {
                task.Wait(100);

                if (task.Status >= TaskStatus.RanToCompletion)
                {
                    break;
                }

                CoreWindow window = CoreWindow.GetForCurrentThread();

                if (window != null)
                {
                    window.Dispatcher.ProcessEvents(CoreProcessEventsOption.ProcessAllIfPresent);
                }
            }

            return task.Result;
        }

        public static string TimeSpanToTimeString(TimeSpan ts)
        {
            // The Hours component only runs 0 to 23, so whole days are dropped: 1 day, 2 h, 3 min
            // and 4 s gives "02:03:04".
            var sts = string.Format("{0:00}", ts.Hours) + ":" + string.Format("{0:00}", ts.Minutes) + ":" + string.Format("{0:00}", ts.Seconds);
            return sts;
        }

        /// <summary>
        /// HH:MM:SS.FFF or SSS
        /// </summary>
        public static TimeSpan NptToTimeSpan(string ts)
        {
            // The result stays zero when parsing fails for any reason, including a null input,
            // whose Trim throws into the empty catch.
            var t = new TimeSpan(0);

            try
            {
                ts = ts.Trim();
                if (ts.IndexOf(':') != -1)
                {
                    // TimeSpan.Parse reads two parts as hours and minutes, so "1:30" becomes 1 h
                    // 30 min, while "00:01:30.5" becomes 90.5 s.
                    t = TimeSpan.Parse(ts);
                }
                else
                {
                    // Uses the invariant culture, so "12.5" is read with a period as the decimal
                    // separator.
                    t = TimeSpan.FromSeconds(double.Parse(ts, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            catch (Exception)
            {
            }

            return t;
        }

        public static string TimeSpanToNpt(TimeSpan ts)
        {
            // Outputs seconds only, with three decimals: 1 min 2.5 s gives "62.500"; the separator
            // is always a period.
            var sts = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.000}", ts.TotalSeconds);
            return sts;
        }

        public static String CurrentTimeRFC1123String()
        {
            // The "r" format writes the RFC 1123 pattern ending in "GMT" without converting, which
            // is why the UTC time is used.
            return System.DateTime.UtcNow.ToString("r");
        }

        public static byte[] LoadFileBuffer(StorageFile InFile, int count)
        {
            System.IO.Stream s = null;
            try
            {
                // Blocks on opening the stream, pumping UI events if called on the UI thread.
                s = RunSync(InFile.OpenStreamForReadAsync());

                byte[] b = new byte[count];
                // A single Read is trusted to fill the buffer; a file shorter than count, or a
                // read returning fewer bytes, yields null rather than a partial buffer.
                if (s.Read(b, 0, count) != count)
                {
                    return null;
                }
                return b;
            }
            finally
            {
                if (s != null)
                {
                    // Runs on every exit path, including the null return and exceptions from Read.
                    s.Dispose();
                }
            }
        }

        public static DateTime ConvertMillisecondstoDataTime(long millseconds)
        {
            // Milliseconds are counted from the Unix epoch in UTC and the sum is converted to
            // local time; 86,400,000 gives one day after the epoch, and negative values land
            // before it.
            System.DateTime date = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

            TimeSpan span = TimeSpan.FromMilliseconds(millseconds);

            return (date + span).ToLocalTime();
        }
    }
}
