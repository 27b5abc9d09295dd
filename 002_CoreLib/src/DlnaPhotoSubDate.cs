/*
 * Photo data for the by-sub-date view, created on first access to Tag and reused after that; it
 * keeps DlnaPhoto's refresh, item filter and shared-source list.
 */
using Gallaria.DLNAWinRT;
using Windows.Foundation;
using Windows.UI.Xaml;

namespace CoreLib
{
    public class DlnaPhotoSubDate : DlnaPhoto
    {
        private static DlnaPhotoSubDate tag;
        public static DlnaPhotoSubDate Tag
        {
            get
            {
                if (tag == null)
                {
                    tag = new DlnaPhotoSubDate();
                }
                return tag;
            }
        }

        public DlnaPhotoSubDate()
        {
            base.ViewType = MediaLibraryDef.eViewType.TYPE_DATEBYSUB_VIEW;
        }

    }
}
