/*
 * Represents a media item from a DLNA source; the constructor marks it as Dlna_Media.
 */
using AppResouceLibrary;
using Gallaria.DLNAWinRT;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace CoreLib
{
    public class DlnaMediaItem : MediaItem
    {
        public DlnaMediaItem()
            : base()
        {
            SourceType = MediaLibraryDef.Source_Type.Dlna_Media;
        }

        public IDlnaMediaItemRT DlnaStorageFolder
        {
            get { return _dlnaStorageFolder; }
            set
            {
                _dlnaStorageFolder = value;
            }
        }


        /// <summary>
        /// Prefers the title of the attached DLNA item and stores it in folderName, so a later call
        /// with no item attached still returns the last title.
        /// </summary>
        public override string GetFolderName()
        {
            if (null != _dlnaStorageFolder)
            {
                folderName = _dlnaStorageFolder.GetMediaItemBasicProperties().Title;
            }

            return folderName;
        }

        public DlnaEngine DlnaDev
        {
            get;
            set;
        }

        private IDlnaMediaItemRT _dlnaStorageFolder;
    }
}
