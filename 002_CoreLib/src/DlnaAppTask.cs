/*
 * Models installed apps reported by a DLNA device for data binding. AppItem copies one
 * DlnaAppInfoRT into fields at construction, and AppGroup collects AppItems under a title.
 * Property setters go through SetProperty so bound views are notified of changes. The identifier
 * and the system flag are read-only after construction.
 */
using AppResouceLibrary;
using Gallaria.DLNAWinRT;
using System;
using Windows.Storage.Search;

namespace CoreLib
{
    public sealed class AppItem : CoreLib.Common.BindableBase
    {
        private string _uniqueId = string.Empty;
        private string _name = string.Empty;
        private string _version = string.Empty;
        private DateTime _installTime;
        private DateTime _lastUpdateTime;
        private Uri _iconUri;
        private int _size;
        bool _isSystem;
        bool _isOnSDCard;
        Uri _apkDownloadUri;

        /// <summary>
        /// Install and update times are converted to local time once here, so the properties hold
        /// local values; the other fields are copied as given.
        /// </summary>
        public AppItem(DlnaAppInfoRT appInfoRT)
        {
            this._uniqueId = appInfoRT.PackageName;
            this._installTime = appInfoRT.FirstInstallTime.ToLocalTime();
            this._lastUpdateTime = appInfoRT.LastUpdateTime.ToLocalTime();
            this._name = appInfoRT.Name;
            this._version = appInfoRT.VersionName;
            _size = appInfoRT.AppSize;

            this._iconUri = appInfoRT.AppIconUri;
            this._apkDownloadUri = appInfoRT.ApkDownloadUri;
            this._isSystem = appInfoRT.IsSystem;
            this._isOnSDCard = appInfoRT.OnSdcard;
        }

        /// <summary>
        /// The package name, fixed at construction because there is no setter.
        /// </summary>
        public string UniqueId
        {
            get { return this._uniqueId; }
        }

        public DateTime InstalledTime
        {
            get { return this._installTime; }
            set { this.SetProperty(ref this._installTime, value); }
        }

        public DateTime LastUpdateTime
        {
            get { return this._lastUpdateTime; }
            set { this.SetProperty(ref this._lastUpdateTime, value); }
        }

        public string Name
        {
            get { return this._name; }
            set { this.SetProperty(ref this._name, value); }
        }

        public string Version
        {
            get { return this._version; }
            set { this.SetProperty(ref this._version, value); }
        }

        public Uri Icon
        {
            get { return this._iconUri; }
            set { this.SetProperty(ref this._iconUri, value); }
        }

        /// <summary>
        /// Holds whatever AppSize reports, with no unit conversion here.
        /// </summary>
        public int Size
        {
            get { return this._size; }
            set { this.SetProperty(ref this._size, value); }
        }

        public bool IsFromSystem
        {
            get { return this._isSystem; }
        }

        public bool IsOnSDCard
        {
            get { return this._isOnSDCard; }
            set { this.SetProperty(ref this._isOnSDCard, value); }
        }

        public Uri ApkDownloadUri
        {
            get { return this._apkDownloadUri; }
            set { this.SetProperty(ref this._apkDownloadUri, value); }
        }
    }

    /// <summary>
    /// Generic group data model.
    /// </summary>
    public sealed class AppGroup : System.Collections.ObjectModel.ObservableCollection<AppItem>
    {
        /// <summary>
        /// The base collection raises change events as AppItems are added or removed; Title is a
        /// plain property with no change notification.
        /// </summary>
        public AppGroup() { }
        public string Title { get; set; }
    }
}
