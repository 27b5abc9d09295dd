/*
 * Describes one video item with its dimensions, duration, title, subtitle and size, for binding in
 * the UI. Width, Height and Duration load lazily: their first read calls GetAdvancedInfo, which
 * for a local file synchronously reads the video properties and sets bAdvancedInfoRetried so the
 * read is not repeated. SetItem fills the same values directly from caller-supplied data and picks
 * the thumbnail, and Clone copies the base state through Copy plus the video fields.
 */
using System;
using System.Linq;
using Windows.ApplicationModel.Store;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;





namespace CoreLib
{
    public class VideoInformation : MediaCommonInformation
    {
        public object Clone()
        {
            VideoInformation info = new VideoInformation();

            // Reading Duration, Height and Width here can first trigger the lazy file read on this
            // item.
            Copy(info, this);
            info.Duration = Duration;
            info.Height = Height;
            info.Subtitle = Subtitle;
            info.Title = Title;
            info.Width = Width;

            return info;
        }

        public VideoInformation()
        {
            ItemType = eItemType.Video_type;
            DisplayUIType = CoreLib.Common.BindableBase.eDisplayUIType.Video_type;
        }

        private long _width;
        private long _height;
        private TimeSpan _duration;
        private string _Subtitle = string.Empty;
        #region public method
        /// <summary>
        /// SetItem does not set bAdvancedInfoRetried, so for a Local_Media item with a file, a
        /// later read of Width, Height or Duration can still overwrite these values.
        /// </summary>
        public void SetItem(TimeSpan duration, long width, long height, ulong size, string albumArtURL)
        {
            Duration = duration;
            Width = width;
            Height = height;
            Size = size;
            IsFile = true;
            if (string.IsNullOrEmpty(albumArtURL))
            {
                Image = Constant.VideoImg;
            }
            else
            {
                SetImage(new Uri(albumArtURL, UriKind.Absolute));
            }

            // Video tiles occupy two columns and two rows in the grid.
            UIColumnSpan = 2;
            UIRowSpan = 2;
        }
        #endregion
        /// <summary>
        /// Get advanced info from storage file.
        /// </summary>
        protected override void GetAdvancedInfo()
        {
            // Runs at most once: the flag is set at the end even when no file is found. Only
            // Local_Media sources are read; DLNA and SkyDrive items keep what their source gave.
            if (bAdvancedInfoRetried || SourceType != MediaLibraryDef.Source_Type.Local_Media)
            {
                return;
            }

            // An item with no local storage (Local_Media is also the default source type) has no
            // file to read.
            StorageFile file = (MediaStorageItem as LocalStorageItem)?.LocalStorageFolder as StorageFile;
            if (file != null)
            {
                // RunSync blocks the calling thread until the property query finishes.
                VideoProperties properties = SyncUtils.RunSync<VideoProperties>(file.Properties.GetVideoPropertiesAsync());
                if (properties != null)
                {
                    Width = properties.Width;
                    Height = properties.Height;
                    // Only hours, minutes and seconds are kept, so fractions and whole days are
                    // dropped, e.g. 1 day 02:03:04.750 becomes 02:03:04.
                    Duration = new TimeSpan(properties.Duration.Hours, properties.Duration.Minutes, properties.Duration.Seconds);
                    Title = Utils.GetFileNameWithoutExtension(file.Name);
                    properties = null;
                }
                file = null;
            }

            bAdvancedInfoRetried = true;
        }

        /// <summary>
        /// Property to retrieve width of the video 
        /// </summary>
        public long Width
        {
            get
            {
                // The first read triggers the lazy property load; later reads return the cached
                // field.
                if (!bAdvancedInfoRetried)
                {
                    GetAdvancedInfo();
                }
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
        /// Property to retrieve height of the video 
        /// </summary>
        public long Height
        {
            get
            {
                if (!bAdvancedInfoRetried)
                {
                    GetAdvancedInfo();
                }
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


        public string Resolution
        {
            get
            {
                // Both reads can trigger the lazy load; e.g. 1920 and 1080 give "1920X1080".
                return Width.ToString() + "X" + Height.ToString();
            }
        }

        public string SizeString
        {
            get
            {
                return Utils.FormatByteCount(this.Size);
            }
        }
        public TimeSpan Duration
        {
            get
            {
                if (!bAdvancedInfoRetried)
                {
                    GetAdvancedInfo();
                }
                return _duration;
            }
            set
            {
                if (_duration != value)
                {
                    _duration = value;

                    OnPropertyChanged("Duration");
                }
            }
        }

        /// <summary>
        /// Unlike Width, Height and Duration, Subtitle never triggers the lazy load.
        /// </summary>
        public string Subtitle
        {
            get
            {
                return _Subtitle;
            }
            set
            {
                if (_Subtitle != value)
                {
                    _Subtitle = value;
                    OnPropertyChanged("Subtitle");
                }
            }
        }

    }
}
