/*
 * Holds the bindable display state of one upload or download entry: progress, size text, status
 * icons, opacity and the file name used for the transfer. Most setters raise OnPropertyChanged
 * only when the value actually changes, so bindings refresh without redundant notices. FullName
 * builds a file name from Name, StrExt, the item's source type and, for DLNA items, the server's
 * MIME type or the last URL segment, then removes invalid file-name characters. Calling SetStrExt
 * beforehand clears an unsupported StrExt that FullName would otherwise append. Byte counts flow
 * into UpdateDetails, and result codes or TransferState into UpdateDownloadStatus, which switch
 * opacity and icon visibility.
 */
using AppResouceLibrary;
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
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
    public class UpDownloadProgressInformation : MediaCommonInformation
    {
        public string SrcAndDesDescription
        {
            get
            {
                return _SrcAndDesDescription;
            }
            set
            {
                if (_SrcAndDesDescription != value)
                {
                    _SrcAndDesDescription = value;
                    OnPropertyChanged("SrcAndDesDescription");
                }
            }
        }

        /// <summary>
        /// Each read strips every character reported by Path.GetInvalidFileNameChars, using one
        /// escaped regex character class, and writes the stripped text back into _Name, so later
        /// reads return the cleaned value.
        /// </summary>
        public override string Name
        {
            get
            {
                string invalidChars = new string(System.IO.Path.GetInvalidFileNameChars());
                Regex removeInvalidChars = new Regex(string.Format("[{0}]", Regex.Escape(invalidChars)));
                _Name = removeInvalidChars.Replace(_Name, "");
                return _Name;
            }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    // base.Name receives the value as set, before any stripping done by the
                    // getter.
                    base.Name = _Name;                   
                }
            }
        }

        public string FullName
        {
            get
            {
                string ReturnName = string.Empty;
                // First rule: a Name with no dot gets StrExt appended, e.g. "clip" with ".mp4"
                // gives "clip.mp4"; otherwise a SkyDrive item keeps Name unchanged.
                if (!string.IsNullOrEmpty(_strExt) && !Name.Contains("."))
                {
                    ReturnName = Name + StrExt;
                }
                else if (this.MediaStorageItem.SourceType == MediaLibraryDef.Source_Type.SkyDrive_Media)
                {
                    ReturnName = Name;
                }

               
                // ext runs from the last dot and is lowercased, e.g. "trip.v1.MP4" gives ".mp4". A
                // Name whose extension is in the list for its ItemType is kept; otherwise StrExt
                // is appended, so a video "a.b" with StrExt ".mp4" becomes "a.b.mp4" when ".b" is
                // not in the video list.
                if (ReturnName == string.Empty && Name.Contains("."))
                {
                    string ext = Name.Substring(Name.LastIndexOf(".")).ToLowerInvariant();
                    switch (ItemType)
                    {
                        case CoreLib.MediaCommonInformation.eItemType.Image_type:
                            if (Constant.SupportPhotoExtList.Contains(ext.ToLowerInvariant()))
                            {
                                ReturnName = Name;
                            }
                            else if (!string.IsNullOrEmpty(_strExt))
                            {
                                ReturnName = Name + _strExt;
                            }
                            break;
                        case CoreLib.MediaCommonInformation.eItemType.Music_type:
                            {
                                if (Constant.SupportMusicExtList.Contains(ext.ToLowerInvariant()))
                                {
                                    ReturnName = Name;
                                }
                                else if (!string.IsNullOrEmpty(_strExt))
                                {
                                    ReturnName = Name + _strExt;
                                }
                            }
                            break;
                        case CoreLib.MediaCommonInformation.eItemType.Video_type:
                            {
                                if (Constant.SupportVedioExtList.Contains(ext.ToLowerInvariant()))
                                {
                                    ReturnName = Name;
                                }
                                else if (!string.IsNullOrEmpty(_strExt))
                                {
                                    ReturnName = Name + _strExt;
                                }

                            }
                            break;
                        case CoreLib.MediaCommonInformation.eItemType.Doc_type:
                            {
                                // ext always holds at least the dot here, so a document keeps Name
                                // whenever Name contains a dot.
                                if (!string.IsNullOrEmpty(ext))
                                {
                                    ReturnName = Name;
                                }
                                else if (!string.IsNullOrEmpty(_strExt))
                                {
                                    ReturnName = Name + _strExt;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                try
                {
                    // For DLNA items still unnamed, the extension comes from the server's MIME
                    // type when it reports one, otherwise from the last segment of Path.
                    if(ReturnName==string.Empty && this.MediaStorageItem.SourceType == MediaLibraryDef.Source_Type.Dlna_Media)
                    {                       
                       if( (this.MediaStorageItem as DlnaMediaItem).DlnaStorageFolder!=null)
                        {
                            string mimeType = (this.MediaStorageItem as DlnaMediaItem).DlnaStorageFolder.GetMediaItemProtocolInfo().MimeType;
                            string ext = null;
                            if (!string.IsNullOrEmpty(mimeType))
                            {
                                ext = DlnaLibraryRT.MimeToExtension(mimeType);
                                ReturnName = Name + ext;
                            }
                            else
                            {
                                // lasturl is everything after the last "/" in Path, or the whole
                                // Path if it has no "/".
                                string lasturl = Path.Substring(Path.LastIndexOf("/") + 1);
                                if (lasturl.LastIndexOf(".") < 0 && !string.IsNullOrEmpty(this.StrExt))
                                {
                                    ReturnName = Name + this.StrExt;
                                }
                                else if (Name.ToLowerInvariant().Contains(lasturl.Substring(lasturl.LastIndexOf(".")).ToLowerInvariant()))
                                {
                                    ReturnName = Name;
                                }
                                else
                                {
                                    // Name lacks the URL's extension, so it is appended, e.g. Name
                                    // "song" with lasturl "track.mp3" gives "song.mp3".
                                    ReturnName = Name + lasturl.Substring(lasturl.LastIndexOf("."));
                                }
                            }
                        }
                               
                    }
                    // A result over 200 characters is replaced by the URL's last segment, e.g.
                    // Path ending "/abc" and a long name ending ".mp4" give "abc.mp4".
                    if(ReturnName.Length>200)
                    {
                        string lasturl = Path.Substring(Path.LastIndexOf("/") + 1);
                        if(lasturl.Contains("."))
                        {
                            ReturnName = lasturl;
                        }
                        else
                        {
                            // If ReturnName has no dot, Substring(-1) throws and the catch sets
                            // Name instead.
                            ReturnName = lasturl + ReturnName.Substring(ReturnName.LastIndexOf("."));
                        }
                    }
                }
                catch(Exception e)
                {
                    // Any failure in the DLNA or length steps falls back to the plain Name and
                    // logs the message.
                    ReturnName = Name;
                    EventLogger.Log("UpDownloadDataSrc class FullName function got an exception = " + e.Message);
                }
                // Reached when no rule applied, e.g. a local item whose Name has no dot and whose
                // StrExt is empty.
                if (ReturnName == string.Empty)
                {
                    ReturnName = Name;
                }
                // This second strip also covers characters brought in by StrExt, the MIME-derived
                // extension or the URL segment.
                string invalidChars = new string(System.IO.Path.GetInvalidFileNameChars());
                Regex removeInvalidChars = new Regex(string.Format("[{0}]", Regex.Escape(invalidChars)));
                ReturnName = removeInvalidChars.Replace(ReturnName, "");
                return ReturnName;
            }
        }
        public string StrExt
        {
            get
            {
                return _strExt;
            }
            set 
            {
                _strExt = value;
            }
        }
        /// <summary>
        /// Resets an unset file extension to empty, and clears it when it is not supported.
        /// </summary>
        public void SetStrExt()
        {
            // Null becomes "" so ToLowerInvariant below cannot throw; the lists are checked in
            // lowercase, but a supported value keeps its original case.
            StrExt = StrExt ?? "";
            switch (ItemType)
            {
                case CoreLib.MediaCommonInformation.eItemType.Image_type:
                    {
                        if (!Constant.SupportPhotoExtList.Contains(StrExt.ToLowerInvariant()))
                        {
                            StrExt = string.Empty;
                        }
                    }
                    break;
                case CoreLib.MediaCommonInformation.eItemType.Music_type:
                    {

                        if (!Constant.SupportMusicExtList.Contains(StrExt.ToLowerInvariant()))
                        {
                            StrExt = string.Empty;
                        }
                    }
                    break;
                case CoreLib.MediaCommonInformation.eItemType.Video_type:
                    {

                        if (!Constant.SupportVedioExtList.Contains(StrExt.ToLowerInvariant()))
                        {
                            StrExt = string.Empty;
                        }
                    }
                    break;
                case CoreLib.MediaCommonInformation.eItemType.Doc_type:
                    {
                        if (!Constant.SupportDocumentExtList.Contains(StrExt.ToLowerInvariant()))
                        {
                            StrExt = string.Empty;
                        }
                    }
                    break;
                // Other item types keep StrExt as it is.
                default:
                    break;
            }

           

        }
       

        /// <summary>
        /// 1.0 is the normal look; UpdateDownloadStatus lowers it to 0.35 for entries it marks with
        /// a warning.
        /// </summary>
        public double opacity
        {
            get
            {
                return _opacity;
            }
            set {
                if (_opacity != value)
                {
                    _opacity = value;
                    OnPropertyChanged("opacity");
                }
            }
        }

        private string _SrcAndDesDescription = string.Empty;
        private string _Name = string.Empty;
        /// <summary>
        /// Stays null until assigned; FullName tests it with IsNullOrEmpty, and SetStrExt turns
        /// null into "".
        /// </summary>
        private string _strExt;
        private double _opacity = 1.0;
        private string _transferStatus = string.Empty;
        private string _CompetedTime = string.Empty;
        private double _ProgressValue = 0.0;
        private string progress;
        private Visibility _upLoadIconVisibility = Visibility.Collapsed;
        private Visibility _downLoadIconVisibility = Visibility.Collapsed;
        private Visibility _transferWarningIconVisibility = Visibility.Collapsed;
        private Visibility _cloudMarkIconVisibility = Visibility.Collapsed;
        private string _transferDetail = string.Empty;
        private Visibility _transferDetailVisibility = Visibility.Collapsed;

        private string _TransferPath = string.Empty;
        public double ProgressValue
        {
            get
            {

                return _ProgressValue;
            }
            set
            {
                if (_ProgressValue != value)
                {
                    _ProgressValue = value;
                    // Keeps the Progress text in step, formatted to three significant digits, e.g.
                    // 45.678 gives "45.7%" and 100 gives "100%".
                    Progress = _ProgressValue.ToString("G3") + "%";
                    OnPropertyChanged("ProgressValue");
                }
            }
        }
        
        /// <summary>
        /// binding string
        /// </summary>
        public string Progress
        {
            get {
                // The text is always rebuilt from _ProgressValue, so the stored progress field
                // only decides whether a change notice is raised.
                return _ProgressValue.ToString("G3") + "%"; 
            }
            set
            {
                if (progress != value)
                {
                    progress = value;

                    OnPropertyChanged("Progress");
                }
            }
        }


        public string transferStatus
        {
            get
            {

                return _transferStatus;
            }
            set
            {
                if (_transferStatus != value)
                {
                    _transferStatus = value;
                    // The notice uses the name "transferStatus", so a binding to transferStatus
                    // refreshes from this.
                    OnPropertyChanged("transferStatus");
                }
            }
        }
        public string CompetedTime
        {
            get
            {

                return _CompetedTime;
            }
            set
            {
                if (_CompetedTime != value)
                {
                    _CompetedTime = value;
                    OnPropertyChanged("CompetedTime");
                }
            }
        }
        public Visibility upLoadIconVisibility
        {
            get
            {

                return _upLoadIconVisibility;
            }
            set
            {
                if (_upLoadIconVisibility != value)
                {
                    _upLoadIconVisibility = value;
                    OnPropertyChanged("upLoadIconVisibility");
                }
            }
        }

        public Visibility downLoadIconVisibility
        {
            get
            {

                return _downLoadIconVisibility;
            }
            set
            {
                if (_downLoadIconVisibility != value)
                {
                    _downLoadIconVisibility = value;
                    OnPropertyChanged("downLoadIconVisibility");
                }
            }
        }
        public Visibility transferWarningIconVisibility
        {
            get
            {

                return _transferWarningIconVisibility;
            }
            set
            {
                if (_transferWarningIconVisibility != value)
                {
                    _transferWarningIconVisibility = value;
                    OnPropertyChanged("transferWarningIconVisibility");
                }
            }
        }
        public Visibility cloudMarkIconVisibility
        {
            get
            {

                return _cloudMarkIconVisibility;
            }
            set
            {
                if (_cloudMarkIconVisibility != value)
                {
                    _cloudMarkIconVisibility = value;
                    OnPropertyChanged("cloudMarkIconVisibility");
                }
            }
        }

        public string transferDetail
        {
            get
            {
                // Before any byte count arrives, shows zero against the total, e.g. "0 / "
                // followed by FileSize.
                if (_transferDetail.Equals(string.Empty))
                {
                    return (string.Format("0 / {0}", FileSize));
                }
                else
                {
                    return _transferDetail;
                }
            }
            set
            {
                if (_transferDetail != value)
                {
                    _transferDetail = value;
                    OnPropertyChanged("transferDetail");
                }
            }
        }
        /// <summary>
        /// Turns a transferred byte count into "done / total" text; units are chosen from the total
        /// Size, not from bytes, and any exception is logged rather than thrown.
        /// </summary>
        public void UpdateDetails(UInt64 bytes)
        {
            try {
                if ((Size <= 0) || (bytes < 0))
                {
                    return;
                }
                // Totals under 1 MiB show whole kilobytes by integer division, e.g. bytes 5000
                // gives "4 KB / " plus FileSize.
                if (Size < (1024 * 1024))
                {
                    this.transferDetail = string.Format("{0} / {1}", ((bytes / 1024).ToString() + " KB"), this.FileSize);
                }
                else
                {
                    // Larger totals show megabytes with at most one decimal, e.g. 3,670,016 bytes
                    // gives "3.5 MB".
                    string currsize = string.Format("{0:0.#}", ((double)bytes / 1024.0 / 1024.0));
                    this.transferDetail = string.Format("{0} / {1}", (currsize + " MB"), this.FileSize);
                }
            }
            catch(Exception e)
            {
                EventLogger.Log("UpDownloadDataSrc class UpdateDetails function got an exception = " + e.Message);
            }
        }
        public Visibility transferDetailVisibility
        {
            get
            {

                return _transferDetailVisibility;
            }
            set
            {
                if (_transferDetailVisibility != value)
                {
                    _transferDetailVisibility = value;

                    // The notice uses this property's name.
                    OnPropertyChanged("transferDetailVisibility");
                }
            }
        }

        public FlowDirection TextFlowDirection
        {
            get
            {
                // The resource string is parsed as an integer and cast to FlowDirection;
                // Convert.ToInt32 returns 0 for a null string and throws FormatException for
                // non-numeric text.
                return (FlowDirection)(Convert.ToInt32(ResourceLib.GetString("TextFlowDirection")));
            }
        }
        public string TransferPath
        {
            get
            {
                return _TransferPath;
            }
            set
            {
                if (_TransferPath != value)
                {
                    _TransferPath = value;

                }
            }
        }

       
        
        /// <summary>
        /// Guid.Empty until a transfer assigns its identifier.
        /// </summary>
        private Guid _transferGuid = Guid.Empty;

        public Guid transferGuid
        {
            get
            {
                return _transferGuid;
            }
            set
            {
                _transferGuid = value;
            }
        }
        public TransferState Transferstate
        {
            get; set;
        }
        /// <summary>
        /// Result 0 restores full opacity and hides the warning; any negative code dims the entry
        /// and shows the warning; positive codes change nothing.
        /// </summary>
        public virtual void UpdateDownloadStatus(int resultcode)
        {
            if (resultcode == 0)
            {
                this.opacity = 1.0;
                this.transferWarningIconVisibility = Visibility.Collapsed;
            }
            else if(resultcode <0)
            {
                this.opacity = 0.35;
                this.transferWarningIconVisibility = Visibility.Visible;
            }
           
        }
        /// <summary>
        /// Maps TransferState to the display: Done restores the normal look, Process and Failed dim
        /// the entry and show the warning, and Cloud is handled below; other states leave the
        /// display unchanged.
        /// </summary>
        public void UpdateDownloadStatus()
        {
            if (this.Transferstate == TransferState.Done)
            {
                this.opacity = 1.0;
                this.transferWarningIconVisibility = Visibility.Collapsed;
            }
            else if (this.Transferstate == TransferState.Process || this.Transferstate == TransferState.Failed)
            {
                this.opacity = 0.35;
                this.transferWarningIconVisibility = Visibility.Visible;
            }
            else
            {
                if (this.Transferstate == TransferState.Process || this.Transferstate == TransferState.Failed)
                {
                    this.opacity = 0.35;
                    this.transferWarningIconVisibility = Visibility.Visible;
                }
                else if (this.Transferstate == TransferState.Cloud)
                {
                    // Cloud shows the cloud mark and sets progress to 100, which also sets
                    // Progress to "100%", without touching opacity or the warning icon.
                    this.cloudMarkIconVisibility = Visibility.Visible;
                    this.ProgressValue = 100.00;
                }
            }
        }

        
    }
}
