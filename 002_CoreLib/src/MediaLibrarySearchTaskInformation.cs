/*
 * Holds one search category for binding: its label, the eSearchType it filters on, the view it
 * opens in and a result count text. Only SearchCount raises a change notification through
 * BindableBase. A bound view therefore refreshes when the count changes, but not when name, type
 * or view type are reassigned.
 */
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using CoreLib.Common;

namespace CoreLib
{
    public class MediaLibrarySearchTaskInformation : BindableBase
    {
        private string sTaskName;
        private MediaLibraryDef.eSearchType taskType;
        /// <summary>
        /// Defaults to TYPE_MEDIAS_VIEW, which IsGroupView reports as not grouped.
        /// </summary>
        private MediaLibraryDef.eViewType viewType = MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW;

        public MediaLibrarySearchTaskInformation(MediaLibraryDef.eSearchType type, string sTaskName)
        {
            this.sTaskName = sTaskName;
            taskType = type;
        }

        #region Name

        public string TaskName
        {
            get { return sTaskName; }
            set
            {
                sTaskName = value;
            }
        }

        #endregion Name

        #region Description

        public MediaLibraryDef.eSearchType TaskType
        {
            get { return taskType; }
            set { taskType = value; }
        }

        public MediaLibraryDef.eViewType ViewType
        {
            get { return viewType; }
            set { viewType = value; }
        }

        /// <summary>
        /// Holds display text starting as "(0)". The setter stores whatever string it is given, so
        /// callers supply the whole text, parentheses included.
        /// </summary>
        private string sSearchCount = "(0)";

        public string SearchCount
        {
            get
            {
                return sSearchCount;
            }
            set
            {
                sSearchCount = value;
                OnPropertyChanged("SearchCount");
            }
        }

        #endregion Description
    }
}
