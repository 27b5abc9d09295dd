/*
 * Holds the flat photo aggregate and the calendar-day view built on it. AgtsPhoto marks its
 * container so the semantic view and the list share one source, and returns the data list itself
 * as the semantic vector. AgtsPhotoTagCalChild switches the view to calendar day and answers
 * GetMediaFiles with the children of the given group.
 */
using AppResouceLibrary;
using CoreLib.Common;
using System;
using System.Threading.Tasks;

namespace CoreLib
{
    public class AgtsPhoto : DlnaAggregates
    {
        // singlelton instance
        private static readonly AgtsPhoto _theOneandOnly = new AgtsPhoto();

        public AgtsPhoto() : base()
        {
            this.MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = true;
            TaskType = MediaLibraryDef.eTaskType.TYPE_IMAGE;
        }
        public static AgtsPhoto TheOnly
        {
            get { return _theOneandOnly; }
        }

        public override ObservableVector GetSemanticDataVector()
        {
            return MediaDataContainer.dataList;
        }
    }

    public class AgtsPhotoTagCalChild : AgtsPhoto
    {
        private static AgtsPhotoTagCalChild tag;
        public static AgtsPhotoTagCalChild Tag
        {
            get
            {
                if (tag == null)
                {
                    tag = new AgtsPhotoTagCalChild();
                }
                return tag;
            }
        }

        public AgtsPhotoTagCalChild() : base()
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_CALENDAR_DAY_VIEW;
        }

        /// <summary>
        /// Replaces loading with GetGroupChildren, passing the given item and the optional target
        /// vector through unchanged.
        /// </summary>
        public override async Task<bool> GetMediaFiles(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList = null)
        {
            return await GetGroupChildren(mediaItemInfo, subDateImageList);
        }
    }
}
