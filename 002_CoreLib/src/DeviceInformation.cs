/*
 * Models one media source in the device list, such as the local media entry or a device reached
 * through DlnaEngine, with bindable name, online, power, image and device-detail properties. The
 * static helpers build entries into an ObservableVector. AddorRemoveLocalDevice adds the single
 * local-media entry when none exists, and AddDevice appends a device, optionally refusing a second
 * one of the same source type. GetMobileInfoAsync reads details from the selected DLNA device and
 * spreads them over the version, battery and storage properties. Several of those setters also
 * save the value to the shared settings as the last paired device's data.
 */
namespace CoreLib
{
    using AirGetConfigure;
    using AppResouceLibrary;
    using CoreLib.Common;
    using Gallaria.DLNAWinRT;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Windows.Storage.FileProperties;
    using Windows.Storage.Streams;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Media.Imaging;
    using CoreLib;

    public class DeviceInformation : CoreLib.MediaCommonInformation
    {
        /// <summary>
        /// Holds the enum's zero value unless the two-argument constructor or SourceDevice_Type
        /// sets it.
        /// </summary>
        private MediaLibraryDef.Source_Type _source_Type;
        
        public DeviceInformation(string sDeviceName)
        {
            this.sDevName = sDeviceName;
        }

        public DeviceInformation(string sDeviceName, MediaLibraryDef.Source_Type _tmpSource_Type)
        {
            this.sDevName = sDeviceName;
            _source_Type = _tmpSource_Type;
        }

        /// <summary>
        /// Only this constructor replaces the literal Online default with the localized text; it
        /// leaves the device name null.
        /// </summary>
        public DeviceInformation() //Constructor of Local Information
        {
            this.OnlineType = ResourceLib.GetString("Online");
        }

        private string sDevName;
        public string DevName
        {
            get
            {
                return this.sDevName;
            }

            // Notifies on every set, even when the name is unchanged.
            set
            {
                this.sDevName = value;
                this.OnPropertyChanged("DevName");
            }
        }

        /// <summary>
        /// Holds the literal Online until IsOnline changes or the parameterless constructor swaps
        /// in the localized text.
        /// </summary>
        private string _onlineType = "Online";
        public string OnlineType
        {
            get
            {
                return this._onlineType;
            }
            set
            {
                this._onlineType = value;
                this.OnPropertyChanged("OnlineType");
            }
        }

        /// <summary>
        /// Holds the literal On until DevIsOn is first set.
        /// </summary>
        private string _on = "On";
        public string OnorOff
        {
            get
            {
                return this._on;
            }
            set
            {
                this._on = value;
                this.OnPropertyChanged("OnorOff");
            }
        }

        public MediaLibraryDef.Source_Type SourceDevice_Type //Indicate where the Media Content is located locally
        {
            get
            {
                return this._source_Type;
            }
            // Unlike most setters here, this one raises no notification.
            set
            {
                this._source_Type = value;
            }
        }

        private bool _DevIsOn;
        public bool DevIsOn
        {
            get
            {
                return _DevIsOn;
            }
            // Runs on every set, changed or not. It first sets OnorOff to the localized On or Off
            // text, which raises its own notification, and then notifies DevIsOn.
            set
            {
                _DevIsOn = value;
                
                if (value)
                {
                    OnorOff = ResourceLib.GetString("On");
                }
                else
                {
                    OnorOff = ResourceLib.GetString("Off");
                }

                OnPropertyChanged("DevIsOn");
            }
        }

        /// <summary>
        /// Kept as the inverse of IsOnline by that setter; setting it directly does not change
        /// IsOnline.
        /// </summary>
        private bool isoffline = false;
        public bool IsOffline
        {
            get
            {
                return isoffline;
            }
            set
            {
                isoffline = value;
                OnPropertyChanged("IsOffline");
            }
        }

        private bool isOnline = true;
        public bool IsOnline
        {
            get
            {
                return isOnline;
            }
            // Acts only on a real change. Example: going from true to false sets OnlineType to the
            // localized Offline text and IsOffline to true, then notifies IsOnline.
            set
            {
                if (isOnline != value)
                {
                    isOnline = value;

                    if (isOnline)
                    {
                        OnlineType = ResourceLib.GetString("Online");
                    }
                    else
                    {
                        OnlineType = ResourceLib.GetString("Offline");
                    }

                    IsOffline = !isOnline;
                    OnPropertyChanged("IsOnline");
                }
            }
        }

        private string sUDN;
        public string DevUDN
        {
            get
            {
                return this.sUDN;
            }
            // Stored without a notification.
            set
            {
                this.sUDN = value;
            }
        }


        /// <summary>
        /// The bitmap from the latest SetImage call, whose ImageFailed event leads to
        /// DeviceImageFailed.
        /// </summary>
        private BitmapImage _bitmap;
        private ImageSource _Image;
        public ImageSource Image
        {
            get
            {
                return _Image;
            }
            set
            {
                if (_Image != value)
                {
                    _Image = value;
                    OnPropertyChanged("Image");
                }
            }
        }

        /// <summary>
        /// async void, so callers can neither await it nor catch its failures. It assigns through
        /// the Image property, so an "Image" notification is raised.
        /// </summary>
        public async void SetThumbNail(StorageItemThumbnail thumbnail)
        {
            BitmapImage bitmapImage = new BitmapImage();
            await bitmapImage.SetSourceAsync(thumbnail);

            this.Image = bitmapImage;
        }

        /// <summary>
        /// The path is resolved against baseUri and the bitmap is shown at once; ImageFailed is
        /// subscribed afterwards. A failed load then reloads the default icon through
        /// DeviceImageFailed. Each call makes a new bitmap and replaces the one in _bitmap.
        /// </summary>
        public void SetImage(Uri baseUri, string path)
        {      
            _bitmap = new BitmapImage(new Uri(baseUri, path));
            this.Image = _bitmap;
            _bitmap.ImageFailed += DeviceImageFailed;
        }

        /// <summary>
        /// Clears the backing field without a notification. SetImage then assigns the default icon
        /// through the Image property, which does notify.
        /// </summary>
        public void DeviceImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            _Image = null;

            this.SetImage(Constant._baseUri, AirGetConfigure.ConfigureDef.defaultIcon);
        }

        private bool _isSelected = false;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }


        /// <summary>
        /// Scans the list from the end and returns unchanged as soon as any entry has the
        /// Local_Media source type. Otherwise it builds the local entry with the local GUID, the
        /// localized Local name and an icon, and inserts it just before the last entry. Example:
        /// [A, B] becomes [A, Local, B], while an empty list just gets the local entry. Every entry
        /// must be a DeviceInformation: a failed as cast yields null, and reading its source type
        /// then throws.
        /// </summary>
        public static void AddorRemoveLocalDevice(ObservableVector deviceList)
        {
            CoreLib.DeviceInformation devInf = null;

            for (int i = deviceList.Count - 1; i >= 0; i--)
            {
                devInf = deviceList.ElementAt(i) as CoreLib.DeviceInformation;
                if (devInf.SourceDevice_Type == MediaLibraryDef.Source_Type.Local_Media)
                {
                    return;
                }
            }

            devInf = new DeviceInformation();

            devInf.DisplayUIType = CoreLib.Common.BindableBase.eDisplayUIType.Devices_type;
            devInf.SourceDevice_Type = MediaLibraryDef.Source_Type.Local_Media;
            devInf.DevUDN = Constant.LocalGUID;
            devInf.DevName = ResourceLib.GetString("Local");
            if ((int)ConfigureDef.AGOEMType == (int)OEMType.FJMobile)
            {
                devInf.SetImage(Constant._baseUri, "Images/ELREREN/hub_tiles_local.png"); //use special pic to distinguish between android mobile and local media
            }
            else
            {
                devInf.SetImage(Constant._baseUri, ConfigureDef.defaultIcon);
            }

            if (deviceList.Count > 0)
            {
                deviceList.Insert(deviceList.Count - 1, devInf); //to be behind android mobile device
            }
            else
            {
                deviceList.Add(devInf);
            }
        }

        private IDlnaDeviceRT _dlnaDev;
        public IDlnaDeviceRT DlnaDev
        {
            get
            {
                return _dlnaDev;
            }

            set
            {
                _dlnaDev = value;
            }
        }
        private string _ProfileName = string.Empty;

        public string ProfileName
        {
            get
            {
                return _ProfileName;
            }
            set
            {
                if (_ProfileName != value)
                {
                    _ProfileName = value;
                    OnPropertyChanged("ProfileName");
                }
            }
        }

        /// <summary>
        /// Returns the vector's count after adding, -1 when bOnly is set and an entry with the same
        /// source type already exists, and 0 when devVector is null. Example: with three entries
        /// and bOnly false, the device is appended and 4 is returned. With bOnly set, every entry
        /// must be a DeviceInformation, as in AddorRemoveLocalDevice.
        /// </summary>
        public static int AddDevice(ObservableVector devVector, string devName, MediaLibraryDef.Source_Type _source_Type, string imagePath, bool bOnly = false)
        {
            if (devVector != null)
            {
                if (bOnly)
                {
                    for (int i = devVector.Count - 1; i >= 0; i--)
                    {
                        CoreLib.DeviceInformation dinf = devVector.ElementAt(i) as CoreLib.DeviceInformation;
                        if (dinf.SourceDevice_Type == _source_Type)
                        {
                            // Nothing is created or added in this case.
                            return -1;
                        }
                    }
                }
                CoreLib.DeviceInformation tmpDev = new CoreLib.DeviceInformation(devName, _source_Type);
                tmpDev.DisplayUIType = CoreLib.Common.BindableBase.eDisplayUIType.Devices_type; ;
                tmpDev.SourceDevice_Type = _source_Type;

                // A failed image load falls back to the default icon through DeviceImageFailed.
                tmpDev.SetImage(Constant._baseUri, imagePath);

                devVector.Add(tmpDev);
            }

            return devVector != null ? devVector.Count() : 0;
        }
    
        /// <summary>
        /// Zero until the device reports its API level.
        /// </summary>
        private int _androidOSVersion = 0;
        /// <summary>
        /// Android Operate System Version
        /// </summary>
        public int AndroidOSVersion
        {
            get
            {
                return _androidOSVersion;
            }
            // Saves the value to the settings as the last paired Android version on every set,
            // even when it is unchanged or zero, before SetProperty is called.
            set
            {
                SettingConfigure.SettingConf.LastPairedAndroidOSVersion = value;
                SetProperty<int>(ref _androidOSVersion, value, "AndroidOSVersion");
            }
        }

        private string _protocolVersion = String.Empty;
        /// <summary>
        /// Return Protocol Version
        /// </summary>
        public string ProtocolVersion
        {
            get
            {
                return _protocolVersion;
            }
            // Null or empty values still go to SetProperty but are not saved, so the last saved
            // version is kept.
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    SettingConfigure.SettingConf.LastPairedDevProtocolVersion = value;
                }
                SetProperty<string>(ref _protocolVersion, value, "ProtocolVersion");
            }
        }

        /// <summary>
        /// Get Mobile info.
        /// </summary>
        private bool _bGettingMobileInfo = false;
        /// <summary>
        /// Returns null at once when a read is already running, true after every property was
        /// filled, and false if the device call or any assignment throws. Properties set before a
        /// failure keep their new values. The flag is cleared in finally, so a failure never blocks
        /// the next call. Data comes from DlnaEngine.SelectedDevice, not from DlnaDev.
        /// </summary>
        public async Task<bool?> GetMobileInfoAsync(bool bNotify = true)
        {
            if (_bGettingMobileInfo)
                return default(bool?);
            try
            {
                _bGettingMobileInfo = true;
                DlnaDeviceInformationRT deviceInfo = await DlnaEngine.SelectedDevice.GetMobileInfo(true);

                this.AndroidOSVersion = deviceInfo.ApiLevel;
                this.ProtocolVersion = deviceInfo.VersionName;
                // Example: manufacturer Maker and model X1 give Maker-X1, while an empty or null
                // manufacturer gives X1 alone.
                this.ModleName = string.IsNullOrEmpty(deviceInfo.DeviceManufacturer) ? deviceInfo.DeviceModel : string.Format("{0}-{1}", deviceInfo.DeviceManufacturer, deviceInfo.DeviceModel);
                // Joins OS name and version with a space, so the result is never empty and the
                // OSVersion setter always saves it.
                this.OSVersion = string.Format("{0} {1}", deviceInfo.OSName, deviceInfo.OSVersion);
                this.BatteryStatus = (uint)deviceInfo.BatteryLevel;
                
                this.MemoryTotalSize = (ulong)deviceInfo.MemoryTotalSize;
                this.MemoryAvailableSize = (ulong)deviceInfo.MemoryAvailableSize;

                this.InternalTotalSize = (ulong)deviceInfo.InternalTotalSize;
                this.InternalAvailableSize = (ulong)deviceInfo.InternalAvailableSize;
                // Used space is total minus available, computed on ulong values: 64 GB total and
                // 20 GB available give 44 GB.
                this.InternalUsedSize = this.InternalTotalSize - this.InternalAvailableSize;

                this.SDTotalSize = (ulong)deviceInfo.ExternalTotalSize;
                this.SDAvailableSize = (ulong)deviceInfo.ExternalAvailableSize;
                this.SDUsedSize = this.SDTotalSize - this.SDAvailableSize;

                // The device's per-type totals are stored as the used size for video, music, photo
                // and other files.
                this.VideoUsedSize = (ulong)deviceInfo.VideoTotalSize;
                this.MusicUsedSize = (ulong)deviceInfo.MusicTotalSize;
                this.PhotoUsedSize = (ulong)deviceInfo.ImageTotalSize;
                this.MicsUsedSize = (ulong)deviceInfo.MiscTotalSize;

                this.IsChargingStatus = deviceInfo.IsBatteryCharging;

                this.IsSupportCellar = deviceInfo.IsSupportCellar;

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                _bGettingMobileInfo = false;
            }

        }

        private string _modle = String.Empty;
        public string ModleName
        {
            get
            {
                return _modle;
            }
            // Same rule as ProtocolVersion: only non-empty names are saved to the settings as the
            // last paired model.
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    SettingConfigure.SettingConf.LastPairedDevModleName = value;
                }
                SetProperty<string>(ref _modle, value, "ModleName");
            }
        }

        private string _os = String.Empty;
        public string OSVersion
        {
            get
            {
                return _os;
            }
            // Only non-empty values are saved to the settings as the last paired OS version.
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    SettingConfigure.SettingConf.LastPairedDevOSVersion = value;
                }
                SetProperty<string>(ref _os, value, "OSVersion");
            }
        }

        /// <summary>
        /// Starts at 100 until GetMobileInfoAsync fills it.
        /// </summary>
        private uint _batteryStatus = 100;
        public uint BatteryStatus
        {
            get
            {
                return _batteryStatus;
            }
            set
            {
                SetProperty<uint>(ref _batteryStatus, value, "BatteryStatus");
            }
        }

        // Metrics of MEMORY and STORAGE, B ytes
        private ulong _memoryTotalSize = 0;
        public ulong MemoryTotalSize
        {
            get
            {
                return _memoryTotalSize;
            }
            set
            {
                SetProperty<ulong>(ref _memoryTotalSize, value, "MemoryTotalSize");
            }
        }

        private ulong _memoryAvailableSize = 0;
        public ulong MemoryAvailableSize
        {
            get
            {
                return _memoryAvailableSize;
            }
            set
            {
                SetProperty<ulong>(ref _memoryAvailableSize, value, "MemoryAvailableSize");
            }
        }

        private ulong _internalTotalSize = 0;
        public ulong InternalTotalSize
        {
            get
            {
                return _internalTotalSize;
            }
            set
            {
                SetProperty<ulong>(ref _internalTotalSize, value, "InternalTotalSize");
            }
        }

        private ulong _internalAvailableSize = 0;
        public ulong InternalAvailableSize
        {
            get
            {
                return _internalAvailableSize;
            }
            set
            {
                SetProperty<ulong>(ref _internalAvailableSize, value, "InternalAvailableSize");
            }
        }

        private ulong _internalUsedSize = 0;
        public ulong InternalUsedSize
        {
            get
            {
                return _internalUsedSize;
            }
            set
            {
                SetProperty<ulong>(ref _internalUsedSize, value, "InternalUsedSize");
            }
        }

        private ulong _sdTotalSize = 0;
        public ulong SDTotalSize
        {
            get
            {
                return _sdTotalSize;
            }
            set
            {
                SetProperty<ulong>(ref _sdTotalSize, value, "SDTotalSize");
            }
        }

        private ulong _sdAvailableSize = 0;
        public ulong SDAvailableSize
        {
            get
            {
                return _sdAvailableSize;
            }
            set
            {
                SetProperty<ulong>(ref _sdAvailableSize, value, "SDAvailableSize");
            }
        }

        private ulong _sdUsedSize = 0;
        public ulong SDUsedSize
        {
            get
            {
                return _sdUsedSize;
            }
            set
            {
                SetProperty<ulong>(ref _sdUsedSize, value, "SDUsedSize");
            }
        }

        private ulong _videoUsedSize = 0;
        public ulong VideoUsedSize
        {
            get
            {
                return _videoUsedSize;
            }
            set
            {
                SetProperty<ulong>(ref _videoUsedSize, value, "VideoUsedSize");
            }
        }

        private ulong _musicUsedSize = 0;
        public ulong MusicUsedSize
        {
            get
            {
                return _musicUsedSize;
            }
            set
            {
                SetProperty<ulong>(ref _musicUsedSize, value, "MusicUsedSize");
            }
        }

        private ulong _photoUsedSize = 0;
        public ulong PhotoUsedSize
        {
            get
            {
                return _photoUsedSize;
            }
            set
            {
                SetProperty<ulong>(ref _photoUsedSize, value, "PhotoUsedSize");
            }
        }

        private ulong _miscUsedSize = 0;
        public ulong MicsUsedSize
        {
            get
            {
                return _miscUsedSize;
            }
            set
            {
                SetProperty<ulong>(ref _miscUsedSize, value, "MicsUsedSize");
            }
        }

        private bool _isChargingStatus = false;
        public bool IsChargingStatus
        {
            get
            {
                return _isChargingStatus;
            }
            set
            {
                SetProperty<bool>(ref _isChargingStatus, value, "IsChargingStatus");
            }
        }

        //Indicate whether support to start cellar
        private bool _isSupportCellar = false;
        public bool IsSupportCellar
        {
            get
            {
                return _isSupportCellar;
            }
            set
            {
                SetProperty<bool>(ref _isSupportCellar, value, "IsSupportCellar");
            }
        }
    }
}
