/*
 * Holds the displayable, bindable state of one media entry (file or folder, from local storage,
 * DLNA, cloud or other sources) and loads its thumbnail and file details on demand. Property
 * getters drive the lazy work: reading Image starts a thumbnail load chosen by folder-ness and
 * source type, and reading Size or the date properties can fetch basic file properties
 * synchronously. Two retrieval flags gate that lazy loading and start out true, so no fetching
 * happens until a caller or subclass clears them. Setters raise change notifications only when the
 * value differs, except the few noted below. Clone, Copy and CopyFrom move state between instances
 * by going through these same getters and setters.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using CoreLib.Common;

namespace CoreLib
{
    /// <summary>
    /// Bindable media item whose setters feed data-bound UI; subclasses supply GetAdvancedInfo for
    /// metadata such as Album, Artist and Title.
    /// </summary>
    public class MediaCommonInformation : BindableBase
    {
        /// <summary>
        /// While false, reading Size, DateModified or DateYYMMDD calls GetBasicInfo, which sets
        /// this back to true; the constructor leaves it true, so lazy loading must be switched on
        /// explicitly.
        /// </summary>
        public bool bBasicInfoRetrieved = true;
        /// <summary>
        /// While false, reading Title (video or music), Album, Artist or the image dates calls
        /// GetAdvancedInfo; the base implementation does nothing and never sets this to true, so
        /// without a subclass override every such read calls it again.
        /// </summary>
        public bool bAdvancedInfoRetried = true;
        /// <summary>
        /// Set by SetImage(Uri, string, bool) to mark the current Image as a placeholder; the next
        /// Image read runs GetThumbnail once to replace it, then clears the flag.
        /// </summary>
        bool m_bUseDefaultThumbNail = true;

        public MediaCommonInformation()
        {
            _bIsFile = false;                           //default is false
            _bIsFolder = false;                         //default is false
            m_bUseDefaultThumbNail = false;     //default is false
            bBasicInfoRetrieved = bAdvancedInfoRetried = true;
        }

        /// <summary>
        /// Unknown_type is pinned to 100; the others take 0 to 6 in declaration order, so
        /// reordering them changes their numeric values.
        /// </summary>
        public enum eItemType
        {
            Image_type,
            Music_type,
            Video_type,
            Doc_type,
            Folder_type,
            TV_type,
            App_type,
            Unknown_type = 100,
        }

        /// <summary>
        /// Clone this object to another different one
        /// </summary>
        /// <returns></returns>
        public MediaCommonInformation Clone()
        {
            // Builds the copy with property setters, and reads this object's getters to do it, so
            // Image, Size, the dates and Title can start thumbnail loading or lazy info retrieval
            // on the source. Reference-typed members such as MediaStorageItem, FolderItem and
            // Image end up as the same instances in both objects.
            return new MediaCommonInformation
            {
                Category = this.Category,
                DateCreated = this.DateCreated,
                DateModified = this.DateModified,
                DateModifiedStr = this.DateModifiedStr,
                DateYYMMDD = this.DateYYMMDD,
                Description = this.Description,
                FileCount = this.FileCount,
                FolderCount = this.FolderCount,
                FolderItem = this.FolderItem,
                Image = this.Image,
                IsFile = this.IsFile,
                IsFolder = this.IsFolder,
                IsprContent = this.IsprContent,
                ItemType = this.ItemType,
                MediaStorageItem = this.MediaStorageItem,
                Name = this.Name,
                Title = this.Title,
                Path = this.Path,
                PlaybackBackgroundVisibility = this.PlaybackBackgroundVisibility,
                RelativeId = this.RelativeId,
                Size = this.Size,
                UIColumnSpan = this.UIColumnSpan,
                UIRowSpan = this.UIRowSpan,
                HashVal = this.HashVal,
                ExtName = this.ExtName
            };
        }

        /// <summary>
        /// Overwrites left with right's values through left's setters and returns left. Title,
        /// SourceType, ID and WebURL are not assigned; SourceType still follows because the
        /// MediaStorageItem setter copies it from the item. DateModified is set before
        /// DateModifiedStr, so right's string replaces the one the DateModified setter builds.
        /// </summary>
        public static MediaCommonInformation Copy(MediaCommonInformation left, MediaCommonInformation right)
        {
            left.Category = right.Category;
            left.DateCreated = right.DateCreated;
            left.DateModified = right.DateModified;
            left.DateModifiedStr = right.DateModifiedStr;
            left.DateYYMMDD = right.DateYYMMDD;
            left.Description = right.Description;
            left.FileCount = right.FileCount;
            left.FolderCount = right.FolderCount;
            left.FolderItem = right.FolderItem;
            left.Image = right.Image;
            left.IsFile = right.IsFile;
            left.IsFolder = right.IsFolder;
            left.IsprContent = right.IsprContent;
            left.ItemType = right.ItemType;
            left.RelativeId = right.RelativeId;
            left.MediaStorageItem = right.MediaStorageItem;
            left.Name = right.Name;
            left.Path = right.Path;
            left.PlaybackBackgroundVisibility = right.PlaybackBackgroundVisibility;
            left.Size = right.Size;
            left.UIColumnSpan = right.UIColumnSpan;
            left.UIRowSpan = right.UIRowSpan;
            left.HashVal = right.HashVal;
            left.ExtName = right.ExtName;
            return left;
        }

        /// <summary>
        /// deep copy
        /// </summary>
        /// <returns></returns>
        public MediaCommonInformation MemberDeepClone()
        {
            // Copy assigns references for object members, so the new instance shares
            // MediaStorageItem, FolderItem and Image with this one.
            return MediaCommonInformation.Copy(new MediaCommonInformation(), this);
        }

        /// <summary>
        /// Reads size and modified date from the local file through a blocking wait on the async
        /// properties call. Only Local_Media items with the flag cleared are queried, yet the flag
        /// is set true for every other source as well, so later reads skip this.
        /// </summary>
        protected void GetBasicInfo()
        {
            if (SourceType == MediaLibraryDef.Source_Type.Local_Media && !bBasicInfoRetrieved)
            {
                // Assumes the local item wraps a StorageFile; a folder in LocalStorageFolder makes
                // this cast throw.
                StorageFile file = (StorageFile)(MediaStorageItem as LocalStorageItem).LocalStorageFolder;
                var basicProperties = SyncUtils.RunSync(file.GetBasicPropertiesAsync());
                if (basicProperties != null)
                {
                    this.Size = basicProperties.Size;
                    DateModified = Utils.GetValidFileDate(basicProperties.DateModified.DateTime);
                    // Uses the _DateModified field, not the DateModified getter: the flag is still
                    // false here, so the getter would call this method again.
                    DateYYMMDD = Utils.Date2strMMYY(_DateModified);
                    basicProperties = null;
                }
            }

            bBasicInfoRetrieved = true;
        }
        /// <summary>
        /// Subclasses fill Title, Album, Artist and dates here and should set bAdvancedInfoRetried
        /// to true, or every guarded getter keeps calling it.
        /// </summary>
        protected virtual void GetAdvancedInfo()
        {
            //overwrite in each sub class
        }

        public static void SetDefaultThumbnailImage(Image image, eItemType itemType)
        {
            image.Source = Constant.GetdefaultImage(itemType);
        }

        /// <summary>
        /// Image-failure event handler that falls back to the default picture for the current
        /// ItemType.
        /// </summary>
        public void ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            SetDefaultThumbnailImage();
        }
        #region virtual functions

        private eItemType _eItemType = eItemType.Unknown_type;
        private string _extionName = string.Empty;
        public eItemType ItemType
        {
            get { return _eItemType; }
            set
            {
                if (_eItemType != value)
                {
                    _eItemType = value;
                    OnPropertyChanged("ItemType");
                }
            }
        }

        /// <summary>
        /// File Property
        /// </summary>
        private bool _bIsFile;
        /// <summary>
        /// Raises a change notification only when the value differs, like most setters below.
        /// </summary>
        public bool IsFile
        {
            get
            {
                return _bIsFile;
            }
            set
            {
                if (_bIsFile != value)
                {
                    _bIsFile = value;
                    OnPropertyChanged("IsFile");
                }
            }
        }
        /// <summary>
        /// Plain storage with no change notification, so bound UI will not see updates to it.
        /// </summary>
        public string ExtName
        {
            get
            {
                return _extionName;
            }
            set
            {
                _extionName = value;
            }
        }
        private bool _bIsFolder;
        public bool IsFolder
        {
            get
            {
                return _bIsFolder;
            }
            set
            {
                if (_bIsFolder != value)
                {
                    _bIsFolder = value;
                    OnPropertyChanged("IsFolder");
                }
            }
        }
        private MediaLibraryDef.Source_Type _sourceType;
        /// <summary>
        /// Normally kept in step by the MediaStorageItem setter; assigning it directly is
        /// overwritten the next time a non-null item is set.
        /// </summary>
        public MediaLibraryDef.Source_Type SourceType
        {
            get { return _sourceType; }
            set { _sourceType = value; }
        }

        private MediaItem _mediastorageItem;
        public MediaItem MediaStorageItem
        {
            get { return _mediastorageItem; }
            set
            {
                if (_mediastorageItem != value)
                {
                    _mediastorageItem = value;
                    // Setting null keeps the previous SourceType instead of clearing it.
                    if (_mediastorageItem != null)
                    {
                        SourceType = _mediastorageItem.SourceType;
                    }
                    OnPropertyChanged("MediaStorageItem");
                }
            }
        }

        private FolderItem _folderItem;
        public FolderItem FolderItem
        {
            get { return _folderItem; }
            set
            {
                if (_folderItem != value)
                {
                    _folderItem = value;
                    OnPropertyChanged("FolderItem");
                }
            }
        }

        private string _Name = string.Empty;
        public virtual string Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }


        private string _Title = string.Empty;
        public string Title
        {
            get
            {
                // Only video and music items trigger advanced-info retrieval from this getter.
                if (this.ItemType == eItemType.Video_type
                    || this.ItemType == eItemType.Music_type)
                {
                    if (!bAdvancedInfoRetried)
                    {
                        GetAdvancedInfo();
                    }
                }
                // Falls back to Name and stores it in _Title without a notification, so a later
                // Name change no longer alters Title unless Title is reset to empty.
                if (string.IsNullOrEmpty(_Title) && !string.IsNullOrEmpty(Name))
                {
                    _Title = Name;
                }
                return _Title;
            }
            set
            {
                if (_Title != value)
                {
                    _Title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        private string _Path = string.Empty;
        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                if (_Path != value)
                {
                    _Path = value;
                    OnPropertyChanged("Path");
                }
            }
        }
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// -1 means no ID has been assigned; WebURL treats it as the signal to build the address
        /// from Path.
        /// </summary>
        private int id = -1;

        public Uri _webUrl;
        public Uri WebURL
        {
            get
            {
                // With ID -1, or any source other than eHG_Media, each read rebuilds the URI from
                // Constant._baseUri and Path, discarding any value set earlier; the item is
                // dereferenced only when ID is not -1, through the short-circuit.
                if (this.ID == -1
                || this.MediaStorageItem.SourceType != MediaLibraryDef.Source_Type.eHG_Media)
                {
                    _webUrl = new Uri(Constant._baseUri, this.Path);
                }
                return _webUrl;
            }
            set
            {
                if (_webUrl != value)
                {
                    _webUrl = value;
                    OnPropertyChanged("WebURL");
                }
            }
        }

        private Uri thumbMediaUri;
        public Uri ThumbMediaUri
        {
            get
            {
                if (thumbMediaUri != null)
                {
                    return thumbMediaUri;
                }

                return thumbMediaUri;
            }
            set
            {
                if (thumbMediaUri != value)
                {
                    thumbMediaUri = value;
                    OnPropertyChanged("ThumbMediaUri");
                }
            }
        }

        /// <summary>
        /// Chooses a thumbnail strategy by folder-ness and source. The helper calls are not
        /// awaited, so this task can complete before Image is assigned; the image arrives later
        /// through the Image setter's notifications. Folders always return after their branch, even
        /// when no case applies.
        /// </summary>
        public async Task GetThumbnail()
        {
            const uint requestedSize = 200;
            if (this._bIsFolder)//文件夹图片设置,有三种情况，后面两种有差异
            {
                if (_folderItem != null)
                {
                    if (_folderItem.FileItem != null)//1.有扩展属性的情况。
                    {
                        // Case 1: a folder with a backing file item asks the system for a
                        // 200-pixel thumbnail of it.
                        SetFolderThumbnail(requestedSize);
                    }
                    else if (_folderItem.FolderImg != null)//2.没有扩展属性的UI显示
                    {
                        // Case 2 writes the field directly, bypassing the Image setter, so no
                        // change notification is raised and no ImageOpened handler is attached.
                        _Image = _folderItem.FolderImg;
                    }
                }
                else
                {
                    // Case 3: folders without a FolderItem get an image only for DLNA sources,
                    // loaded straight from ThumbMediaUri.
                    if (this.MediaStorageItem.SourceType == MediaLibraryDef.Source_Type.Dlna_Media)//3.dlna文件夹
                    {
                        bool bFolder = true;
                        SetRealTimeImage(bFolder);
                    }
                }
                return;
            }

            if (_mediastorageItem != null)
            {
                if (this.MediaStorageItem.SourceType == MediaLibraryDef.Source_Type.eHG_Media)
                {
                    // A known thumbnail URI is loaded directly; otherwise, if nothing has been
                    // applied yet, the shared thumbnail manager is asked to produce one for this
                    // item.
                    if (thumbMediaUri != null)
                    {
                        SetImage(thumbMediaUri);
                    }
                    else if (!this.ImageisSet)
                    {
                        FilethumbnailMgr.Theonly.SetThumbnail(this);
                    }
                }
                else if (this.MediaStorageItem.SourceType == MediaLibraryDef.Source_Type.Dlna_Media)
                {
                    // ImageisSet keeps repeated Image reads from starting another download for the
                    // same DLNA item.
                    if (!ImageisSet)
                    {
                        SetRealTimeImage();
                    }
                }
                else
                {
                    // Every remaining source goes here, but only LocalStorageItem instances get a
                    // thumbnail; others are left unchanged.
                    SetFileThumbnail(requestedSize);
                }
            }
        }
        private async Task SetFolderThumbnail(uint size)
        {
            StorageItemThumbnail thumbnail = null;
            try
            {
                // Exceptions from the system thumbnail call are logged and treated as no
                // thumbnail.
                thumbnail = await this._folderItem.FileItem.GetThumbnailAsync(ThumbnailMode.SingleItem, size, ThumbnailOptions.None);
            }
            catch (Exception ex)
            {
                EventLogger.Log("MediaCommonInformation class folder GetThumbnail  function got an error = " + ex.Message);
                thumbnail = null;
            }
            // Icon-type results are the generic file-type icon rather than a rendered preview, so
            // they are replaced by the default image for the item type.
            if (thumbnail != null && thumbnail.Type != ThumbnailType.Icon)
            {
                SetThumbNail(thumbnail);
            }
            else
            {
                Image = Constant.GetdefaultImage(this.ItemType);
            }
            thumbnail = null;
        }
        private async Task SetFileThumbnail(uint size)
        {
            if (this._mediastorageItem is LocalStorageItem)
            {
                StorageFile file = (StorageFile)(this._mediastorageItem as LocalStorageItem).LocalStorageFolder;
                StorageItemThumbnail thumbnail = null;
                try
                {
                    // The file branch requests a 256-pixel thumbnail with ResizeThumbnail.
                    thumbnail = await file.GetThumbnailAsync(ThumbnailMode.SingleItem, 256, ThumbnailOptions.ResizeThumbnail);
                }
                catch (Exception ex)
                {
                    EventLogger.Log("MediaCommonInformation class file GetThumbnail  function got an error = " + ex.Message);
                    thumbnail = null;
                }
                if (thumbnail != null && thumbnail.Type != ThumbnailType.Icon)
                {
                    SetThumbNail(thumbnail);
                }
                else
                {
                    Image = Constant.GetdefaultImage(this.ItemType);
                }
                thumbnail = null;
            }
        }
        /// <summary>
        /// Tri-state: null means not yet known; the Image setter resets it to null whenever a new
        /// image is assigned.
        /// </summary>
        public Nullable<bool> _CanOpenImage = null;
        public Nullable<bool> CanOpenImage
        {
            get
            {
                return _CanOpenImage;
            }
            set
            {
                _CanOpenImage = value;
            }
        }

        public ImageSource _Image;


        public ImageSource Image
        {
            get
            {
                // Returns the current value immediately, possibly null; the thumbnail started here
                // shows up later through the setter's notification.
                if (_Image == null)
                {
                    GetThumbnail();
                }
                //增加UseDefaultThumbNail属性，由于文件夹第一次显示指定的默认图片，需要增加排序的情况下获取缩略图，但是排序的时候是 不会再次加载默认的缩略图。这样该部分逻辑现在就会进入到设置缩略图的逻辑中去
                else if (m_bUseDefaultThumbNail)
                {
                    GetThumbnail();
                    m_bUseDefaultThumbNail = false;
                }
                return _Image;
            }
            set
            {
                if (_Image != value)
                {
                    _Image = value;
                    // Bitmaps get an ImageOpened handler so the background placeholder collapses
                    // once pixels load; each distinct bitmap assigned gets its own subscription.
                    if (_Image is BitmapImage)
                    {
                        BitmapImage bitm = _Image as BitmapImage;
                        bitm.ImageOpened += Bitmap_ImageOpened;
                    }
                    OnPropertyChanged("Image");
                    // Background visibility depends on Image, so it is re-announced with every
                    // image change.
                    OnPropertyChanged("BackgroundDefaultImageVisibility");
                    CanOpenImage = null;
                }
            }
        }
        private string _defaultImagePath = "";
        public string DefaultImagePath
        {
            get { return _defaultImagePath; }
            set { _defaultImagePath = value; }
        }

        private bool _imgset = false;
        public bool ImageisSet
        {
            get { return _imgset; }
            set { _imgset = value; }
        }

        /// <summary>
        /// Auto-property with no change notification.
        /// </summary>
        public bool ImageErrorHasReset { get; set; }

        /// <summary>
        /// 设置缩略图，用于图片市场的部分应用程序
        /// </summary>
        /// <param name="baseUri"></param>
        /// <param name="path"></param>
        /// <param name="bToImg"></param>
        public void SetImage(Uri baseUri, string path, int bToImg = 1)
        {
            // Combines the base and the relative path, so path resolves against baseUri the way
            // the Uri(Uri, string) constructor defines.
            ThumbMediaUri = new Uri(baseUri, path);
            // Any value other than 1 only records the URI, leaving the bitmap to be created later
            // by the thumbnail logic.
            if (bToImg == 1)
            {
                Image = new BitmapImage(this.ThumbMediaUri);
            }
        }

        /// <summary>
        /// Asyn set Real time image when user view Photo
        /// </summary>
        public async void SetRealTimeImage(bool bFolder = false)
        {
            // Folders and music skip the cache and all guards and load directly from
            // ThumbMediaUri.
            if (bFolder || this.ItemType == eItemType.Music_type)
            {
                Image = new BitmapImage(this.ThumbMediaUri);
                return;
            }
            // Other items need a URI, and ImageisSet is claimed before the first await so a second
            // call during the download returns early instead of fetching again.
            if (this.ThumbMediaUri != null)
            {
                if (this.ImageisSet)
                {
                    return;
                }
                else
                {
                    this.ImageisSet = true;
                }
            }
            else
            {
                return;
            }

            try
            {
                StorageFile cachedFile = null;

                // Lookup failures are ignored so the code falls through to a fresh download.
                try
                {
                    cachedFile = await CacheFileMgr.Theonly.GetCacheFile(this, true);
                }
                catch
                {

                }

                if (cachedFile == null)
                {
                    // Download used when the cache has no copy of this item's file.
                    cachedFile = await CacheFileMgr.Theonly.DownloadFileFromUri(this, true, true);
                }
                if (cachedFile != null)
                {
                    StorageItemThumbnail cachedThumbnail = null;
                    try
                    {
                        cachedThumbnail = await cachedFile.GetThumbnailAsync(ThumbnailMode.SingleItem, 200, ThumbnailOptions.None);
                    }
                    catch (Exception ex)
                    {
                        CoreLib.Common.EventLogger.Log("MediaCommonInformation class folder GetThumbnail  function got an error = " + ex.Message);
                        cachedThumbnail = null;
                    }

                    // A usable thumbnail from the cached file wins; an icon or a failed call falls
                    // back to loading the remote URI directly.
                    if (cachedThumbnail != null && cachedThumbnail.Type != ThumbnailType.Icon)
                    {
                        this.SetThumbNail(cachedThumbnail);
                    }
                    else
                    {
                        Image = new BitmapImage(this.ThumbMediaUri);
                    }
                    // The thumbnail stream is disposed after SetThumbNail has handed it to the
                    // bitmap.
                    if (cachedThumbnail != null)
                    {
                        cachedThumbnail.Dispose();
                        cachedThumbnail = null;
                    }
                    cachedFile = null;
                }
                else
                {
                    Image = new BitmapImage(this.ThumbMediaUri);
                }
                cachedFile = null;
            }
            catch
            {

            }
        }


        /// <summary>
        /// 设置图片，用于图片市场的部分应用程序
        /// set the image for MediaCommonInformation, it presumes only one picture exists.
        /// for example, app market, sub application list 
        /// when App get the image uri directly.
        /// </summary>
        /// <param name="uriSource"></param>
        public void SetImage(Uri uriSource)
        {
            // Records the URI and shows it immediately, so later GetThumbnail calls on eHG items
            // reuse the same address.
            ThumbMediaUri = uriSource;
            Image = new BitmapImage(uriSource);
        }

        void Bitmap_ImageOpened(object sender, RoutedEventArgs e)
        {
            // The assigned value is ignored; the setter only raises a notification so bindings
            // re-read the getter, which now sees PixelHeight above 0.
            BackgroundDefaultImageVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Only clears the caller's variable through ref; the bitmap object itself is left
        /// untouched.
        /// </summary>
        private void SetImageFailedAndOpened(ref BitmapImage bmpimage)
        {
            bmpimage = null;
        }

        /// <summary>
        /// Passing true marks the image as a placeholder, so the next Image read replaces it with a
        /// real thumbnail.
        /// </summary>
        public void SetImage(Uri baseUri, string path, bool bDefaultThumbNail)
        {
            Image = new BitmapImage(new Uri(baseUri, path));
            this.m_bUseDefaultThumbNail = bDefaultThumbNail;
        }

        public void SetDefaultThumbnailImage()
        {
            // Clearing the field first makes the following assignment always count as a change, so
            // Image notifications fire even when the default image is already shown.
            _Image = null;
            Image = Constant.GetdefaultImage(this.ItemType);
        }

        public void SetDefaultThumbnailImage(eItemType itemType)
        {
            _Image = null;
            Image = Constant.GetdefaultImage(itemType);
        }

        public void SetThumbNail(StorageItemThumbnail thumbnail)
        {
            // Wraps the thumbnail stream in a new bitmap and assigns it through the setter, which
            // hooks ImageOpened and raises notifications.
            BitmapImage image = new BitmapImage();
            image.SetSource(thumbnail);
            Image = image;
            image = null;
        }

        public Visibility BackgroundDefaultImageVisibility
        {
            get
            {
                // Collapsed only once a bitmap has decoded pixels: a freshly created BitmapImage
                // reports PixelHeight 0, so the placeholder stays Visible until the image opens.
                // Reading Image here can itself start a thumbnail load.
                if (this.Image is BitmapImage && (this.Image as BitmapImage).PixelHeight > 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            set
            {
                // Value ignored; used only to make bindings re-evaluate the getter.
                this.OnPropertyChanged("BackgroundDefaultImageVisibility");
            }
        }
        private string _RelativeId = string.Empty;
        public string RelativeId
        {
            get { return _RelativeId; }
            set
            {
                if (_RelativeId != value)
                {
                    _RelativeId = value;
                    OnPropertyChanged("RelativeId");
                }
            }
        }

        /// <summary>
        /// Hash value of each picture. Used for intra-library deduping.
        /// Null-able and will be populated upon usage.
        /// </summary>
        public string HashVal { get; set; }
        private string _Category = string.Empty;
        public string Category
        {
            get { return _Category; }
            set
            {
                if (_Category != value)
                {
                    _Category = value;
                    OnPropertyChanged("Category");
                }
            }
        }

        private string _Description = string.Empty;
        public string Description
        {
            get { return _Description; }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        private ulong _Size = 0;
        public ulong Size
        {
            get
            {
                // A pending basic-info fetch runs before the size is returned, so the first read
                // can block on file I/O.
                if (!bBasicInfoRetrieved)
                {
                    GetBasicInfo();
                }

                return _Size;
            }
            set
            {
                if (_Size != value)
                {
                    _Size = value;
                    OnPropertyChanged("Size");
                }
            }
        }

        /// <summary>
        /// Human-readable form of Size; reading it can trigger the same lazy fetch.
        /// </summary>
        public string FileSize
        {
            get
            {
                return Utils.FormatByteCount(this.Size);
            }
            set
            {
                // Value ignored; the setter only raises the notification so bindings re-read the
                // formatted size.
                OnPropertyChanged("FileSize");
            }
        }

        DateTime _DateCreated = DateTime.MinValue.ToUniversalTime();
        public DateTime DateCreated
        {
            get
            {
                return _DateCreated;
            }
            set
            {
                if (_DateCreated != value)
                {
                    _DateCreated = value;
                    OnPropertyChanged("DateCreated");
                }
            }
        }

        protected string _DateYYMMDD;
        public string DateYYMMDD
        {
            get
            {
                if (!bBasicInfoRetrieved)
                {
                    GetBasicInfo();
                }

                // Images also need advanced info for their dates, so it is fetched here; other
                // item types use basic info only.
                if (this.ItemType == eItemType.Image_type && !bAdvancedInfoRetried)
                {
                    GetAdvancedInfo(); //图片也传输属性
                }
                return _DateYYMMDD;
            }
            set
            {
                if (_DateYYMMDD != value)
                {
                    _DateYYMMDD = value;
                    OnPropertyChanged("DateYYMMDD");
                }
            }
        }

        protected DateTime _DateModified = DateTime.MinValue.ToUniversalTime();
        public DateTime DateModified
        {
            get
            {
                if (!bBasicInfoRetrieved)
                {
                    GetBasicInfo();
                }

                if (this.ItemType == eItemType.Image_type && !bAdvancedInfoRetried)
                {
                    GetAdvancedInfo(); //图片也传输属性
                }
                return _DateModified;
            }
            set
            {
                if (_DateModified != value)
                {
                    _DateModified = value;
                    // Builds "year.MM.dd HH.mm.ss" with two-digit padding; for example month 3 and
                    // minute 45 give ".03" and ".45". This rewrites DateModifiedStr each time the
                    // date changes.
                    DateModifiedStr = string.Format("{0}.{1}.{2} {3}.{4}.{5}", value.Year, Formatstr(value.Month), Formatstr(value.Day), Formatstr(value.Hour), Formatstr(value.Minute), Formatstr(value.Second));
                    OnPropertyChanged("DateModified");
                }
            }
        }

        //接收的精度为月
        public DateTime DateModifiedAccurateToMouth
        {
            get
            {
                // Truncates to the first day of the month; the result has DateTimeKind.Unspecified
                // whatever the source kind was, and reading DateModified can trigger the lazy
                // fetches.
                return new DateTime(DateModified.Year, DateModified.Month, 1);
            }
        }

        private string Formatstr(int num)
        {
            // Pads single digits: 7 becomes "07", while 12 stays "12".
            if (num < 10)
            {
                return string.Format("0{0}", num.ToString());
            }
            else
            {
                return num.ToString();
            }
        }
        private string _DateModifiedStr;
        public string DateModifiedStr
        {
            get
            {
                return _DateModifiedStr;
            }
            set
            {
                if (_DateModifiedStr != value)
                {
                    _DateModifiedStr = value;
                    OnPropertyChanged("DateModifiedStr");
                }
            }
        }

        private int _FileCount = 0;
        public int FileCount
        {
            get
            {
                return _FileCount;
            }
            set
            {
                // Raises notifications on every assignment, even an unchanged value, and also
                // refreshes the combined folder summary text.
                _FileCount = value;
                this.OnPropertyChanged("FileCount");
                this.OnPropertyChanged("FolderItemsCountInfor");
            }

        }

        public int _FolderCount = 0;
        public int FolderCount
        {
            get
            {
                return _FolderCount;
            }
            set
            {
                // Same as FileCount: always notifies and refreshes FolderItemsCountInfor.
                _FolderCount = value;
                this.OnPropertyChanged("FolderCount");
                this.OnPropertyChanged("FolderItemsCountInfor");
            }
        }

        public string FolderItemsCountInfor
        {
            get
            {
                // Recomputed from both counts on each read; it has no backing field, so it changes
                // only through the count setters' notifications.
                return UIUtils.UpdateFolderInfor(FolderCount, FileCount);
            }
        }

        private bool _bIsprContent = false;
        public bool IsprContent
        {
            // No change notification is raised for this flag.
            get { return _bIsprContent; }
            set { _bIsprContent = value; }
        }

        private Visibility _PlaybackBackgroundVisibility = Visibility.Collapsed;
        public Visibility PlaybackBackgroundVisibility
        {
            get { return _PlaybackBackgroundVisibility; }
            set
            {
                if (_PlaybackBackgroundVisibility != value)
                {
                    _PlaybackBackgroundVisibility = value;
                    OnPropertyChanged("PlaybackBackgroundVisibility");
                }
            }
        }



        /// <summary>
        /// dmr media source.
        /// </summary>
        private object dmrSource;
        public object DmrSource
        {
            get { return this.dmrSource; }
            set { this.dmrSource = value; }
        }

        public bool IsAirgetSource()
        {
            bool bIsAirgetSource = false;
            // Checks the item's own SourceType, not the cached SourceType property; a null item
            // gives false.
            if (this.MediaStorageItem != null
                && this.MediaStorageItem.SourceType == MediaLibraryDef.Source_Type.eHG_Media)
            {
                bIsAirgetSource = true;
            }
            return bIsAirgetSource;
        }

        public bool IsLocalSource()
        {
            bool bIsLocalSource = false;
            if (this.MediaStorageItem != null)
            {
                // Camera items count as local here, although GetBasicInfo only queries Local_Media
                // items.
                if (this.MediaStorageItem.SourceType == MediaLibraryDef.Source_Type.Local_Media
                || this.MediaStorageItem.SourceType == MediaLibraryDef.Source_Type.Camera)
                {
                    bIsLocalSource = true;
                }
            }

            return bIsLocalSource;
        }

       

        public bool IsDlnaSource()
        {
            bool bIsDlnaSource = false;
            if (this.MediaStorageItem != null && this.MediaStorageItem.SourceType == MediaLibraryDef.Source_Type.Dlna_Media)
            {
                bIsDlnaSource = true;
            }
            return bIsDlnaSource;
        }
        public bool IsSkyDriveSource()
        {
            bool bIsSkyDriveSource = false;
            if (this.MediaStorageItem != null && this.MediaStorageItem.SourceType == MediaLibraryDef.Source_Type.SkyDrive_Media)
            {
                bIsSkyDriveSource = true;
            }
            return bIsSkyDriveSource;
        }
        /// <summary>
        /// Copies only a subset of fields and always marks the target as a file. Reading
        /// infor.Image and infor.WebURL can start a thumbnail load or rebuild the URL on the source
        /// object.
        /// </summary>
        public void CopyFrom(MediaCommonInformation infor)
        {
            this.MediaStorageItem = infor.MediaStorageItem;
            this.IsFile = true;
            this.Path = infor.Path;
            this.HashVal = infor.HashVal;
            this.ItemType = infor.ItemType;
            this.Name = infor.Name;
            this.Image = infor.Image;
            this.WebURL = infor.WebURL;
            this.ID = infor.ID;
        }

        public void SetDisplayUIType()
        {
            // Folder, TV, App and Unknown items leave DisplayUIType unchanged.
            switch (ItemType)
            {
                case eItemType.Image_type:
                    DisplayUIType = CoreLib.Common.BindableBase.eDisplayUIType.Photos_type;
                    break;
                case eItemType.Music_type:
                    DisplayUIType = CoreLib.Common.BindableBase.eDisplayUIType.Music_type;
                    break;
                case eItemType.Video_type:
                    DisplayUIType = CoreLib.Common.BindableBase.eDisplayUIType.Video_type;
                    break;
                case eItemType.Doc_type:
                    DisplayUIType = CoreLib.Common.BindableBase.eDisplayUIType.Doc_type;
                    break;
            }
        }
        #endregion

        private string _Album = string.Empty;
        public string Album
        {
            get
            {
                if (!bAdvancedInfoRetried)
                {
                    GetAdvancedInfo();
                }
                return _Album;
            }
            set
            {
                if (_Album != value)
                {
                    // Null or empty becomes the localized "Unknown" text. The comparison uses the
                    // raw value, so from the initial empty field setting "" does nothing, while
                    // setting null stores "Unknown"; after that, setting "" stores "Unknown" again
                    // and re-raises the notification.
                    _Album = string.IsNullOrEmpty(value) ? AppResouceLibrary.ResourceLib.GetString("Unknown") : value;
                    OnPropertyChanged("Album");
                }
            }
        }

        private string _Artist = string.Empty;
        public string Artist
        {
            get
            {
                if (!bAdvancedInfoRetried)
                {
                    GetAdvancedInfo();
                }
                return _Artist;
            }
            set
            {
                if (_Artist != value)
                {
                    // Same substitution and comparison rule as Album.
                    _Artist = string.IsNullOrEmpty(value) ? AppResouceLibrary.ResourceLib.GetString("Unknown") : value;
                    OnPropertyChanged("Artist");
                }
            }
        }

        //文件夹ID
        public string FolderRelativeId
        {
            get
            {
                // Non-empty only when the item wraps a local StorageFolder; files and other
                // sources return an empty string.
                if (this.MediaStorageItem is LocalStorageItem &&
                    (this.MediaStorageItem as LocalStorageItem).LocalStorageFolder is StorageFolder)
                {
                    return ((this.MediaStorageItem as LocalStorageItem).LocalStorageFolder as StorageFolder).FolderRelativeId;
                }

                return "";
            }
        }

        bool _CannotBeDelete = false;
        public bool CannotBeDelete
        {
            get
            {
                return _CannotBeDelete;
            }
            set
            {
                if (_CannotBeDelete != value)
                {
                    _CannotBeDelete = value;
                    OnPropertyChanged("CannotBeDelete");
                }
            }
        }
    }
}
