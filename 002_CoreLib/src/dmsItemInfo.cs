/*
 * Holds display fields for one DMS item: a type tag and plain string properties, each backed by a
 * field with no validation or change notification.
 */
using Gallaria.DLNAWinRT;

namespace CoreLib
{
    class dmsItemInfo
    {
        /// <summary>
        /// Kinds used by ItemType; a new instance starts as Image_type.
        /// </summary>
        public enum eItemType
        {
            Image_type,
            Music_type,
            Video_type
        };

        private bool _bFolder = false;
        private eItemType _eItemType = eItemType.Image_type;
        /// <summary>
        /// Every string field starts null, so readers must handle values that were never set.
        /// </summary>
        private string _sPath = null;
        private string _sThumbPath = null;
        private string _sName = null;
        private string _sDuration = null;
        private string _sArtist = null;
        private string _sAlbum = null;
        private string _sTitle = null;
        private string _sDescription = null;

        /// <summary>
        /// IsFile reads and writes _bFolder, which starts false, so a new item reports false until
        /// it is set.
        /// </summary>
        public bool IsFile
        {
            get { return _bFolder; }
            set { _bFolder = value; }
        }
        public eItemType ItemType
        {
            get { return _eItemType; }
            set { _eItemType = value; }
        }
        public string Path
        {
            get { return _sPath; }
            set { _sPath = value; }
        }
        public string ThumbPath
        {
            get { return _sThumbPath; }
            set { _sThumbPath = value; }
        }
        public string Name
        {
            get { return _sName; }
            set { _sName = value; }
        }
        public string Duration
        {
            get { return _sDuration; }
            set { _sDuration = value; }
        }
        public string Artist
        {
            get { return _sArtist; }
            set { _sArtist = value; }
        }
        public string Album
        {
            get { return _sAlbum; }
            set { _sAlbum = value; }
        }
        public string Title
        {
            get { return _sTitle; }
            set { _sTitle = value; }
        }
        public string Description
        {
            get { return _sDescription; }
            set { _sDescription = value; }
        }
    }
}
