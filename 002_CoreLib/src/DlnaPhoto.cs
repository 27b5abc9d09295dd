/*
 * Photo media data with one shared instance, on which the date and album photo views build. Its
 * data list doubles as the semantic list. It rejects items added to the media view while the
 * current frame shows another page.
 */
using Gallaria.DLNAWinRT;
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml;

namespace CoreLib
{
    public class DlnaPhoto : DlnaData
    {
        public DlnaPhoto()
        {
            MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = true;
            TaskType = MediaLibraryDef.eTaskType.TYPE_IMAGE;
        }

        private static readonly DlnaPhoto _theOneandOnly = new DlnaPhoto();

        public static DlnaPhoto TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }

        public override void Refresh(bool bManually = false)
        {
            // Flags both this task type's service with no view and this object's own container, so
            // that both reload.
            DlnaSingleFactory.GetMediaService(TaskType, MediaLibraryDef.eViewType.TYPE_NO).MediaDataContainer.IsRefresh = true;
            MediaDataContainer.IsRefresh = true;

            // Only a manual refresh marks the data dirty.
            if (bManually == true)
            {
                bIsDirty = true;
            }
        }

        public override ObservableVector GetSemanticDataVector()
        {
            return MediaDataContainer.dataList;
        }

        public override async Task<bool> AddOneItemToContainer(DlnaEngine dlnaDev, int getEnterID, IDlnaMediaItemRT dlnaitem)
        {
            // For the media view, items are dropped when the current frame shows a different page,
            // and the method returns false without adding anything.
            if (ViewType == MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW
                && StatesMgr.TheOnly.CurPage.Frame.SourcePageType.FullName != "AirGet.PhotosPage")
            {
                return false;
            }
            return await base.AddOneItemToContainer(dlnaDev, getEnterID, dlnaitem);
        }
    }
}
