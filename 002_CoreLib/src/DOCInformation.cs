/*
 * Represents one document entry for bound lists. The constructor tags it with the document item
 * and display types, and SetItem then fills size, creation date, the sortable date key and the
 * thumbnail. The notifying properties raise PropertyChanged only when the value actually differs.
 */
#define UseOnlineResource

using System;
using CoreLib.Common;
using Windows.UI.Xaml;

namespace CoreLib
{
    public class DOCInformation : MediaCommonInformation
    {
        public DOCInformation()
        {
            this.ItemType = MediaCommonInformation.eItemType.Doc_type;
            this.DisplayUIType = BindableBase.eDisplayUIType.Doc_type;
        }

        /// <summary>
        /// Gives the same result as MemberDeepClone, returned as object.
        /// </summary>
        public object Clone()
        {
            return MemberDeepClone();
        }

        //The new instance shared nothing with the original object
        public DOCInformation MemberDeepClone()
        {
            // Base fields come from MediaCommonInformation.Copy, and then NameVisibility, Subtitle
            // and Title are assigned directly. CountString keeps its empty default in the copy.
            DOCInformation copy = new DOCInformation();
            MediaCommonInformation.Copy(copy, this);
            copy.NameVisibility = this.NameVisibility;
            copy.Subtitle = this.Subtitle;
            copy.Title = this.Title;
            return copy;
        }

        private string _CountString = string.Empty;
        public string CountString
        {
            get
            {
                return _CountString;
            }
            set
            {
                if (_CountString != value)
                {
                    _CountString = value;
                    OnPropertyChanged("CountString");
                }
            }
        }

        /// <summary>
        /// Size and date are set before the key, so the key reads the new DateCreated. A null or
        /// empty art URL falls back to the fixed photo image; otherwise the image is loaded from
        /// that path relative to the base URI.
        /// </summary>
        public void SetItem(UInt64 _Size, string _AlbumArtURL, DateTime createDate, bool isListVIew = true)
        {
            this.Size = _Size;
            this.DateCreated = createDate;
            // Year, month and day are joined with "-" and month and day are zero padded, so month 3 gives "-03-".
            // Sorting compares this text, so the text order matches the date order.
            this.DateYYMMDD = DateCreated.Year.ToString() + "-" + DateCreated.Month.ToString("D2") + "-" + DateCreated.Day.ToString("D2");

            this.IsFile = true;

            if (String.IsNullOrEmpty(_AlbumArtURL))
            {
                Image = Constant.PhotoImg;
            }
            else
            {
                SetImage(Constant._baseUri, _AlbumArtURL, 1);
            }
        }

        /// <summary>
        /// Formatted from Size by Utils.FormatByteCount on every read; it raises no notification of
        /// its own.
        /// </summary>
        public string SizeString
        {
            get
            {
                return Utils.FormatByteCount(Size);
            }
        }

        private string _Subtitle = string.Empty;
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

        /// <summary>
        /// Starts collapsed, so the name stays hidden until something sets it visible.
        /// </summary>
        private Visibility _NameVisibility = Visibility.Collapsed; //Default value
        public Visibility NameVisibility
        {
            get
            {
                return _NameVisibility;
            }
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
