/*
 * Keeps one shared list of the apps installed on the selected device and mirrors it into two
 * groups, user apps and system apps. Every change to All goes through AllItemsCollectionChanged,
 * which adds to, removes from or clears the matching group, so callers change only All.
 * GetAppsAsync refills All from the device's app service, UninstallAppAsync drops an entry once
 * the device confirms, and ClearInfo empties it along with the base state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Gallaria.DLNAWinRT;
using AppResouceLibrary;
using CoreLib.Common;

namespace CoreLib
{
    public sealed class DlnaApp : MobileQuickStartInfor
    {
        /// <summary>
        /// Indexes into Groups; they line up only because the constructor adds the User group first
        /// and the System group second.
        /// </summary>
        const int APP_GROUP_USER = 0;
        const int APP_GROUP_SYSTEM = 1;

        /// <summary>
        /// The constructor is private, so every caller shares this one list and its groups through
        /// TheOnly.
        /// </summary>
        private static readonly DlnaApp _theOnlyOne = new DlnaApp();
        private ObservableCollection<AppItem> _allList = new ObservableCollection<AppItem>();
        private List<AppGroup> _groupList = new List<AppGroup>();

        DlnaApp()
        {
            quickStartType = QuickStartType.Type_Apps;
            BgImage = Constant.bgAppimg;
            Image = Constant._appimg;
            DisplayUIType = BindableBase.eDisplayUIType.QuickStart_type;

            // Hooks the handler that keeps Groups in step with All.
            All.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(AllItemsCollectionChanged);

            AppGroup group = new AppGroup();
            group.Title = ResourceLib.GetString("User");
            Groups.Add(group);

            group = new AppGroup();
            group.Title = ResourceLib.GetString("System");
            Groups.Add(group);
        }

        public static DlnaApp TheOnly { get { return _theOnlyOne; } }

        public ObservableCollection<AppItem> All { 
            get { return _allList; }
        }

        void AllItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only the first item of each Add or Remove change is routed, by IsFromSystem; Reset,
            // raised when All is cleared, empties both groups, and any other action leaves the
            // groups unchanged.
            switch (e.Action) {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    AppItem addedApp = e.NewItems[0] as AppItem;
                    if(addedApp.IsFromSystem){
                        Groups[APP_GROUP_SYSTEM].Add(addedApp);
                    } else {
                        Groups[APP_GROUP_USER].Add(addedApp);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    AppItem removedApp = e.OldItems[0] as AppItem;
                    if(removedApp.IsFromSystem){
                        Groups[APP_GROUP_SYSTEM].Remove(removedApp);
                    } else {
                        Groups[APP_GROUP_USER].Remove(removedApp);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    Groups[APP_GROUP_USER].Clear();
                    Groups[APP_GROUP_SYSTEM].Clear();
                    break;
            }
        }


        public List<AppGroup> Groups { 
            get { return _groupList; }
        }

        /// <summary>
        /// Get all Apps
        /// </summary>
        public async Task<bool?> GetAppsAsync(int from = 0, int count = 0)
        {
            // A result other than false, that is true or null, is returned at once without
            // contacting the device; only false goes on to fetch.
            bool? dataRetrieved = CheckStateBeforeRead(count, All.Count);
            if (dataRetrieved != false){
                return dataRetrieved;
            }
            IsGettingMainDataList = true;
            try
            {
                // Clearing All raises Reset, which also empties both groups before the new list is
                // loaded.
                All.Clear();
                IList<DlnaAppInfoRT> appList = await DlnaEngine.SelectedDevice.AppService.GetAppInfo(from, count);
                foreach (DlnaAppInfoRT rtAppInfo in appList)
                {
                    AppItem appItem = new AppItem(rtAppInfo);
                    All.Add(appItem);
                }
                dataRetrieved = true;
            }
            catch (Exception ex)
            {
                // On failure the message is kept in ErrorString and the result is false;
                // OnDataRequestComplete runs in every case with the same count and result.
                ErrorString = ex.Message;
                dataRetrieved = false;
            }
            finally
            {
                OnDataRequestComplete(count, dataRetrieved);
            }
            return dataRetrieved;
        }

        /// <summary>
        /// Uninstall an App
        /// </summary>
        /// <param name="appId">Id of the App to be uninstalled</param>
        public async Task<bool> UninstallAppAsync(string appId)
        {
            try
            {
                int retCode = await DlnaEngine.SelectedDevice.AppService.Uninstall(appId);
                // The local list is changed only when the device returns 0. Any other code, or an
                // exception, makes the method return false.
                if (retCode == 0)
                {
                    // The match is by UniqueId; if no local entry has that id the list stays as it
                    // is and the method still returns true.
                    var foundApp = All.FirstOrDefault((appInfo) => appInfo.UniqueId.Equals(appId));
                    if (null!=foundApp)
                        All.Remove(foundApp);
                }
                return retCode == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override void ClearInfo()
        {
            base.ClearInfo();
            // Clearing All also empties both groups through the Reset handling.
            All.Clear();
        }
    }
}
