/*
 * Serves as the base for media data managers. It holds a DataContainer whose dataList and
 * semanticDataList are the vectors handed out to callers, and it leaves the actual enumeration to
 * subclasses through EnumMediaFiles. GetMediaFiles stores a TopCount on the container and awaits
 * EnumMediaFiles; the MediaCommonInformation overload then raises ReadFinally. Subclasses that
 * finish loading later can call SetDataLoaded instead, which raises the event only on a successful
 * end. The constructor subscribes to dataList changes so that photo album views keep their first
 * item double width. ClearAllData walks a fixed set of task/view pairs for a source and clears
 * each manager returned by MediaDataService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;

namespace CoreLib
{
    public abstract class MediaDataMgr: IMediaDataMgr
    {
        public bool GetDataDone;

        /// <summary>
        /// Stores topCount on the container before enumerating, where ClearThumbnails reads it
        /// back; 0 is the default.
        /// </summary>
        public virtual async Task<bool> GetMediaFiles(MediaItem mediaItem, int topCount = 0)
        {
            MediaDataContainer.FreeReourceing = false;
            while (MediaDataContainer.FreeReourceing == true)
            {
                await Task.Delay(100);
            }            
            MediaDataContainer.TopCount = topCount;
            bool bRes = false;
            
            bRes = await EnumMediaFiles(mediaItem); // primary call            
            
            return bRes;
        }

        /// <summary>
        /// Subclasses enumerate the given item into the container; the item is null when the
        /// MediaCommonInformation overload receives a null info.
        /// </summary>
        public abstract Task<bool> EnumMediaFiles(MediaItem mediaItem);

        /// <summary>
        /// The base version does no grouping and always reports success; subclasses override it to
        /// group the loaded data.
        /// </summary>
        public virtual async Task<bool> GroupMediaFiles(bool FirstGetAllData = true) //group
        {                       
            return true;
        }

        protected DataContainer mediaDataContainer = new DataContainer();

        /// <summary>
        /// The property is virtual, so an override may return a different container than the field,
        /// while GetMediaDataContainer and the SourceType setter always use the field directly.
        /// </summary>
        public virtual DataContainer MediaDataContainer { get => mediaDataContainer; set => mediaDataContainer = value; }
        public DataContainer GetMediaDataContainer()=> mediaDataContainer;

        public DataContainer AggregatesContainer { get; set; }
        public virtual ObservableVector GetDataVector()
        {
            return MediaDataContainer.dataList;
        }
        public virtual ObservableVector GetSemanticDataVector()
        {
            return MediaDataContainer.semanticDataList;
        }

        private MediaLibraryDef.Source_Type sourceType;
        public MediaLibraryDef.Source_Type SourceType { 
            get
            {
                return sourceType;
            }
            set
            {
                // The value is also copied onto the current container, so a container assigned
                // later does not receive it until SourceType is set again.
                sourceType = value;
                mediaDataContainer.SourceType = value;
            }
        }
        public MediaLibraryDef.eViewType ViewType { get; set; }
        public MediaLibraryDef.eTaskType TaskType { get; set; }
        public string errorString { get; set; }
        public MediaItem StorageFolder { get; set; }

        public int EnterID { get; set; }

        /// <summary>
        /// If a load is still in progress, it is cancelled before the container is cleared.
        /// </summary>
        public virtual void ClearData(bool ForceClear = true)
        {
            if (MediaDataContainer.IsLoading)
            {
                MediaDataContainer.CancelAddData();
            }
            MediaDataContainer.Clear();
            GC.Collect();
        }

        protected SortInformation curSortInfo = new SortInformation(eSortType.NO_SORT, string.Empty);
        

        /// <summary>
        /// Resets TopCount to 0 and enumerates the info's MediaStorageItem, or null when no info is
        /// given. It then raises ReadFinally with enterId -1 whether or not enumeration succeeded.
        /// </summary>
        public virtual async Task<bool> GetMediaFiles(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList=null)
        {
            MediaDataContainer.TopCount = 0;
            
            bool bRet = await EnumMediaFiles(mediaItemInfo == null ? null : mediaItemInfo.MediaStorageItem);  // primary call            
            
            OnReadFinally(-1);
            return bRet;
        }

        public event EventReadFinally ReadFinally;

        /// <summary>
        /// Listeners receive the source, task and view type, so one handler can tell which manager
        /// finished reading.
        /// </summary>
        public virtual void OnReadFinally(int enterId = -1)
        {
            if (ReadFinally != null)
            {                 
                ReadFinally(SourceType, TaskType, ViewType, enterId);
            }
        }

        /// <summary>
        /// The container is always marked loaded, but ReadFinally fires only when isLoaded and
        /// succeedEnd are both true; the non-short-circuit &amp; gives the same result as
        /// &amp;&amp; for these two bools.
        /// </summary>
        public virtual void SetDataLoaded(bool isLoaded, bool succeedEnd = true, int enterId = -1)
        {
            MediaDataContainer.SetDataLoaded();
            if (isLoaded & succeedEnd)
            {                
                OnReadFinally(enterId);
            }
           
        }

        private string sCount = "(0)";
        public string CountString
        {
            get
            {
                // Recomputed from dataList on every read, so a value set through the setter is
                // replaced on the next get; 12 items read as "(12)".
                sCount = "(" + MediaDataContainer.dataList.Count().ToString() + ")";
                return sCount;

            }
            set
            {
                sCount = value;
            }
        }     
        

        public MediaLibraryDef.eSearchType SearchType { get; set; }

        /// <summary>
        /// Runs on every change to dataList, but only acts in photo album view with a non-empty
        /// list. It resets each item spanning two columns to 1x1, then makes the first item span 2
        /// columns by 1 row. Every item is cast to BindableBase.
        /// </summary>
        void dataList_VectorChanged(Windows.Foundation.Collections.IObservableVector<object> sender, Windows.Foundation.Collections.IVectorChangedEventArgs @event)
        {
            if (ViewType == MediaLibraryDef.eViewType.TYPE_PHOTO_ALBUM_VIEW && sender.Count > 0)
            {
                foreach (CoreLib.Common.BindableBase item in sender.Where(Instance => (Instance as CoreLib.Common.BindableBase).UIColumnSpan == 2 && (Instance as CoreLib.Common.BindableBase).UIColumnSpan == 2))
                {
                    item.UIColumnSpan = 1;
                    item.UIRowSpan = 1;
                }
                (sender.First() as CoreLib.Common.BindableBase).UIColumnSpan = 2;
                (sender.First() as CoreLib.Common.BindableBase).UIRowSpan = 1;
            }
        }


        public MediaDataMgr()
        {
            // The handler is attached to the dataList of the container that exists at
            // construction, so replacing MediaDataContainer later does not move the subscription.
            MediaDataContainer.dataList.VectorChanged += new Windows.Foundation.Collections.VectorChangedEventHandler<object>(dataList_VectorChanged);
        }

        /// <summary>
        /// Walks dataList from the end down to index TopCount and nulls each Image, treating a
        /// TopCount below 1 as 9. With 20 items and TopCount 0, indices 19 through 9 are cleared
        /// and the first nine keep their images. The walk stops as soon as FreeReourceing reads
        /// false, and any exception ends it silently.
        /// </summary>
        private void ClearThumbnails()
        {           
            try
            {
                int i = MediaDataContainer.TopCount;
                if (i < 1)
                {
                    i = 9;
                }
                for (int index = MediaDataContainer.dataList.Count - 1; index >= i; index--)
                {
                    if (MediaDataContainer.FreeReourceing == false)
                    {
                        break;
                    }
                    (MediaDataContainer.dataList.ElementAt(index) as MediaCommonInformation).Image = null;
                }
            }
            catch
            {
            }
            GC.Collect();
        }

        public virtual async void FreeResource()
        {
            MediaDataContainer.FreeReourceing = true;
            MediaDataContainer.FreeReourceing = false;
        }

        public virtual void Refresh(bool bManually = false)
        {
            // Only flags the container for refresh; no data is reloaded here.
            MediaDataContainer.IsRefresh = true;
        }
        /// <summary>
        /// Builds 13 pairs covering image, music, video and the all-types folder view. It adds two
        /// document pairs for eHG_Media, or a TV pair for DLNA sources, and then clears each
        /// matching manager.
        /// </summary>
        public static void ClearAllData(MediaLibraryDef.Source_Type sourceType)
        {
            try
            {
                List<MediaViewType> clearList = new List<MediaViewType>();
                clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_IMAGE, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW));
                clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_IMAGE, MediaLibraryDef.eViewType.TYPE_GROUPBYDATE_VIEW));
                clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_IMAGE, MediaLibraryDef.eViewType.TYPE_DATEBYSUB_VIEW));
                clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_IMAGE, MediaLibraryDef.eViewType.TYPE_CALENDAR_VIEW));
                clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_IMAGE, MediaLibraryDef.eViewType.TYPE_CALENDAR_DAY_VIEW));

                clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_MUSIC, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW));
                clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_MUSIC, MediaLibraryDef.eViewType.TYPE_AUDIOARTIST_VIEW));
                clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_MUSIC, MediaLibraryDef.eViewType.TYPE_ARTIST_ALBUM_VIEW));
                clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_MUSIC, MediaLibraryDef.eViewType.TYPE_ARTIST_SONGS_VIEW));
                clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_MUSIC, MediaLibraryDef.eViewType.TYPE_AUDIOABLUM_VIEW));
                clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_MUSIC, MediaLibraryDef.eViewType.TYPE_ABLUMSONGS_VIEW));

                clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_VIDEO, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW));
                clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_ALL, MediaLibraryDef.eViewType.TYPE_FOLDER_VIEW));


                if (sourceType == MediaLibraryDef.Source_Type.eHG_Media)
                {
                    clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_DOC, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW));
                    clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_DOC, MediaLibraryDef.eViewType.TYPE_GROUPBYDATE_VIEW));
                }
                else if (MediaUtils.IsDlnaSource(sourceType)) { 
                    clearList.Add(new MediaViewType(MediaLibraryDef.eTaskType.TYPE_TV, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW));
                }


                foreach (MediaViewType item in clearList)
                {
                    // Each lookup goes through MediaDataService.GetMediaService, which also
                    // applies the default flags to the returned manager. A null manager makes
                    // ClearData throw, and the catch ends the remaining clears.
                    var iMediaManager = MediaDataService.GetMediaService(sourceType, item.tasktype, item.viewtype);
                    iMediaManager.ClearData();
                }


            }
            catch
            {
            }
        }
    }

}
