/*
 * Keeps one shared instance that adds an "all media" entry to the DMS manager's device list and
 * builds a combined list of DLNA, local and aggregate devices for display. Callers reach it
 * through TheOnly. LoadCurdMSAndofflineList fills curdMSAndofflineList from
 * DMSMgr.TheOnly.CurDMSList and the keys of AggregateDevList, and CheckAggregatesDevices reloads
 * that list before checking it. State is shared through the two public collections, which any
 * caller can change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppResouceLibrary;
using AirGetConfigure;

namespace CoreLib
{
    public sealed class DMSAggregates
    {
        private static readonly DMSAggregates _theOneandOnly = new DMSAggregates();

        public static DMSAggregates TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }

        /// <summary>
        /// Filled by LoadCurdMSAndofflineList. A non-empty list counts as already loaded, so only a
        /// refresh rebuilds it.
        /// </summary>
        public ObservableVector curdMSAndofflineList = new ObservableVector();

        private Dictionary<DeviceInformation, DlnaEngine> aggregateDevList = new Dictionary<DeviceInformation, DlnaEngine>();
        public Dictionary<DeviceInformation, DlnaEngine> AggregateDevList
        {
            get { return aggregateDevList; }
        }

        protected DMSAggregates()
        {
            
        }

        /// <summary>
        /// Scans from the end and returns at the first entry whose source type is All_Media, so a
        /// call adds at most one such entry. If none is found, it adds one with the localized name
        /// and the default icon.
        /// </summary>
        public static void AddAggregatesDeviceToUI()
        {
            for (int i = (DMSMgr.TheOnly.CurDMSList.Count - 1); i >= 0; i--)
            {
                var devInf = DMSMgr.TheOnly.CurDMSList.ElementAt(i) as DeviceInformation;
                if (devInf.SourceDevice_Type == MediaLibraryDef.Source_Type.All_Media)
                {
                    return;
                }
            }

            string deviceName = ResourceLib.GetString("AggregatesDevices");
            DeviceInformation.AddDevice(DMSMgr.TheOnly.CurDMSList, deviceName, MediaLibraryDef.Source_Type.All_Media, ConfigureDef.defaultIcon, false);
        }

        public async Task SaveAggregateDevicesToDB()
        {
            if (TheOnly.AggregateDevList.Count > 0)//aggrregates devices have been existed in db
            {
                return;
            }

            DeviceInformation aggregateDeviceInfo = null;
            foreach (var kvp in TheOnly.AggregateDevList)
            {
                aggregateDeviceInfo = kvp.Key;
                if (aggregateDeviceInfo.SourceDevice_Type != MediaLibraryDef.Source_Type.Dlna_Media)
                {
                    var type = aggregateDeviceInfo.SourceDevice_Type;
                }
            }
        }

        public void SortDevices()
        {
            
        }

        /// <summary>
        /// With isRefresh the list is cleared first; without it, a second call returns as soon as
        /// the list has items. DLNA and local devices from CurDMSList are added with DevIsOn false.
        /// Aggregate devices not already present are then added with IsOnline false. Every
        /// aggregate device ends with DevIsOn true, including ones already in the list.
        /// </summary>
        public async Task LoadCurdMSAndofflineList(bool isRefresh)
        {
            DeviceInformation devInfo;
            if (isRefresh)
            {
                curdMSAndofflineList.Clear();
            }
            if (curdMSAndofflineList.Count > 0)//loaded
            {
                return;
            }

            foreach (var item in DMSMgr.TheOnly.CurDMSList)
            {
                devInfo = item as DeviceInformation;
                if (devInfo.SourceDevice_Type == MediaLibraryDef.Source_Type.Dlna_Media || devInfo.SourceDevice_Type == MediaLibraryDef.Source_Type.Local_Media)
                {
                    devInfo.DevIsOn = false;
                    curdMSAndofflineList.Add(item);
                }
            }
            foreach (var kvp in TheOnly.AggregateDevList)
            {
                if (!curdMSAndofflineList.Contains(kvp.Key))
                {
                    kvp.Key.IsOnline = false;
                    curdMSAndofflineList.Add(kvp.Key);
                }

                kvp.Key.DevIsOn = true;
            }
        }

        /// <summary>
        /// Rebuilds the list with a refresh, then looks for an aggregate device that is local or
        /// present in the list. With an empty AggregateDevList nothing matches, so the message is
        /// shown.
        /// </summary>
        public async Task CheckAggregatesDevices()
        {
            await TheOnly.LoadCurdMSAndofflineList(true);
            bool isShowDevice = false;
            foreach (var kvp in TheOnly.AggregateDevList)
            {
                if (kvp.Key.SourceDevice_Type == MediaLibraryDef.Source_Type.Local_Media || curdMSAndofflineList.Contains(kvp.Key))
                {
                    isShowDevice = true;
                    break;
                }
            }
            if (!isShowDevice)
            {
                Utils.ShowMessage("You have not show any device or the device is offline");
            }
        }

        public async Task SaveUserChanged()
        {
        }
    }
}
