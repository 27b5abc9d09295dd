/*
 * Singleton slideshow controller built on PlaybackMgr. Play, Pause and Stop each call the base
 * method first, then start or cancel the shared photo timer and push the new status to IPlayView
 * when a view is attached. When the current queue is an image queue and no music is playing, the
 * media controls are refreshed as well. The slide interval is an explicit value when positive and
 * otherwise comes from settings. Next, Previous and Rotate do nothing here.
 */
using AppResouceLibrary;
using CoreLib;
using CoreLib.Common;

namespace CoreLib
{
    public class PhotoPlaybackMgr : PlaybackMgr
    {
        /// <summary>
        /// Created once, eagerly; with the constructor protected, callers reach it through TheOnly.
        /// </summary>
        private static readonly PhotoPlaybackMgr _theOneandOnly = new PhotoPlaybackMgr();
        /// <summary>
        /// Zero or below means no override, so the getter falls back to the settings interval.
        /// </summary>
        private int _slideshowTime = 0;
        /// <summary>
        /// Consumed once by Play, which replays the view and clears it.
        /// </summary>
        public bool Refresh = false;

        public static PhotoPlaybackMgr TheOnly
        {
            get { return _theOneandOnly; }
        }

        //// protected constructor (singleton)
        protected PhotoPlaybackMgr()
        {
        }

        public int slideshowTime
        {
            get
            {
                if (_slideshowTime > 0)
                {
                    return _slideshowTime;
                }

                // Settings index 3 gives (3 + 2) * 1000 = 5000 ms; index 0 gives 2000 ms.
                return (SettingConfigure.SettingConf.SlideShowIntervalIndex + 2) * 1000;
            }

            set
            {
                if (_slideshowTime != value)
                {
                    _slideshowTime = value;

                    // Goes through the getter, so assigning 0 retimes the running timer to the
                    // settings interval.
                    if (PlayqueueMgr.NoMusicQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue)
                    {
                        TimelineUpdateMgr.PhotoTimer.UpdatePeriodTimer(this.slideshowTime);
                    }
                }
            }
        }

        public override void DoPeriodicWork()
        {
            if (IPlayView != null)
            {
                // Any continuous play on the photo timer is cancelled before the base work runs.
                TimelineUpdateMgr.PhotoTimer.CancelContinuousPlay();
                base.DoPeriodicWork();
            }
        }

        public override void Play()
        {
            EventLogger.FunctionLog("PhotoPlaybackMgr", "Play", true);

            base.Play();

            // The timer is not started while the current image is still loading, though the status
            // below still becomes PLAYING.
            if (IPlayView != null && !IPlayView.IsLoadingCurrentImage())
            {
                if (Refresh)
                {
                    IPlayView.Play();
                    Refresh = false;
                }

                TimelineUpdateMgr.PhotoTimer.CreatePeriodicTimer(this.slideshowTime);
            }

            if (IPlayView != null)
            {
                IPlayView.UpdateMediaStatus(PlaybackStatus.PLAYING, true);

                if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue && !PlayqueueMgr.IsMusicPlaying())
                {
                    PlayqueueMgr.NowPlayQueue.UpdateMediaControl();
                }
            }

            EventLogger.FunctionLog("PhotoPlaybackMgr", "Play", false);
        }

        public override void Stop()
        {
            EventLogger.FunctionLog("PhotoPlaybackMgr", "Stop", true);

            base.Stop();

            TimelineUpdateMgr.PhotoTimer.CancelContinuousPlay();
            InfoForChangeRenderer.EnableGaplessPlayback = false;

            if (IPlayView != null)
            {
                IPlayView.UpdateMediaStatus(PlaybackStatus.STOPPED, true);
            }

            EventLogger.FunctionLog("PhotoPlaybackMgr", "Stop", false);
        }

        public override void Pause(bool bRefresh = false)
        {
            EventLogger.FunctionLog("PhotoPlaybackMgr", "Pause", true);

            // bRefresh is not passed on; this method handles it by calling IPlayView.Play.
            base.Pause(false);

            TimelineUpdateMgr.PhotoTimer.CancelContinuousPlay();

            if (IPlayView != null)
            {
                if (bRefresh)
                {
                    IPlayView.Play();
                }

                IPlayView.UpdateMediaStatus(PlaybackStatus.PAUSE, true);

                if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue && !PlayqueueMgr.IsMusicPlaying())
                {
                    PlayqueueMgr.NowPlayQueue.UpdateMediaControl();
                }
            }

            EventLogger.FunctionLog("PhotoPlaybackMgr", "Pause", false);
        }

        public override void Next()
        {
        }

        public override void Previous()
        {
        }

        public override void Rotate(bool bClockwise)
        {
        }
    }
}
