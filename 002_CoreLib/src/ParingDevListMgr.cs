/*
 * Stores the paired device bundles, each a name and bundle id, as a static list and persists it to
 * dev_bundle.xml in the app's local folder using DataContractSerializer. RestoreAsync loads the
 * list and first rewrites an AirGet XML namespace in the file to the CoreLib one, so that the data
 * contract namespace matches this assembly's type. RegisterBundle and UpdateBundleName replace the
 * whole list with the single new entry. ReleaseBundle clears the list. These three start SaveAsync
 * without awaiting it. NeedParingPage, ExistAirGetDevice and HasMaxDevCount answer questions from
 * the in-memory list, so RestoreAsync should run before them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.Storage;
using Windows.Storage.Streams;
using AirGetConfigure;
using CoreLib.Common;

namespace CoreLib
{
    /// <summary>
    /// Serialized as one entry of the persisted list; both members are written and read by
    /// DataContractSerializer.
    /// </summary>
    [DataContract]
    public class MapDeviceBundle
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string BundleId { get; set; }
    }

    public sealed class ParingDevListMgr
    {
        private const string bundleFilename = "dev_bundle.xml";

        /// <summary>
        /// In-memory copy of the persisted bundles; the file only changes when SaveAsync runs.
        /// </summary>
        static List<MapDeviceBundle> _mapDeviceBundlelist = new List<MapDeviceBundle>();

        /// <summary>
        /// Passed to every serializer as-is, so any types added to it before a save or restore are
        /// accepted during that call.
        /// </summary>
        static List<Type> _knownTypes = new List<Type>();
        public static List<MapDeviceBundle> MapDeviceBundlelist { get { return _mapDeviceBundlelist; } }

        public static List<Type> KnownTypes { get { return _knownTypes; } }

        public async static Task SaveAsync()
        {
            EventLogger.FunctionLog("ParingDevListMgr", "SaveAsync", true);
            // The list is serialized to memory before the file is replaced, so a serialization
            // failure leaves the existing file untouched.
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(List<MapDeviceBundle>), KnownTypes);
                    serializer.WriteObject(ms, _mapDeviceBundlelist);
                    var file = await ApplicationData.Current.LocalFolder.CreateFileAsync(bundleFilename, CreationCollisionOption.ReplaceExisting);
                    using (var stream = await file.OpenStreamForWriteAsync())
                    {
                        // WriteObject left the position at the end; without rewinding, CopyToAsync
                        // would write an empty file.
                        ms.Seek(0, SeekOrigin.Begin);
                        await ms.CopyToAsync(stream);
                        await stream.FlushAsync();
                    }
                }
                catch(Exception ex)
                {
                    EventLogger.Log($"PairingDevListMgr class SaveAsync function got an exception = {ex.Message}");
                }         
            }
            EventLogger.FunctionLog("ParingDevListMgr", "SaveAsync", false);
        }

        public async static Task RestoreAsync()
        {
            EventLogger.FunctionLog("ParingDevListMgr", "RestoreAsync", true);
            try
            {
                // Reset first so that a missing or unreadable file, for example on first run,
                // leaves an empty list instead of stale entries.
                _mapDeviceBundlelist = new List<MapDeviceBundle>();
                var file = await ApplicationData.Current.LocalFolder.GetFileAsync(bundleFilename);
                var stream = await file.OpenStreamForReadAsync();
                XElement doc = null;
                doc = XElement.Load(stream, LoadOptions.None);
                // The read stream is closed here because the file is read and rewritten as text
                // below.
                stream.Dispose();
                if (doc != null)
                {
                    // The default data contract namespace is derived from the CLR namespace.
                    // Replacing AirGet with CoreLib in every occurrence of that namespace string
                    // lets the CoreLib type deserialize the file.
                    if (doc.FirstAttribute.Name.LocalName.ToLowerInvariant().Equals("xmlns"))
                    {
                        var airgetNameSpace = doc.FirstAttribute.Value;
                        if (airgetNameSpace.Contains("AirGet"))
                        {
                            var corelibNameSpace = airgetNameSpace.Replace("AirGet", "CoreLib");
                            string text = await FileIO.ReadTextAsync(file, UnicodeEncoding.Utf8);
                            text = text.Replace(airgetNameSpace, corelibNameSpace);
                            await FileIO.WriteTextAsync(file, text, UnicodeEncoding.Utf8);
                        }
                    }
                }
                // The file is opened again so the deserializer sees the rewritten text.
                var inStream = await file.OpenSequentialReadAsync();
                using (inStream)
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(List<MapDeviceBundle>), KnownTypes);
                    _mapDeviceBundlelist = (List<MapDeviceBundle>)serializer.ReadObject(inStream.AsStreamForRead());
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log($"PairingDevListMgr class RestoreAsync function got an exception = {ex.Message}");
            }

            EventLogger.FunctionLog("ParingDevListMgr", "RestoreAsync", false);
        }

        /// <summary>
        /// Acts only when an entry with the same bundle id but a different name exists. That entry
        /// is renamed by replacing the whole list with the new pair, which is then saved. An empty
        /// id or name returns without change.
        /// </summary>
        public static void UpdateBundleName(String strbundleId, String strName)
        {
            EventLogger.FunctionLog("ParingDevListMgr", "UpdateBundleName", true);
            if (string.IsNullOrEmpty(strbundleId) || string.IsNullOrEmpty(strName))
                return;
            bool updated = false;
            var devBundle = new MapDeviceBundle();
            devBundle.BundleId = strbundleId;
            devBundle.Name = strName;

            foreach (var item in _mapDeviceBundlelist)
            {
                // device id same, but display name not same, then update.
                if (item.BundleId.Equals(strbundleId) && !item.Name.Equals(strName))
                {
                    updated = true;
                    break;
                }
            }

            if (updated)
			{
				_mapDeviceBundlelist.Clear();
				_mapDeviceBundlelist.Add(devBundle);
                SaveAsync();
			}
            EventLogger.FunctionLog("ParingDevListMgr", "UpdateBundleName", false);
        }

        /// <summary>
        /// An exact match on both name and id leaves the list unchanged. Otherwise the list is
        /// cleared and left holding only the new pair, so at most one bundle is kept after
        /// registration.
        /// </summary>
        public static void RegisterBundle(String strName, string strbundleId)
        {
            EventLogger.FunctionLog("ParingDevListMgr", "RegisterBundle", true);
            var existed = false;
            var devBundle = new MapDeviceBundle();
            devBundle.BundleId = strbundleId;
            devBundle.Name = strName;

            foreach (var item in _mapDeviceBundlelist)
            {
                if(item.Name.Equals(devBundle.Name) && item.BundleId.Equals(devBundle.BundleId))
                {
                    existed = true;
                    break;
                }
            }

            if (!existed)
            {
                EventLogger.Log("ParingDevListMgr class RegisterBundle function will add one device , md's bundleid = " +
     devBundle.BundleId + "& md's name =" + devBundle.Name);
                _mapDeviceBundlelist.Clear();
                _mapDeviceBundlelist.Add(devBundle);
            
                SaveAsync();
            }
            EventLogger.FunctionLog("ParingDevListMgr", "RegisterBundle", false);
        }

        /// <summary>
        /// Clears all stored bundles through ReleaseOneBundle regardless of the arguments, and
        /// always returns true.
        /// </summary>
        public static bool ReleaseBundle(String strName, string strbundleId)
        {
            EventLogger.FunctionLog("ParingDevListMgr", "ReleaseBundle", true);
            ReleaseOneBundle();
            EventLogger.FunctionLog("ParingDevListMgr", "ReleaseBundle", false);
            return true;
        }

        /// <summary>
        /// Removes every entry, not just one. Saves only when the list was non-empty, so an already
        /// empty list causes no file write. Always returns true.
        /// </summary>
        public static bool ReleaseOneBundle()
        {
            EventLogger.FunctionLog("ParingDevListMgr", "ReleaseOneBundle", true);
            if (_mapDeviceBundlelist.Count > 0)
            {
                _mapDeviceBundlelist.Clear();
                SaveAsync();
            }
            EventLogger.FunctionLog("ParingDevListMgr", "ReleaseOneBundle", false);
            return true;
        }

        /// <summary>
        /// Returns false when pairing is turned off, skipped, or already done (a bundle exists in
        /// the restored list); otherwise it returns true.
        /// </summary>
        public async static Task<bool> NeedParingPage()
        {
            EventLogger.FunctionLog("ParingDevListMgr", "NeedParingPage", true);
            var needed = true;
            // AirGet not support pairing
            // AirGet support pairing, but it has paired AirGet service
            if (ConfigureDef.SupportPairing == false || StatesMgr.SkipPairing)
                needed = false;
            else
            {
                if (ExistAirGetDevice())
                    needed = false;
            }

            EventLogger.FunctionLog("ParingDevListMgr", "NeedParingPage", false);
            return needed;
        }

        public static bool ExistAirGetDevice()
        {
            EventLogger.FunctionLog("ParingDevListMgr", "ExistAirGetDevice", true);
            if (_mapDeviceBundlelist.Count > 0)
            {
                EventLogger.FunctionLog("ParingDevListMgr", "ExistAirGetDevice", false);
                return true;
            }
            EventLogger.FunctionLog("ParingDevListMgr", "ExistAirGetDevice", false);
            return false;
        }

        /// <summary>
        /// True when the stored count has reached ConfigureDef.MaxBundledevCount; with a limit of
        /// 1, a single registered bundle is already the maximum.
        /// </summary>
        public async static Task<bool> HasMaxDevCount()
        {
            EventLogger.FunctionLog("ParingDevListMgr", "HasMaxDevCount", true);
            if (_mapDeviceBundlelist.Count >= ConfigureDef.MaxBundledevCount)
            {
                EventLogger.FunctionLog("ParingDevListMgr", "HasMaxDevCount", false);
                return true;
            }
            EventLogger.FunctionLog("ParingDevListMgr", "HasMaxDevCount", false);
            return false;
        }
    }
}
