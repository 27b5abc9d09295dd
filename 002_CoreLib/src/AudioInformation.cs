/*
 * Holds one music track on top of the shared media item fields: size, duration, artist, album,
 * track number, lyric state and a playing flag. SetItem fills it from listing data. Items from a
 * NAS source instead read their tags from the file itself, the first time Duration or TrackNumber
 * is read. Clone builds a separate object with the same values. The Duration, TrackNumber, ItemID
 * and IsPlaying setters raise property-changed events so bound views refresh.
 */
using Gallaria.DLNAWinRT;
using System;
using System.Text;
using Windows.UI.Xaml.Media;
using Windows.Media;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Media.Playback;

using CoreLib;
using AppResouceLibrary;
using CoreLib.Common;

namespace CoreLib
{
    public class AudioInformation : MediaCommonInformation
    {
        public AudioInformation()
        {
            ItemType = eItemType.Music_type;
            DisplayUIType = BindableBase.eDisplayUIType.Music_type;
        }

        /// <summary>
        /// Base fields go through Copy, then the track fields are set one by one. Reading
        /// this.Duration and this.TrackNumber goes through their getters, so cloning a NAS item
        /// whose tags haven't been read yet first runs GetAdvancedInfo on the source.
        /// </summary>
        public object Clone()
        {
            AudioInformation item = new AudioInformation();
            Copy(item, this);
            item.Duration = this.Duration;
            item.TrackNumber = this.TrackNumber;
            item.Album = this.Album;
            item.Artist = this.Artist;
            item.lyric = this.lyric;
            item.lyricExitOrNot = this.lyricExitOrNot;
            item.lyricFirstRead = this.lyricFirstRead;
            item.ItemID = this.ItemID;
            return item;
        }

        private TimeSpan _Duration;
        /// <summary>
        /// A null or empty artist or album becomes the localized "Unknown" text, so artist "" is
        /// stored as that text and not as "". With no album art URL the stock music image is used;
        /// otherwise the image is loaded from the URL against the shared base URI.
        /// </summary>
        public void SetItem(TimeSpan duration, String artist, String album, UInt64 size, String albumArtURL)
        {
            Size = size;

            Duration = duration;
            Artist = (artist != null && artist.Length > 0) ? artist : ResourceLib.GetString("Unknown");
            Album = (album != null && album.Length > 0) ? album : ResourceLib.GetString("Unknown");

            if (String.IsNullOrEmpty(albumArtURL))
            {
                Image = Constant.MusicImg;
            }
            else
            {
                SetImage(Constant._baseUri, albumArtURL, 1);
            }
        }

        /// <summary>
        /// UInt32.MaxValue marks a track number that was never set, and TrackNumberStr shows it,
        /// like 0, as an empty string.
        /// </summary>
        private uint _TrackNumber = UInt32.MaxValue;

        private int _ItemID;
        private bool _lyricExitorNot;
        private bool _lyricFirstRead = true;
        String _lyric = String.Empty;
        private bool _IsPlaying;
        
        /// <summary>
        /// Runs at most once per item and only for NAS sources. The storage item must be a
        /// LocalStorageItem whose LocalStorageFolder is a StorageFile, and the music properties are
        /// read by blocking on the async call. The title falls back to the file name when the tag
        /// is empty, and the extension is stripped either way. Duration keeps only hours, minutes
        /// and seconds, so 3:25.7 becomes 3:25 and any whole days are dropped.
        /// </summary>
        protected override void GetAdvancedInfo()
        {
            if (bAdvancedInfoRetried == true ||
                SourceType != MediaLibraryDef.Source_Type.NAS)
                return;

            try
            {
                StorageFile file = ((MediaStorageItem as LocalStorageItem).LocalStorageFolder as StorageFile);
                if (file != null)
                {
                    MusicProperties nasProp = SyncUtils.RunSync<MusicProperties>(file.Properties.GetMusicPropertiesAsync());

                    if (nasProp != null)
                    {
                        Title = Utils.GetFileNameWithoutExtension(String.IsNullOrEmpty(nasProp.Title) ? file.Name : nasProp.Title);
                        Artist = UIUtils.GetNoneNullString(nasProp.Artist);
                        Album = UIUtils.GetNoneNullString(nasProp.Album);
                        Duration = new TimeSpan(nasProp.Duration.Hours, nasProp.Duration.Minutes, nasProp.Duration.Seconds);
                        TrackNumber = (uint)MediaUtils.GetTrackNumber(nasProp);
                        nasProp = null;
                    }
                    file = null;
                }
            }
            finally
            {
                // Set in finally, so a read that failed is not tried again on every later Duration
                // or TrackNumber read.
                bAdvancedInfoRetried = true;
            }
        }
        /// <summary>
        /// The first read on an item whose flag isn't set fills the tag fields before returning.
        /// The setter raises a change only for a new value.
        /// </summary>
        public TimeSpan Duration
        {
            get { if (!bAdvancedInfoRetried) GetAdvancedInfo(); return _Duration; }
            set
            {
                if (_Duration != value)
                {
                    _Duration = value;
                    OnPropertyChanged("Duration");
                }
            }
        }
        public string TrackNumberStr
        {
            get
            {
                // Examples: 7 gives "7", while 0 and UInt32.MaxValue both give "". The field is
                // read directly here, so this property never starts the NAS read.
                if (_TrackNumber == 0 || _TrackNumber == UInt32.MaxValue)
                    return "";
                return _TrackNumber.ToString();
            }
        }

        /// <summary>
        /// Its getter starts the same one-time NAS read as Duration.
        /// </summary>
        public UInt32 TrackNumber
        {
            get { if (!bAdvancedInfoRetried) GetAdvancedInfo(); return _TrackNumber; }
            set
            {
                if (_TrackNumber != value)
                {
                    _TrackNumber = value;
                    OnPropertyChanged("TrackNumber");
                    // TrackNumberStr is derived from the same field, so its change is raised too.
                    OnPropertyChanged("TrackNumberStr");
                }
            }
        }
        public int ItemID
        {
            get
            {
                return _ItemID;
            }
            set
            {
                if (_ItemID != value)
                {
                    _ItemID = value;
                    OnPropertyChanged("ItemID");
                }
            }
        }
        /// <summary>
        /// Plain flags with no change events. lyricFirstRead starts as true.
        /// </summary>
        public bool lyricExitOrNot
        {
            get
            {
                return _lyricExitorNot;
            }
            set
            {
                _lyricExitorNot = value;
            }
        }

        public bool lyricFirstRead
        {
            get
            {
                return _lyricFirstRead;
            }
            set
            {
                _lyricFirstRead = value;
            }
        }
        public string lyric
        {
            get
            {
                // A null value reads back as an empty string, and the field itself is set to empty
                // on that read.
                if (_lyric == null)
                    _lyric = string.Empty;
                return _lyric;
            }
            set
            {
                _lyric = value;
            }
        }
        
        public bool IsPlaying
        {
            get
            {
                return _IsPlaying;
            }
            set
            {
                // Unlike the other notifying setters, this one raises IsPlaying on every set, even
                // when the value is unchanged.
                _IsPlaying = value;
                this.OnPropertyChanged("IsPlaying");
            }
        }
    }
}
