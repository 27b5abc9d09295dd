/*
 * Classifies DLNA items by UPnP class and ARIB properties, builds UPnP search criteria, and checks
 * network and database-save conditions. GetTaskType and IsmatchItem lowercase an item's media
 * class and look for one of the four class prefixes stored in the static fields. GetSearchString
 * writes the same classes inside derivedfrom criteria that exclude reference items. IsValidItem
 * and GetCurrentTask use ARIB properties to separate TV items from video items, and GetCurrentTask
 * falls back to per-item classification when the device cannot search. The remaining helpers
 * return localized error strings or null, and decide whether a data container's state should be
 * saved.
 */
using AirGetConfigure;
using AppResouceLibrary;
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.UI.Xaml.Controls;
using static CoreLib.MediaCommonInformation;
using static CoreLib.MediaLibraryDef;

namespace CoreLib
{
    public class DlnaUtils
    {
        /// <summary>
        /// These are stored in lowercase because the item's class string is lowercased before a
        /// substring test, so a subclass such as "object.item.imageItem.photo" still matches the
        /// image prefix.
        /// </summary>
        public static String ImagetypeString = "object.item.imageitem";
        public static String MusictypeString = "object.item.audioitem";
        public static String VideotypeString = "object.item.videoitem";
        public static String MLDocString = "object.item.textitem";

        public static string GetSearchString(MediaLibraryDef.eTaskType TaskType)
        {
            string search_str = "";
            switch (TaskType)
            {
                case eTaskType.TYPE_IMAGE:
                    search_str = "upnp:class derivedfrom \"object.item.imageItem\" and @refID exists false";
                    break;
                case eTaskType.TYPE_MUSIC:
                    search_str = "upnp:class derivedfrom \"object.item.audioItem\" and @refID exists false";
                    break;
                case eTaskType.TYPE_VIDEO:
                case eTaskType.TYPE_TV:
                    search_str = "upnp:class derivedfrom \"object.item.videoItem\" and @refID exists false";
                    break;
                default:
                    break;
            }
            return search_str;
        }

        /// <summary>
        /// Containers are always TYPE_ALL, and any item with ARIB properties is TV. Otherwise the
        /// first prefix found in the media class decides the type. When none matches, the loop ends
        /// with index 4, no case applies, and the initial TYPE_IMAGE is returned. For example,
        /// "object.item.audioItem.musicTrack" lowercases to contain the prefix at index 1, giving
        /// TYPE_MUSIC.
        /// </summary>
        public static MediaLibraryDef.eTaskType GetTaskType(DlnaMediaItemBasicPropertiesRT basic, Gallaria.DLNAWinRT.DlnaMediaItemAribPropertiesRT aribProp)
        {
            MediaLibraryDef.eTaskType task = MediaLibraryDef.eTaskType.TYPE_IMAGE;

            if (basic.isContainer)
            {
                task = MediaLibraryDef.eTaskType.TYPE_ALL;
                return task;
            }

            if (aribProp != null)
            {
                task = MediaLibraryDef.eTaskType.TYPE_TV;
            }
            else
            {
                List<string> strList = new List<string>();
                strList.Add(ImagetypeString);
                strList.Add(MusictypeString);
                strList.Add(VideotypeString);
                strList.Add(MLDocString);

                int index;
                // The switch below relies on this list order: index 0 is image, 1 music, 2 video
                // and 3 document.
                for (index = 0; index < strList.Count(); index++)
                {
                    var str = strList.ElementAt(index);
                    if (basic.MediaClassString.ToLowerInvariant().Contains(str))
                    {
                        break;
                    }
                }

                switch (index)
                {
                    case 0:
                        task = MediaLibraryDef.eTaskType.TYPE_IMAGE;
                        break;
                    case 1:
                        task = MediaLibraryDef.eTaskType.TYPE_MUSIC;
                        break;
                    case 2:
                        task = eTaskType.TYPE_VIDEO;
                        break;
                    case 3:
                        task = eTaskType.TYPE_DOC;
                        break;
                }
            }

            return task;
        }

        /// <summary>
        /// Containers match every item type. An item type not listed in the switch leaves str
        /// empty, and Contains("") is true, so every item matches it.
        /// </summary>
        public static bool IsmatchItem(DlnaMediaItemBasicPropertiesRT basic, eItemType itemType)
        {
            bool isMatch = false;
            string str = "";
            switch (itemType)
            {
                case eItemType.Image_type:
                    str = ImagetypeString;
                    break;
                case eItemType.Music_type:
                    str = MusictypeString;
                    break;
                case eItemType.Video_type:
                    str = VideotypeString;
                    break;
                case eItemType.Doc_type:
                    str = MLDocString;
                    break;
            }

            if (!basic.MediaClassString.ToLowerInvariant().Contains(str) && !basic.isContainer)
            {
                isMatch = false;
            }
            else
            {
                isMatch = true;
            }

            return isMatch;
        }

        public static string ExceptionError(int UPnPErrorCode, String DeviceAttributesName)
        {
            // Both parameters are ignored; the message is formatted only with the selected
            // device's model name.
            return string.Format(ResourceLib.GetString("DMSNotAvailableFromDMS"), DlnaEngine.SelectedDevice.CurDev.ModleName);
        }

        /// <summary>
        /// For Loopback testing.
        /// </summary>
        public static bool CheckLoopBack(string hostip)
        {
            EventLogger.Log("CheckLoopBack");
            foreach (HostName host in NetworkInformation.GetHostNames())
            {
                EventLogger.Log(host.CanonicalName);
                if (host.CanonicalName.Contains(hostip))
                {
                    return true;
                }
            }
            return false;
        }

        public static string InitForRead(IDlnaMediaItemRT storageFolder)
        {
            
            // The message is built before the null check, so SelectedDevice is read even for a
            // valid folder. A non-null folder yields null.
            string errStr = string.Format(ResourceLib.GetString("DMSNotAvailableFromDMS"), DlnaEngine.SelectedDevice.CurDev.ModleName);
            if (storageFolder == null)
            {
                return errStr;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the network is available, and also returns null when ShowError is
        /// false; only an unavailable network with ShowError true yields the localized message.
        /// </summary>
        public static string CheckNetworkAvailable(bool ShowError = true)
        {
            String resourceStr = null;
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                if (ShowError)
                {
                    resourceStr = "NetworkIsNotAvailableAgain";
                    resourceStr = AppResouceLibrary.ResourceLib.GetString(resourceStr);
                }
                return resourceStr;
            }

            return resourceStr;
        }

        /// <summary>
        /// TV accepts only items with ARIB properties and video only items without them, while
        /// every other task type accepts all items. dlnaitem must be non-null for TV and video.
        /// </summary>
        public static bool IsValidItem(MediaLibraryDef.eTaskType currentaskType, IDlnaMediaItemRT dlnaitem)
        {
            bool isValid = true;

            if (currentaskType == MediaLibraryDef.eTaskType.TYPE_TV)
            {
                if (dlnaitem.AribProperties == null)
                {
                    isValid = false;
                }
            }
            else if (currentaskType == MediaLibraryDef.eTaskType.TYPE_VIDEO
                && dlnaitem.AribProperties != null)
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// When the device supports search, the caller's task type is kept. Otherwise each item is
        /// classified from its own properties, so a container becomes TYPE_ALL.
        /// </summary>
        public static MediaLibraryDef.eTaskType GetCurrentTask(DlnaEngine dlnaDev, IDlnaMediaItemRT dlnaitem, eTaskType TaskType)
        {
            var currentTask = TaskType;
            if (!dlnaDev.IsSupportSearch())
            {
                currentTask = GetTaskType(dlnaitem.GetMediaItemBasicProperties(), dlnaitem.AribProperties);
            }

            return currentTask;
        }

        /// <summary>
        /// TYPE_ALL is never saved, and without database support the result is false. With support,
        /// either fetching all data or already-loaded data enables saving, but a cancelled add
        /// overrides both and returns false.
        /// </summary>
        public static bool IsNeedSaveStatestoDB(DataContainer currentDataContainer, eTaskType  TaskType)
        {
            var result = false;
            if (TaskType == MediaLibraryDef.eTaskType.TYPE_ALL)
            {
                return result;
            }
            if (ConfigureDef.SupportDB)
            {
                if (currentDataContainer.IsGetAlldata)
                {
                    result = true;
                }
                else if (currentDataContainer.DatahasLoaded())
                {
                    result = true;
                }

                if (currentDataContainer.AddDataIsCancel)
                {
                    result = false;
                }
            }

            return result;
        }
    }
};
