/*
 * Controls playback on a remote DLNA renderer through one shared instance: commands go out through
 * DmrDmcMgr.SharedInstance, and renderer status events come back into
 * m_curDMRConnectionRT_EventFired, which maps them onto
 * PlayqueueMgr.NowPlayQueue.CurPlaybackStatus. Most commands record their outcome with
 * updateMediaStatus and then call handlePeriodicTimer, which starts or stops a single
 * DispatcherTimer based on that status. Each tick either polls the renderer position for music and
 * video, or advances an image slideshow by calling StartPlay again. When the renderer is switched,
 * StopAndChangeToNewDmr stores the position and status in InfoForChangeRenderer, and
 * StartPlayWithoutStatusChanging reads them once and then clears the flag.
 */
using System;
using System.Linq;
using System.Text;
using Windows.UI.Xaml;
using System.Threading.Tasks;
using Windows.UI.Xaml.Controls;
using System.Runtime.InteropServices.WindowsRuntime;

namespace CoreLib
{
    using static MediaLibraryDef;
    using Gallaria.DLNAWinRT;

    public class DmcPlaybackMgr : PlaybackMgr
    {
        /// <summary>
        /// Timer period in milliseconds for position polling. It is also the unit for the slideshow
        /// interval and the position value that the music filter in UpdateTimeLineTimer skips.
        /// </summary>
        private const int INTERVAL_TIMELINE_UPDATE = 1000;

        #region private members
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// True between StartPeriodicTimer and StopPeriodicTimer. For an image queue, the status
        /// handler reads it to decide whether a renderer PLAYING event means PLAYING or PAUSE.
        /// </summary>
        public bool running_timeLineUpdateTimer = false;
        /// <summary>
        /// Blocks overlapping position polls: a tick that arrives while an earlier tick is still
        /// awaiting the renderer returns at once.
        /// </summary>
        private bool bGettingPos = false;
        public bool ShouldCalculateForAppbar = false;
        /// <summary>
        /// Armed again by every StartPeriodicTimer call. It lets UpdateTimeLineTimer drop one music
        /// position reading equal to INTERVAL_TIMELINE_UPDATE.
        /// </summary>
        private bool enableFilte = true;
        #endregion

        public static DmcPlaybackMgr TheOnly
        {
            get
            {
                return theOnly;
            }
        }

        /// <summary>
        /// Created during static initialization, so the constructor registers the renderer event
        /// handler only once for the process.
        /// </summary>
        private static readonly DmcPlaybackMgr theOnly = new DmcPlaybackMgr();

        protected DmcPlaybackMgr()
        {
            DmrDmcMgr.SharedInstance.initDmrEvent(new RoutedEventHandler(m_curDMRConnectionRT_EventFired), false);
        }

        /// <summary>
        /// The sender is the renderer status value itself, not the object that raised the event.
        /// Any sender of another type is ignored, and the view is not refreshed.
        /// </summary>
        private void m_curDMRConnectionRT_EventFired(object sender, RoutedEventArgs e)
        {
            Type t = sender.GetType();

            if (t.Equals(typeof(EnRendererConnectionStatusRT)))
            {
                switch ((EnRendererConnectionStatusRT)sender)
                {
                    case EnRendererConnectionStatusRT.PAUSED_PLAYBACK:
                        {
                            PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.PAUSE;
                            break;
                        }
                    case EnRendererConnectionStatusRT.PLAYING:
                        {
                            // For an image queue, a renderer PLAYING state becomes PLAYING only
                            // while the slideshow timer runs. Otherwise it is shown as PAUSE.
                            if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == ePlayQueueType.Image_Queue)
                            {
                                // slideshow
                                if (running_timeLineUpdateTimer)
                                {
                                    PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.PLAYING;
                                }
                                else
                                {
                                    PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.PAUSE;
                                }
                            }
                            else if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == ePlayQueueType.Video_Queue)
                            {
                                // play video
                                PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.PLAYING;
                            }
                            else
                            {
                                // play music
                                PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.PLAYING;
                            }
                            break;
                        }
                    case EnRendererConnectionStatusRT.TRANSITIONING:
                        {
                            PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.TRASPORTING;
                            break;
                        }
                    case EnRendererConnectionStatusRT.STOPPED:
                        {
                            PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.STOPPED;
                            break;
                        }
                    case EnRendererConnectionStatusRT.NO_MEDIA_PRESENT:
                    case EnRendererConnectionStatusRT.CUSTOM:
                    case EnRendererConnectionStatusRT.UNKNOWN:
                        {
                            PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.UNKNOWN;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }


                // The view update is queued on the UI dispatcher and not awaited, so the handler
                // returns before the view has changed. The queued code reads the status again when
                // it runs.
                UIWraper.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    if (IPlayView != null)
                    {
                        IPlayView.UpdateMediaStatus(PlayqueueMgr.NowPlayQueue.CurPlaybackStatus, true);
                    }
                });
            }
        }

        /// <summary>
        /// Polls every 100 ms until the queue has at least one item. There is no timeout, so the
        /// wait never ends if the queue stays empty.
        /// </summary>
        public override async Task WaitPlayQueueHasItems()
        {
            while (PlayqueueMgr.NowPlayQueue.CurPlayQueue.Count <= 0)
                await Task.Delay(100);
        }

        /// <summary>
        /// Sets the shared status and notifies the view on the caller's thread. Callers follow it
        /// with handlePeriodicTimer so the timer matches the new status.
        /// </summary>
        private void updateMediaStatus(PlaybackStatus status)
        {
            PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = status;
            if (IPlayView != null)
                IPlayView.UpdateMediaStatus(status, true);
        }

        private int INTERVAL_IMAGE_SLIDESHOW
        {
            get
            {
                // Index plus 5, in seconds, as milliseconds: index 0 gives (0+2+3)*1000 = 5000 ms,
                // and index 3 gives 8000 ms.
                return (SettingConfigure.SettingConf.SlideShowIntervalIndex + 2 + 3) * INTERVAL_TIMELINE_UPDATE;
            }
        }

        /// <summary>
        /// PLAYING restarts the timer with the slideshow or position interval. STOPPED, PAUSE and
        /// ERRORHAPPEND stop it. TRASPORTING and any other status leave the timer as it is.
        /// </summary>
        private void handlePeriodicTimer()
        {
            switch (PlayqueueMgr.NowPlayQueue.CurPlaybackStatus)
            {
                case PlaybackStatus.PLAYING:
                    if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == ePlayQueueType.Image_Queue)
                    {
                        DmcPlaybackMgr.TheOnly.StartPeriodicTimer(INTERVAL_IMAGE_SLIDESHOW);
                    }
                    else
                    {
                        DmcPlaybackMgr.TheOnly.StartPeriodicTimer(INTERVAL_TIMELINE_UPDATE);
                    }

                    break;
                case PlaybackStatus.STOPPED:
                case PlaybackStatus.PAUSE:
                case PlaybackStatus.ERRORHAPPEND:
                    DmcPlaybackMgr.TheOnly.StopPeriodicTimer();
                    break;
                case PlaybackStatus.TRASPORTING:
                    break;
                default:
                    break;
            }
        }

        //MediaItem Operation
        public override async void StartPlay()
        {
            // For music, the lyric display is reset before the new item is sent to the renderer.
            if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == ePlayQueueType.Music_Queue)
            {
                if (PlaybackMgr.GetPlaybackMgr().IPlayView != null)
                    PlaybackMgr.GetPlaybackMgr().IPlayView.ResetMusicLyric();
            }

            bool enableChangeStatus = true;

            if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == ePlayQueueType.Image_Queue)
            {
                // A paused or stopped slideshow that loads its next image should not be forced
                // back to PLAYING. StartPlayWithoutStatusChanging only honours this flag for image
                // queues.
                if (PlayqueueMgr.NowPlayQueue.CurPlaybackStatus == PlaybackStatus.PAUSE || PlayqueueMgr.NowPlayQueue.CurPlaybackStatus == PlaybackStatus.STOPPED)
                {
                    enableChangeStatus = false;
                }
            }

            // A renderer switch made while playing overrides the check above, so the slideshow
            // keeps running on the new device.
            if (InfoForChangeRenderer.EnableGaplessPlayback && InfoForChangeRenderer.LastPlaybackStatus == PlaybackStatus.PLAYING)
            {
                enableChangeStatus = true;
            }

            StartPlayWithoutStatusChanging(enableChangeStatus);
        }

        public async void StartPlayWithoutStatusChanging(bool enableChangeStatus = true)
        {
            // A resume after a renderer switch starts at the saved position. Otherwise playback
            // starts at 0 and the shared clock is reset to 0.
            int startTimeForPlay = InfoForChangeRenderer.EnableGaplessPlayback ? ((int)InfoForChangeRenderer.CurTimeByMS) : 0;

            if (!InfoForChangeRenderer.EnableGaplessPlayback)
            {
                PlayqueueMgr.NowPlayQueue.CurTimebyMillonSeconds = 0;
            }

            bool played = await DmrDmcMgr.SharedInstance.RPPlay(PlayqueueMgr.NowPlayQueue.CurPlayingItem, startTimeForPlay);
            // The duration is refreshed whether or not the play call succeeded. It is 0 for images
            // and for items that are not files.
            PlayqueueMgr.NowPlayQueue.CurItemDurbyMillionSeconds = getCurItemTicks();

            if (played)
            {
                PlayingItemRepresentationMgr.TheOnly.PlayingItemChanged();

                // A switched image queue gets back the status it had before the switch, which may
                // be PAUSE. Music and video always become PLAYING on success.
                if (InfoForChangeRenderer.EnableGaplessPlayback && PlayqueueMgr.NowPlayQueue.CurPlayQueueType == ePlayQueueType.Image_Queue)
                {
                    updateMediaStatus(InfoForChangeRenderer.LastPlaybackStatus);
                }
                else if (enableChangeStatus || PlayqueueMgr.NowPlayQueue.CurPlayQueueType != ePlayQueueType.Image_Queue)
                {
                    updateMediaStatus(PlaybackStatus.PLAYING);
                }
            }
            else
            {
                //Check whether it is busy.
                if (await DmrDmcMgr.SharedInstance.GetTransportState() == EnRendererConnectionStatusRT.PLAYING && PlayqueueMgr.NowPlayQueue.CurPlayQueueType != ePlayQueueType.Image_Queue)
                {
                    updateMediaStatus(PlaybackStatus.PLAYING);
                }
                else
                {
                    updateMediaStatus(PlaybackStatus.ERRORHAPPEND);                  
                }
            }

            if (PlayqueueMgr.NowPlayQueue.CurPlayingItem != null)
            {
                PlayqueueMgr.NowPlayQueue.CurPlayingItem.PlaybackBackgroundVisibility = Visibility.Visible;
            }
            // Runs after the status is settled, so the timer interval comes from the final status:
            // slideshow interval for images, 1000 ms otherwise.
            handlePeriodicTimer();

            // Clearing the flag makes a saved resume apply to one start only.
            if (InfoForChangeRenderer.EnableGaplessPlayback)
                InfoForChangeRenderer.EnableGaplessPlayback = false;
        }

        public override async void Play()
        {
            // Only a paused item is resumed in place, using RPPlay with no item. Any other status
            // reloads the current item from the start through StartPlay.
            if (PlayqueueMgr.NowPlayQueue.CurPlaybackStatus == PlaybackStatus.PAUSE)
            {
                if (await DmrDmcMgr.SharedInstance.RPPlay() == true)
                {
                    updateMediaStatus(PlaybackStatus.PLAYING);
                }
                else
                {
                    updateMediaStatus(PlaybackStatus.ERRORHAPPEND);
                }
            }
            else
            {
                StartPlay();
            }

            // StartPlay is async void and is not awaited, so on that branch this call can see the
            // status from before the play request finishes. StartPlay calls handlePeriodicTimer
            // again when it completes.
            handlePeriodicTimer();
        }

        public override async void Pause(bool bRefresh = false)
        {
            // The status changes only when the renderer accepts the pause. If it refuses,
            // handlePeriodicTimer sees the old status, such as PLAYING, and restarts the timer.
            if (await DmrDmcMgr.SharedInstance.RPPause() == true)
            {
                updateMediaStatus(PlaybackStatus.PAUSE);
            }

            handlePeriodicTimer();
        }

        public override async void Stop()
        {
            // Stops without choosing a new device. The task is not awaited, so Stop returns before
            // the renderer answers.
            StopAndChangeToNewDmr();
        }

        public override void Next()
        {
            PlayqueueMgr.NowPlayQueue.NextMedia_Handle(true, true, false);
        }

        public override void Previous()
        {
            // The previous item's index comes from GetNextPlayID(false), and the item is then
            // reloaded from the start.
            PlayqueueMgr.NowPlayQueue.PlayingItemId = PlayqueueMgr.NowPlayQueue.GetNextPlayID(false);
            StartPlay();
        }

        public void setMuteState(bool bState)
        {
            DmrDmcMgr.SharedInstance.RPSetMute(bState);
        }

        public void setVolume(double dVal)
        {
            // The volume is truncated to an int, so 42.9 is sent as 42.
            DmrDmcMgr.SharedInstance.RPSetVolume((int)dVal);
        }

        public override async Task StopAndChangeToNewDmr(DeviceInformation newDev = null)
        {
            // The status is captured before stopping because the stop sets it to STOPPED. It is
            // needed below to decide whether the new renderer should resume.
            PlaybackStatus statusBeforeChange = PlayqueueMgr.NowPlayQueue.CurPlaybackStatus;
            if (await DmrDmcMgr.SharedInstance.RPStop() == true)
            {
                updateMediaStatus(PlaybackStatus.STOPPED);
            }

            PlayingItemRepresentationMgr.TheOnly.ClearPlayingItemRepresentation();

            // If RPStop failed, the status is unchanged and the timer may keep running.
            handlePeriodicTimer();           

            if (newDev != null)
            {
                PlayqueueMgr p = PlayqueueMgr.NowPlayQueue;

                // Switching to local media moves playback to DMP_Play. For a music queue, the
                // repeat and random modes are copied to MusicVideoPlaybackMgr so the local player
                // continues with the same modes.
                if (newDev.SourceDevice_Type == MediaLibraryDef.Source_Type.Local_Media)
                {
                    p.PlayType = ePlayType.DMP_Play;

                    if (p.CurPlayQueueType == ePlayQueueType.Music_Queue)
                    {
                        MusicVideoPlaybackMgr.TheOnly.MusicRepeatMode = DmcPlaybackMgr.TheOnly.MusicRepeatMode;
                        MusicVideoPlaybackMgr.TheOnly.VideoRepeatMode = DmcPlaybackMgr.TheOnly.VideoRepeatMode;
                        MusicVideoPlaybackMgr.TheOnly.RandomMode = DmcPlaybackMgr.TheOnly.RandomMode;
                    }
                }
                   
                DmrDmcMgr.ChangecurDMR(newDev);


                // If playback was active, the status and position are saved on the manager that
                // GetPlaybackMgr returns after the switch. The next StartPlayWithoutStatusChanging
                // uses them to resume.
                if (statusBeforeChange != PlaybackStatus.STOPPED)
                {
                    IPlaybackMgr pm = PlaybackMgr.GetPlaybackMgr();
                    pm.InfoForChangeRenderer.EnableGaplessPlayback = true;
                    pm.InfoForChangeRenderer.LastPlaybackStatus = statusBeforeChange;
                    pm.InfoForChangeRenderer.CurTimeByMS = PlayqueueMgr.NowPlayQueue.CurTimebyMillonSeconds;
                }
            }
        }

        /// <summary>
        /// Returns the current item's duration in milliseconds. TimeSpan ticks are 100 ns, so
        /// dividing by 10000 turns 3 min 30 s (2,100,000,000 ticks) into 210,000 ms. Returns 0 for
        /// no item, non-file items, images, or an item of neither media class.
        /// </summary>
        public double getCurItemTicks()
        {
            MediaCommonInformation mediaInfo = PlayqueueMgr.NowPlayQueue.CurPlayingItem;

            if (mediaInfo != null)
            {
                if (mediaInfo.ItemType == MediaCommonInformation.eItemType.Video_type
                    || mediaInfo.ItemType == MediaCommonInformation.eItemType.Music_type)
                {
                    if (!mediaInfo.IsFile)
                    {
                        return 0;
                    }
                    else
                    {
                        VideoInformation mediaVInfo = mediaInfo as VideoInformation;
                        AudioInformation mediaAudioInfo = mediaInfo as AudioInformation;
                        if (mediaVInfo != null)
                        {
                            return mediaVInfo.Duration.Ticks / 10000;
                        }
                        if (mediaAudioInfo != null)
                        {
                            return mediaAudioInfo.Duration.Ticks / 10000;
                        }

                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Video durations use TimeSpan text cut to 8 characters, so "01:02:03.5000000" becomes
        /// "01:02:03". Music durations are built from hours, minutes and seconds by
        /// Utils.FormatMusicTimeString. Any other case returns an empty string.
        /// </summary>
        public string getCurMediaItemDuration()
        {
            MediaCommonInformation mediaInfo = PlayqueueMgr.NowPlayQueue.CurPlayingItem;

            if (mediaInfo != null)
            {
                if (mediaInfo.ItemType == MediaCommonInformation.eItemType.Video_type)
                {
                    if (!mediaInfo.IsFile)
                    {
                        return "";
                    }
                    else
                    {
                        VideoInformation mediaVInfo = (VideoInformation)mediaInfo;
                        if (mediaVInfo != null)
                        {
                            if (mediaVInfo.Duration.ToString().Length > 8)
                                return mediaVInfo.Duration.ToString().Substring(0, 8);
                            else
                                return mediaVInfo.Duration.ToString();

                        }

                        return "";
                    }
                }
                else if (mediaInfo.ItemType == MediaCommonInformation.eItemType.Music_type)
                {
                    if (!mediaInfo.IsFile)
                    {
                        return "";
                    }
                    else
                    {
                        AudioInformation mediaMInfo = (AudioInformation)mediaInfo;

                        if (mediaMInfo != null)
                        {
                            return CoreLib.Utils.FormatMusicTimeString(mediaMInfo.Duration.Hours, mediaMInfo.Duration.Minutes, mediaMInfo.Duration.Seconds, false);
                        }
                        return "";
                    }
                }
                else
                    return "";
            }
            return string.Empty;
        }

        public void StartPeriodicTimer(int periodduration)
        {
            // The timer is created and the Tick handler is attached only once, so repeated starts
            // do not attach the handler twice. Later calls only change the interval and restart
            // the timer.
            if (dispatcherTimer == null)
            {
                dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += UpdateTimeLineTimer;
            }

            // The argument is in milliseconds. This TimeSpan constructor takes days, hours,
            // minutes, seconds and milliseconds.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, periodduration);

            dispatcherTimer.Start();

            running_timeLineUpdateTimer = true;
            enableFilte = true;
        }

        public void StopPeriodicTimer()
        {
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
                // The running flag is cleared only if a timer exists. Before the first start it is
                // already false.
                running_timeLineUpdateTimer = false;
            }
        }

        /// <summary>
        /// Handles each timer tick. Music and video update the position, while an image queue moves
        /// to the next picture. The view or the appbar event is then notified in both cases.
        /// </summary>
        private async void UpdateTimeLineTimer(object sender, object e)
        {
            if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType != ePlayQueueType.Image_Queue)
            {
                int ret = 0;

                if (bGettingPos)
                {
                    return;
                }

                bGettingPos = true;

                try
                {
                    await CheckDMCStates();

                    ret = await DmrDmcMgr.SharedInstance.GetPostionInfo();
                }
                catch
                {
                    bGettingPos = false;
                    return;
                }

                bGettingPos = false;

                // MaxTimeByMillonSeconds only ever grows within an item. CheckDMCStates sets it
                // back to 0.
                if (PlayqueueMgr.NowPlayQueue.MaxTimeByMillonSeconds < ret)
                {
                    PlayqueueMgr.NowPlayQueue.MaxTimeByMillonSeconds = ret;
                }

                // Once after each timer start, a music position reading of exactly 1000 ms is not
                // stored, and the filter is then turned off.
                if (ret == INTERVAL_TIMELINE_UPDATE && enableFilte && PlayqueueMgr.NowPlayQueue.CurPlayQueueType == ePlayQueueType.Music_Queue)
                {
                    enableFilte = false;
                }
                else
                {
                    PlayqueueMgr.NowPlayQueue.CurTimebyMillonSeconds = ret;
                }
            }
            else
            {
                // The slideshow wraps around: with 3 items, index 2 goes back to 0, and any lower
                // index moves up by one.
                if (PlayqueueMgr.NowPlayQueue.PlayingItemId < PlayqueueMgr.NowPlayQueue.CurPlayQueue.Count - 1)
                {
                    PlayqueueMgr.NowPlayQueue.PlayingItemId++;
                }
                else
                {
                    PlayqueueMgr.NowPlayQueue.PlayingItemId = 0;
                }

                DmcPlaybackMgr.TheOnly.StartPlay();
            }

            if (DmcPlaybackMgr.TheOnly.IPlayView != null)
            {
                DmcPlaybackMgr.TheOnly.IPlayView.DoPeriodicWork(true);
            }
            else
            {
                // PlayTimeUpdated is raised with null arguments only when no play view is attached
                // and the appbar has asked for updates.
                if (ShouldCalculateForAppbar && PlayTimeUpdated != null)
                {
                    PlayTimeUpdated(null, null);
                }
            }
        }

        /// <summary>
        /// For appbar displaying.
        /// </summary>
        public event RoutedEventHandler PlayTimeUpdated;
        /// <summary>
        /// For appbar displaying.
        /// </summary>
        public bool PlayTimeUpdatedResponed
        {
            // Returns true when at least one handler is subscribed to PlayTimeUpdated.
            get
            {
                return PlayTimeUpdated != null;
            }
        }

        private string FormatStringForItemInfor(string srcStr)
        {
            // Null or empty text is replaced with the localized "Unknown" resource string.
            if (string.IsNullOrEmpty(srcStr))
            {
                return AppResouceLibrary.ResourceLib.GetString("Unknown");
            }

            return srcStr;
        }

        private string GetResolutionInfor(MediaCommonInformation mInfo)
        {
            // Returns "WidthXHeight", such as "1920X1080", for images and videos. Other item
            // types, and any exception including a null argument, give an empty string.
            try
            {
                if (mInfo.ItemType == MediaCommonInformation.eItemType.Image_type)
                {
                    ImageInformation mInfoTemp = mInfo as ImageInformation;
                    return mInfoTemp.Width.ToString() + "X" + mInfoTemp.Height.ToString();
                }
                else if (mInfo.ItemType == MediaCommonInformation.eItemType.Video_type)
                {
                    VideoInformation mInfoTemp = mInfo as VideoInformation;
                    return mInfoTemp.Width.ToString() + "X" + mInfoTemp.Height.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            catch
            {
                return string.Empty;
            }
        }
        #region workaround for play timeout until async api does not block any more
        /// <summary>
        /// A one-shot timer. Its only effect is to set bGetTransportState, which allows
        /// CheckDMCStates to query the renderer.
        /// </summary>
        DispatcherTimer timeoutTimer;
        public bool bGetTransportState = false;
        public void CreateTimeoutWorkAroundTimer(int periodduration)
        {
            if (timeoutTimer == null)
            {
                timeoutTimer = new DispatcherTimer();
                timeoutTimer.Tick += TimeoutTimer;
            }

            // Here the argument is whole seconds, because this constructor takes days, hours,
            // minutes and seconds. A value of 5 gives 5 s.
            timeoutTimer.Interval = new TimeSpan(0, 0, 0, periodduration);
            bGetTransportState = false;
            timeoutTimer.Start();
        }

        public void CancelTimeoutWorkAroundTimer(bool reset = true )
        {
            if (timeoutTimer != null)
            {
                timeoutTimer.Stop();
                // A cancel with reset clears the flag. The timer's own tick cancels without reset,
                // so the flag stays set.
                if(reset) 
                    bGetTransportState = false;
            }
        }

        private void TimeoutTimer(object sender, object e)
        {
            bGetTransportState = true;

            CancelTimeoutWorkAroundTimer(false);
        }
        #endregion
        public static bool IsPlaying
        {
            get
            {
                // A paused item still counts as playing here. Only a STOPPED status, or a non-DMC
                // play mode, gives false.
                return PlayqueueMgr.ShouldDoDmcPlayback && !(PlayqueueMgr.NowPlayQueue.CurPlaybackStatus == PlaybackStatus.STOPPED);
            }
        }

        #region check stop at endtime
        public async Task CheckDMCStates(bool bMLView = false)
        {
            // Runs only after the timeout timer has fired and only for music or video. Every
            // position poll then also asks the renderer for its transport state.
            if (bGetTransportState && IsPlayingAVMedia())
            {
                var state = await DmrDmcMgr.SharedInstance.GetTransportState();
                if (state == EnRendererConnectionStatusRT.STOPPED)
                {
                    // A STOPPED renderer moves to the next item only when the queue says the item
                    // has ended. The time counters are zeroed first so the new item starts from a
                    // clean clock.
                    if (PlayqueueMgr.NowPlayQueue.IsMediaEnded())
                    {
                        PlayqueueMgr.NowPlayQueue.CurTimebyMillonSeconds = 0;
                        PlayqueueMgr.NowPlayQueue.MaxTimeByMillonSeconds = 0;

                        DmcPlaybackMgr.TheOnly.Next();
                    }
                }
            }
            
        }

        private bool IsPlayingAVMedia()
        {
            return PlayqueueMgr.NowPlayQueue.CurPlayQueueType == ePlayQueueType.Music_Queue
                || PlayqueueMgr.NowPlayQueue.CurPlayQueueType == ePlayQueueType.Video_Queue;
        }
        #endregion
    }
}
