/*
 * Photo data for the album view, whose semantic list is kept apart from its data list. A manual
 * refresh marks every photo cache dirty instead of setting bIsDirty.
 */
using Gallaria.DLNAWinRT;
using Windows.Foundation;
using Windows.UI.Xaml;

namespace CoreLib
{
    public class DlnaPhotoTagAlbum : DlnaPhoto
    {
        private static DlnaPhotoTagAlbum tag;
        public static DlnaPhotoTagAlbum Tag
        {
            get
            {
                if (tag == null)
                {
                    tag = new DlnaPhotoTagAlbum();
                }
                return tag;
            }
        }

        public DlnaPhotoTagAlbum()
        {
            base.ViewType = MediaLibraryDef.eViewType.TYPE_PHOTO_ALBUM_VIEW;
            // This overrides the true value set by the DlnaPhoto constructor, which runs first.
            MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = false;
        }

        public override void Refresh(bool bManually = false)
        {
            // Passing false stops the base from setting bIsDirty, so only the container refresh
            // flags apply.
            base.Refresh(false);

            if (bManually == true)
            {
                DlnaPhotoCacheList.TheOnly.SetDatacacheIsDirty();
            }
        }

        public override ObservableVector GetSemanticDataVector()
        {
            return MediaDataContainer.semanticDataList;
        }
    }
}
