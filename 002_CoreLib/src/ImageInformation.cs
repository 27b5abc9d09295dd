using System;
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace CoreLib
{
    // Analyzed Image information
    /// <summary>
    /// Analyzed Image information
    /// </summary>
    public class ImageInformation : MediaCommonInformation
    {
        /// <summary>
        /// Retrieve the complete image information class.
        /// </summary>
        /// <returns>Retrieved class</returns>
        /// <example>This sample shows how to call the <see cref="Clone"/> method.
        /// <code>
        /// var buffer = new ImageInformation().Clone() as ImageInformation;
        /// </code>
        /// </example>
        public new object Clone()
        {
            return MemberDeepClone();
        }
        /// <summary>
        /// Retrieve the complete image information class.
        /// </summary>
        /// <returns>Retrieved class</returns>
        /// <example>This sample shows how to call the <see cref="MemberDeepClone"/> method.
        /// <code>
        /// private ImageInformation DeepCopy(ImageInformation temp_img)
        /// {
        ///     return temp_img.MemberDeepClone();
        /// }
        /// </code>
        /// </example>
        public ImageInformation MemberDeepClone()
        {
            ImageInformation member = new ImageInformation();

            // Copy fills the shared base fields first; the fields declared here are then set
            // explicitly. Reading Width and Height from the source may trigger its lazy load.
            Copy(member, this);
            member.Height = Height;
            member.NameVisibility = NameVisibility;
            member.Subtitle = Subtitle;
            member.Title = Title;
            member.Width = Width;

            return member;
        }

        // Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <example>This sample shows how to call the <see cref="ImageInformation"/> constructor. 
        /// <code>
        /// ImageInformation img = new ImageInformation();
        /// </code>
        /// </example>
        public ImageInformation()
        {
            // Fixes the item kind and display template for every image, including group
            // subclasses.
            ItemType = eItemType.Image_type;
            DisplayUIType = BindableBase.eDisplayUIType.Photos_type;
        }

        private long _width;
        private long _height;
        private string _Subtitle = string.Empty;
        private Visibility _NameVisibility = Visibility.Collapsed;

        /// <summary>
        /// Configure tile data for list view and group view.
        /// </summary>
        /// <param name="_Width">Width of image</param>
        /// <param name="_Height">Height of image</param>
        /// <param name="_Size">Size of image</param>
        /// <param name="_AlbumArtURL">Thumbnail URL of image</param>
        /// <param name="createDate">date created of image</param>
        /// <param name="isListVIew">whether list view or not</param>
        /// <example>This sample shows how to call the SetItem method.
        /// <code>
        /// ImageInformation img = new ImageInformation();
        /// img.SetItem(width, height, size, albumArtUrl, createDate, false);
        /// </code>
        /// </example>
        public new void SetItem(long _Width, long _Height, ulong _Size, string _AlbumArtURL, DateTime createDate, bool isListVIew = true)
        {
            Size = _Size;

            // Reading Width back in the lines below goes through the lazy getter, which may call
            // GetAdvancedInfo and overwrite these values with the file's own dimensions.
            Width = _Width;
            Height = _Height;
            DateCreated = createDate;
            // Month and day are zero-padded, so 5 March 2021 becomes "2021-03-05".
            DateYYMMDD = DateCreated.Year.ToString() + "-" + DateCreated.Month.ToString("D2") + "-" + DateCreated.Day.ToString("D2");
            if (isListVIew == false)
            {
                // Width and Height are longs cast to double, so a zero Height gives Infinity (span
                // 3) or NaN for 0/0, which fails every comparison and also lands on span 3.
                // Example: 4000x3000 gives 1.33, span 2; 3000x4000 gives 0.75, span 1.
                double rate = (double)Width / (double)Height;
                if (rate < 1)
                    UIColumnSpan = 1;
                else if (rate >= 1 && rate < 2)
                    UIColumnSpan = 2;
                else
                    UIColumnSpan = 3;

                UIRowSpan = 2;
            }

            IsFile = true;
            if (string.IsNullOrEmpty(_AlbumArtURL))
            {
                Image = Constant.PhotoImg;
            }
            else
            {
                SetImage(Constant._baseUri, _AlbumArtURL, 1);
            }
        }

        /// <summary>
        /// Retrieve higher image information from the local storage file.
        /// </summary>
        protected override void GetAdvancedInfo()
        {
            // The flag is set only after a successful read or a missing file; an exception returns
            // before it is set, so the next Width or Height read tries again.
            if (bAdvancedInfoRetried || SourceType != MediaLibraryDef.Source_Type.Local_Media)
                return;

            StorageFile pf_file;
            // Throws InvalidCastException outside the try if MediaStorageItem is not a
            // LocalStorageItem or LocalStorageFolder is not a StorageFile, and
            // NullReferenceException if MediaStorageItem is null.
            pf_file = (StorageFile)(MediaStorageItem as LocalStorageItem).LocalStorageFolder;
            if (pf_file != null)
            {
                try
                {
                    ImageProperties pf_prop;
                    // Blocks the calling thread until the async property query finishes; property
                    // getters reach this path.
                    pf_prop = SyncUtils.RunSync<ImageProperties>(pf_file.Properties.GetImagePropertiesAsync());
                    if (pf_prop != null)
                    {
                        // Assigning through the setters raises change notifications; inside this
                        // method the getters are not used, so there is no recursion.
                        Width = pf_prop.Width;
                        Height = pf_prop.Height;

                        // Basic info is loaded before the date line below, since that line reads
                        // _DateModified as its fallback.
                        if (!bBasicInfoRetrieved)
                            GetBasicInfo();
                        DateModified = Utils.GetValidFileDate(pf_prop.DateTaken.DateTime, _DateModified);
                        // This uses a different format from the one SetItem writes, so the text
                        // depends on which path ran last.
                        DateYYMMDD = Utils.Date2strMMYY(_DateModified);

                        pf_prop = null;
                    }
                    pf_file = null;
                }
                catch
                {
                    return;
                }
            }
            bAdvancedInfoRetried = true;
        }

        /// <summary>
        /// Gets and sets the width of image.
        /// </summary>
        public new long Width
        {
            get
            {
                // Lazy load: the first read may do blocking file I/O.
                if (bAdvancedInfoRetried == false)
                    GetAdvancedInfo();

                return _width;
            }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged("Width");
                }
            }
        }
        /// <summary>
        /// Gets and sets the height of image.
        /// </summary>
        public new long Height
        {
            get
            {
                if (bAdvancedInfoRetried == false)
                    GetAdvancedInfo();

                return _height;
            }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    OnPropertyChanged("Height");
                }
            }
        }
        /// <summary>
        /// Gets resolution of image which is compound of width and height.
        /// </summary>
        public string Resolution
        {
            // Example: 1920 by 1080 gives "1920X1080". Reading it can trigger the lazy load.
            get { return Width.ToString() + "X" + Height.ToString(); }
        }
        /// <summary>
        /// Gets the size of image.
        /// </summary>
        public string SizeString { get { return Utils.FormatByteCount(Size); } }

        /// <summary>
        /// Gets and sets the subtitle for item.
        /// </summary>
        public string Subtitle 
        {
            get { return _Subtitle; }
            set
            {
                if (_Subtitle != value)
                {
                    _Subtitle = value;
                    OnPropertyChanged("Subtitle");
                }
            }
        }
        /// <summary>
        /// Gets and sets the name visibility for item.
        /// </summary>
        public Visibility NameVisibility
        {
            get { return _NameVisibility; }
            set
            {
                if (_NameVisibility != value)
                {
                    _NameVisibility = value;
                    OnPropertyChanged("NameVisibility");
                }
            }
        }
    }
}
