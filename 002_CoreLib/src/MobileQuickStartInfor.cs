/*
 * Models one quick-start tile and the load state of its data list. Besides the name and the tile
 * and background images, it keeps flags for a load in progress, a complete list, dirty data and
 * separate, piece-by-piece loading, plus an error code and text. The protected helpers work
 * together around a load. WaitForPreviousLoad serializes loads through one event,
 * CheckStateBeforeRead decides from the flags whether a read is needed, and OnDataRequestComplete
 * updates the flags afterward and may raise DataRequestComplete.
 */
using System;
using CoreLib.Common;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using System.Threading;
using System.Threading.Tasks;


namespace CoreLib
{
    public class MobileQuickStartInfor : BindableBase
    {
        public MobileQuickStartInfor()
        {

        }

        private String _name=String.Empty;

        private ImageSource _image;

        public ImageSource Image
        {
            set { this.SetProperty(ref _image, value); }
            get { return _image; }
        }

        private ImageSource _bgImage;

        public ImageSource BgImage
        {
            set { this.SetProperty(ref _bgImage, value); }
            get { return _bgImage; }
        }

        /// <summary>
        /// Both image setters resolve path against baseUri and go through SetProperty, so a bound
        /// view is told of the new image.
        /// </summary>
        public void SetImage(Uri baseUri, String path)
        {
            Image = new BitmapImage(new Uri(baseUri, path));
        }

        public void SetBgImage(Uri baseUri, String path)
        {
            BgImage = new BitmapImage(new Uri(baseUri, path));
        }

        public String Name
        {
            get { return this._name; }
            set { this.SetProperty(ref this._name, value); }
        }

        private QuickStartType _quickStartType;
        public QuickStartType quickStartType
        {
            get { return _quickStartType; }
            set { _quickStartType = value; }
        }
        /// <summary>
        /// The base tile shows no badge: it always reads 0 and ignores sets, and subclasses can
        /// override it.
        /// </summary>
        public virtual Int32 Badges
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// the delegate to let the page know the data request is complete
        /// </summary>
        public event EventDataRequestComplete DataRequestComplete;
        /// <summary>
        /// The in-progress flag is cleared by OnDataRequestComplete only after whole loads, and by
        /// ClearInfo.
        /// </summary>
        private Boolean _IsGettingMainDataList = false;
        private Boolean _IsGetAllMainDataList = false;
        private UInt64 _ErrorCode = 0;

        private string _ErrorString = "";
        protected int enterID = 0;
        /// <summary>
        /// whether is async getting the file list
        /// </summary>
        public Boolean IsGettingMainDataList
        {
            get { return _IsGettingMainDataList; }
            set { _IsGettingMainDataList = value; }
        }

        /// <summary>
        /// whether gets all the main data list
        /// </summary>
        public Boolean IsGetAllMainDataList
        {
            get { return _IsGetAllMainDataList; }
            set { _IsGetAllMainDataList = value; }
        }

        public UInt64 ErrorCode
        {
            get { return _ErrorCode; }
            set { _ErrorCode = value; }
        }
        public string ErrorString
        {
            get { return _ErrorString; }
            set { _ErrorString = value; }
        }

        /// <summary>
        /// Increments the counter and returns the new value, so the first call on a new object
        /// gives 1. EnterID can also set the counter directly.
        /// </summary>
        public int ApplyforEnterID()
        {
            enterID++;
            return enterID;
        }

        public int EnterID
        {
            get { return enterID; }
            set { enterID = value; }
        }

        /// <summary>
        /// Starts signaled, so the first WaitForPreviousLoad passes at once. Each pass leaves it
        /// reset until something calls Set.
        /// </summary>
        protected ManualResetEvent _gettingDataEvent = new ManualResetEvent(true);

        /// <summary>
        /// Serializes list loads: waits, off the caller's thread, until the previous load's finally
        /// sets _gettingDataEvent again. The wait and the Reset that re-arms it run together under
        /// a lock, so only one waiter gets through each Set.
        /// </summary>
        protected Task WaitForPreviousLoad()
        {
            return Task.Run(() =>
            {
                lock (_gettingDataEvent)
                {
                    _gettingDataEvent.WaitOne();
                    _gettingDataEvent.Reset();
                }
            });
        }

        private Boolean _isDataDirty = false;
        public Boolean IsDataDirty
        {
            get { return _isDataDirty; }
            set
            {
                _isDataDirty = value;
            }
        }

        private Boolean _bNeedSeperateGetting = false;
        public Boolean IsNeedSeperateGetting
        {
            get
            {
                return _bNeedSeperateGetting;
            }
            set
            {
                // Only the setter takes the lock on this object; the getter reads the field
                // without it.
                lock (this)
                {
                    _bNeedSeperateGetting = value;
                }
            }
        }

        private Boolean _bGettingHubItems = false;
        public Boolean IsGettingHubItems
        {
            get { return _bGettingHubItems; }
            set { _bGettingHubItems = value; }
        }

        public Nullable<Boolean> IsSupportFeature = true;

        /// <summary>
        /// Starts at -1. OnDataRequestComplete treats any value of 0 or below as the end of a
        /// separate load.
        /// </summary>
        private int _lastSeperateGettingIndex = -1;
        public int LastSeperateGettingIndex
        {
            get { return _lastSeperateGettingIndex; }
            set { _lastSeperateGettingIndex = value; }
        }

        /// <summary>
        /// return true to tell it has get all, no other future operation needed
        /// </summary>
        protected Nullable<bool> CheckStateBeforeRead(int coutRequest, int countData)
        {
            // Each check begins with no error text.
            ErrorString = "";

            // A count of 0 asks for the whole list, and the checks run in this order. Dirty data
            // with a full request gives false and leaves separate mode. Separate mode with a full
            // request gives false. A load already running gives null. A complete list, or at least
            // as many items as requested, gives true, and anything else gives false. Example: a
            // request for 50 with 60 held gives true, and with 20 held gives false.
            if (_isDataDirty && coutRequest == 0)
            {
                IsNeedSeperateGetting = false;
                return false;
            }

            if (IsNeedSeperateGetting && coutRequest == 0)
            {
                return false;
            }

            if (IsGettingMainDataList)
            {
                return null;
            }

            if (IsGetAllMainDataList || (coutRequest != 0 && (countData >= coutRequest)))
            {
                return true;
            }
            else
            {
                return false;
            }
                
        }
        protected void OnDataRequestComplete(int coutRequest, Nullable<bool> ret, bool bGettigAll = true)
        {
            // A null result changes no flag and raises no event.
            if (ret == null)
            {
                return;
            }

            // After a successful full-list load, the data is no longer dirty. If separate mode is
            // on and LastSeperateGettingIndex is 0 or below, separate mode ends and the list is
            // not marked complete; otherwise the list is marked complete.
            if (ret != false && coutRequest == 0)
            {
                IsDataDirty = false;
                if (_bNeedSeperateGetting && _lastSeperateGettingIndex <= 0)
                {//如果for seperateDone,中间没有Clear 设置为false
                    _bNeedSeperateGetting = false;
                    IsGetAllMainDataList = false;
                }
                else {
                    IsGetAllMainDataList = true;
                }
            }

            // The in-progress flag is cleared only for whole loads. The event fires only for the
            // other loads, carrying true only when ret was true.
            if (bGettigAll)
            {
                IsGettingMainDataList = false;
            }

            if ((DataRequestComplete != null) && (!bGettigAll))
                DataRequestComplete(ret == true);
        }

        /// <summary>
        /// Resets the load and separate-mode flags and the error text. IsDataDirty, ErrorCode, the
        /// enter id and LastSeperateGettingIndex keep their values. Separate mode is cleared
        /// through its property, so its lock is taken.
        /// </summary>
        public virtual void ClearInfo()
        {
            _IsGetAllMainDataList = false;
            _IsGettingMainDataList = false;
            IsNeedSeperateGetting = false;
            _ErrorString = "";
        }

        public enum QuickStartType
        {
            /// <summary>
            /// Listed first, so it is the default value of a QuickStartType.
            /// </summary>
            Type_Unknown,
            Type_DeviceInfor,
            Type_Contacts,
            Type_Apps,
            Type_Messages,
            Type_MyActivities,
            Type_Camera,
            Type_CallLogs,
            Type_Files,
            Type_Video,
            Type_Music,
            Type_Miracast,
            // The names the WPF program gives the same values.
            Contact = Type_Contacts,
            QuickStartCallLog = Type_CallLogs
        }
    }
}
