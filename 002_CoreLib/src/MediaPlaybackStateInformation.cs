/*
 * Stores the current playback status of one item: a failure flag, a hash string, position and
 * duration as text, and buffer and playback progress values. Every property is a plain
 * pass-through accessor with no validation or change notification. Defaults are false, empty
 * strings and 0.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace CoreLib
{
    public class MediaPlaybackStateInformation
    {
        private bool _IsPlaybackFailed = false;
        private string _HashVal = "";
        private string _CurPosition = "";
        private string _CurDuration = "";
        private double _BufferProgress = 0;
        private double _PlaybackProgress = 0;

        #region public operation
        public bool IsPlaybackFailed
        {
            get
            {
                return _IsPlaybackFailed;
            }
            set
            {
                _IsPlaybackFailed = value;
            }
        }

        public string HashVal
        {
            get
            {
                return _HashVal;
            }
            set
            {
                _HashVal = value;
            }
        }

        public string CurPosition
        {
            get
            {
                return _CurPosition;
            }
            set
            {
                _CurPosition = value;
            }
        }

        public string CurDuration
        {
            get
            {
                return _CurDuration;
            }
            set
            {
                _CurDuration = value;
            }
        }

        /// <summary>
        /// No range is enforced; whatever scale the caller uses, such as 0 to 1 or 0 to 100, is
        /// stored as given.
        /// </summary>
        public double BufferProgress
        {
            get
            {
                return _BufferProgress;
            }
            set
            {
                _BufferProgress = value;
            }
        }

        public double PlaybackProgress
        {
            get
            {
                return _PlaybackProgress;
            }
            set
            {
                _PlaybackProgress = value;
            }
        }
        #endregion

    }
}
