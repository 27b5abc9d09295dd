using System;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// Media source change event args
    /// </summary>
    public sealed class SourceChangeRequestedEventArgs
    {
        /// <summary>
        /// Internal so only this library raises the event; values are stored as given, with no null
        /// checks.
        /// </summary>
        internal SourceChangeRequestedEventArgs(Uri uri, IDlnaMediaItemRT item, string contentType)
        {
            this._URI = uri;
            this._MediaItem = item;
            this._ContentType = contentType;
        }

        private Uri _URI;
        private IDlnaMediaItemRT _MediaItem;
        private string _ContentType;

        /// <summary>
        /// Stream Uri
        /// </summary>
        public Uri URI { get { return _URI; } }
        
        /// <summary>
        /// Item metadata
        /// </summary>
        public IDlnaMediaItemRT MediaItem { get { return _MediaItem; } }

        /// <summary>
        /// Content type
        /// </summary>
        public string ContentType { get { return _ContentType; } }
    }
}
