/*
 * Defines the contract for a media data manager. It exposes the folder being browsed, containers
 * for aggregate and media data, and the current source, task, view and search settings. It loads,
 * groups, refreshes and clears media files, with loading and grouping done asynchronously.
 * Completion is signalled through the ReadFinally event, whose handlers receive the source type,
 * task type, view type and enter ID and return a bool.
 */
using System.Threading.Tasks;

namespace CoreLib
{
    public delegate void EventDataRequestComplete(bool result);
    public delegate bool EventReadFinally(MediaLibraryDef.Source_Type sourceType, MediaLibraryDef.eTaskType taskType, MediaLibraryDef.eViewType curViewType, int enterId);

    public interface IMediaDataMgr
    {
        MediaItem StorageFolder { get; set; }
        DataContainer AggregatesContainer { get; set; }
        DataContainer MediaDataContainer { get; set; }
        string errorString { get; set; }
        MediaLibraryDef.Source_Type SourceType { get; set; }
        MediaLibraryDef.eTaskType TaskType { get; set; }
        string CountString { get; set; }
        MediaLibraryDef.eViewType ViewType { get; set; }
        MediaLibraryDef.eSearchType SearchType { get; set; }
        int EnterID { get; set; }

        Task<bool> GetMediaFiles(MediaItem mediaItem, int topCount = 0);
        Task<bool> GetMediaFiles(MediaCommonInformation DateStorageFolder, ObservableVector subDateImageList = null);
        void FreeResource();
        void ClearData(bool ForceClear = true);
        void Refresh(bool bManually = false);
        Task<bool> GroupMediaFiles(bool FirstGetAllData = true);
        ObservableVector GetDataVector();
        ObservableVector GetSemanticDataVector();
        event EventReadFinally ReadFinally;
    }
}
