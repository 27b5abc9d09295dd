/*
 * Plain holder for the last playback status, the position in milliseconds and a gapless playback
 * flag. Each property reads or writes its field directly, with no checks and no notification.
 */
using CoreLib;
using Windows.Foundation.Metadata;

namespace CoreLib
{
    public class PlayingStatus
    {
        private PlaybackStatus lastPlaybackStatus;
        private double curTimeByMS;
        private bool enableGaplessPlayback;

        public bool EnableGaplessPlayback
        {
            get { return this.enableGaplessPlayback; }
            set { this.enableGaplessPlayback = value; }
        }

        public PlaybackStatus LastPlaybackStatus
        {
            get { return this.lastPlaybackStatus; }
            set { this.lastPlaybackStatus = value; }
        }

        public double CurTimeByMS
        {
            get { return this.curTimeByMS; }
            set { this.curTimeByMS = value; }
        }
    }
}
