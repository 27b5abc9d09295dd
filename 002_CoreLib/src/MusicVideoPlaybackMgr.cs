/*
 * Manages playback of music and video through a single shared XAML MediaElement, held by the one
 * static instance. InitPlaybackEngine builds the element and hooks its events, and
 * ResetPlaybackEngine unhooks and drops it. The commands StartPlay, Play, Pause and Stop set the
 * status of the active queue, start or cancel the timeline timer, and reach the element through
 * the do* methods. Element events are posted to the UI dispatcher, where they advance the queue
 * when media ends, restore a saved position when media opens, and mark the engine for rebuilding
 * when media fails. When no IPlayView is attached, the manager's own events carry the updates.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml;
using Windows.Media;
using Windows.Storage.Streams;

using static CoreLib.MediaLibraryDef;
using AirGetConfigure;
using Windows.UI.Xaml.Media;

using Windows.Foundation;
using Windows.ApplicationModel;
using Windows.UI.Core;
using Windows.Storage;
using CoreLib.Common;
using CoreLib.ControlManager;

namespace CoreLib
{
    public class MusicVideoPlaybackMgr : PlaybackMgr
    {

        /// <summary>
        /// Created when the class is first used. The constructor is protected, so outside code
        /// reaches the manager only through TheOnly.
        /// </summary>
        private static readonly MusicVideoPlaybackMgr _theOneandOnly = new MusicVideoPlaybackMgr();

        public static MusicVideoPlaybackMgr TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }

        /// <summary>
        /// StartPlay and Play both pass this interval to CreatePeriodicTimer.
        /// </summary>
        static int intervalTimer = 1000; // one seconds

        /// <summary>
        /// Stays null until InitPlaybackEngine runs, and again after ResetPlaybackEngine. Nearly
        /// every method here checks it and does nothing, or returns a default such as a zero
        /// TimeSpan, 0, 1.0 or Stopped.
        /// </summary>
        public MediaElement mediaPlayer = null;

        public MusicVideoPlay AVstreamPlay = new MusicVideoPlay();

        /// <summary>
        /// Set outside this file. mediaPlayer_MediaOpened reads it and clears it once it has sought
        /// back to the queue's CurTimebyMillonSeconds.
        /// </summary>
        public bool ResolutionPlusChangedWhenPlayingVideo = false;
        /// <summary>
        /// Set to true by mediaPlayer_MediaFailed. It goes back to false only when
        /// InitPlaybackEngine actually creates a new element, not when ResetPlaybackEngine runs.
        /// </summary>
        public bool IsMediaFialedAndNeedResetEngine = false;

        protected MusicVideoPlaybackMgr() { }

        /// <summary>
        /// Also runs after every completed seek. With no view attached, it raises PlayTimeUpdated
        /// only while ShouldCalculateForAppbar is set, and passes null for both sender and args.
        /// </summary>
        public override void DoPeriodicWork()
        {
            if (IPlayView != null)
            {
                base.DoPeriodicWork();
            }
            else
            {
                if (PlaybackMgr.ShouldCalculateForAppbar)
                {
                    if (PlayTimeUpdated != null)
                    {
                        PlayTimeUpdated.Invoke(null, null);
                    }
                }
            }

        }
        /// <summary>
        /// This event and PlayItem below are raised only when IPlayView is null. They act as the
        /// fallback route for listeners that are not the play view.
        /// </summary>
        public override event Windows.UI.Xaml.RoutedEventHandler PlayTimeUpdated;
        public event Windows.UI.Xaml.RoutedEventHandler PlayItem;

        /// <summary>
        /// Raised from mediaPlayer_CurrentStateChanged only when there is no IPlayView. The play
        /// view is told directly instead.
        /// </summary>
        public event EventHandler<StateEventArgs> PlayStateChanged;

        /// <summary>
        /// This and the two properties below only report whether any handler is subscribed to the
        /// matching event.
        /// </summary>
        public bool PlayStateChangeResponed 
        {
            get { return PlayStateChanged != null; }
        }
        public bool PlayItemResponed
        {
            get { return (PlayItem != null); }
        }
        public bool PlayTimeUpdatedResponed
        {
            get { return (PlayTimeUpdated != null); }
        }
        /// <summary>
        /// 开始播放，创建定时器，一秒进度条更新
        /// </summary>
        public override async void StartPlay()
        {
            // Lyrics are reset only for a music queue of the DMP play type, and only when a view
            // exists.
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "StartPlay", true);
            if ((PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue) && PlayqueueMgr.NowPlayQueue.IsDmpPlayType)
            {
                if (PlaybackMgr.GetPlaybackMgr().IPlayView != null)
                {
                    PlaybackMgr.GetPlaybackMgr().IPlayView.ResetMusicLyric();
                }
            }

            if (PlayqueueMgr.NowPlayQueue != null && PlayqueueMgr.NowPlayQueue.CurPlayingItem != null)
            {
                // Output is stopped unless this is a music queue and music is already playing. A
                // video queue, or a music queue with nothing playing, is always stopped first.
                if ( PlayqueueMgr.NowPlayQueue.CurPlayQueueType != ePlayQueueType.Music_Queue || ! PlayqueueMgr.IsMusicPlaying() )
                {
                    PlaybackMgr.GetPlaybackMgr().Stop();
                }
            }

            // The status is set on the queue chosen by GetPlayQueue, which can differ from
            // NowPlayQueue. It is set before the timer starts and before base.StartPlay runs.
            GetPlayQueue().CurPlaybackStatus = PlaybackStatus.PLAYING;
            TimelineUpdateMgr.MediaTimer.CreatePeriodicTimer(intervalTimer);

            base.StartPlay();

            // Listeners of PlayItem are notified only when there is no view to inform.
            if (IPlayView == null)
            {
                if (PlayItem != null)
                {
                    PlayItem.Invoke(null, null);
                }
            }
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "StartPlay", false);
        }

        public override void Play()
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "Play", true);

            // Any source other than local media needs a network. Without one, the play button is
            // unchecked and a message is shown. The method then returns without starting the timer
            // or changing the status.
            if (PlayqueueMgr.NowPlayQueue.CurPlayingItem.SourceType != MediaLibraryDef.Source_Type.Local_Media)
            {
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    if (IPlayView != null)
                    {
                        IPlayView.UpdatePlayButtonCheckState(false);
                    }

                    // "网络不可用，不能播放Web在线资源"
                    Utils.ShowMessage(AppResouceLibrary.ResourceLib.GetString("NetworkIsNotAvailableAgain"));

                    return;
                }
            }

            // Order here: start the timer, mark the queue PLAYING, start the element, then update
            // the view.
            TimelineUpdateMgr.MediaTimer.CreatePeriodicTimer(intervalTimer);

            GetPlayQueue().CurPlaybackStatus = PlaybackStatus.PLAYING;

            doPlay();

            if (IPlayView != null)
            {
                IPlayView.UpdateMediaStatus(PlaybackStatus.PLAYING);
            }

            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "Play", false);
        }

        public override void Stop()
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "Stop", true);
            // Continuous play is cancelled before the status changes. doStop swallows any
            // exception from the element, so the steps after it still run.
            TimelineUpdateMgr.MediaTimer.CancelContinuousPlay();
            GetPlayQueue().CurPlaybackStatus = PlaybackStatus.STOPPED;

            doStop();

            // For Dmr
            if (PlayqueueMgr.NowPlayQueue.IsDmrPlayType && (MusicVideoPlaybackMgr.TheOnly.mediaPlayer != null))
            {
                // In DMR mode only, the element's source is also cleared after stopping.
                MusicVideoPlaybackMgr.TheOnly.mediaPlayer.Source = null;
            }

            // Any representation of the playing item is cleared on every stop, whatever the play
            // type.
            PlayingItemRepresentationMgr.TheOnly.ClearPlayingItemRepresentation();

            if (IPlayView != null)
            {
                IPlayView.UpdateMediaStatus(PlaybackStatus.STOPPED);
            }

            // For Dmr
            if (PlayqueueMgr.NowPlayQueue.IsDmrPlayType && PlayqueueMgr.NowPlayQueue.CurPlayQueueType != ePlayQueueType.Music_Queue)
            {
                // For DMR playback that is not a music queue, the controller receives a Stopped
                // event. Queue reset and gapless playback are then both switched off.
                DmrDmcMgr.SharedInstance.SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, eDMREventType.Stopped_Event, null);

                PlayqueueMgr.CanResetPlayQueue = false;
                InfoForChangeRenderer.EnableGaplessPlayback = false;
            }

            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "Stop", false);
        }

        public override void Pause(bool bRefresh = false)
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "Pause", true);

            // Unlike Play and Stop, Pause does not update the view's status. The view learns of it
            // through the state-change event instead.
            TimelineUpdateMgr.MediaTimer.CancelContinuousPlay();

            GetPlayQueue().CurPlaybackStatus = PlaybackStatus.PAUSE;
            doPause();

            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "Pause", false);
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

        public async Task ApplyResolutonPlusEffect()
        {
            // The effect is applied only when the configuration supports Resolution Plus and an
            // element exists. Otherwise the task completes without doing anything.
            if (AirGetConfigure.ConfigureDef.SupportResolutionPlus && (mediaPlayer != null))
            {
                await ResolutionPlus.ApplyVideoEffectToMediaElement(mediaPlayer);
            }
        }

        /// <summary>
        /// Stops and drops the media element, unhooking its events, so that the next
        /// InitPlaybackEngine builds a new one.
        /// </summary>
        public void ResetPlaybackEngine()
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.Stop();
                // These are the same seven handlers that InitPlaybackEngine attaches, so a dropped
                // element no longer calls back into the singleton.
                mediaPlayer.MediaEnded -= mediaPlayer_MediaEnded;
                mediaPlayer.CurrentStateChanged -= mediaPlayer_CurrentStateChanged;
                mediaPlayer.BufferingProgressChanged -= mediaPlayer_BufferingProgressChanged;
                mediaPlayer.MediaOpened -= mediaPlayer_MediaOpened;
                mediaPlayer.MediaFailed -= mediaPlayer_MediaFailed;
                mediaPlayer.SeekCompleted -= mediaPlayer_SeekCompleted;
                mediaPlayer.DownloadProgressChanged -= mediaPlayer_DownloadProgressChanged;
                mediaPlayer = null;
            }
        }

        public void InitPlaybackEngine(bool bAudio)
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "InitPlaybackEngine", true);
            // An existing element is reused as it is, so bAudio has no effect until
            // ResetPlaybackEngine has cleared mediaPlayer.
            if (mediaPlayer == null)
            {
                mediaPlayer = new MediaElement();

                // bind events
                mediaPlayer.MediaEnded += new RoutedEventHandler(mediaPlayer_MediaEnded);
                mediaPlayer.CurrentStateChanged += new RoutedEventHandler(mediaPlayer_CurrentStateChanged);
                mediaPlayer.BufferingProgressChanged += new RoutedEventHandler(mediaPlayer_BufferingProgressChanged);
                mediaPlayer.MediaOpened += new RoutedEventHandler(mediaPlayer_MediaOpened);
                mediaPlayer.MediaFailed += new ExceptionRoutedEventHandler(mediaPlayer_MediaFailed);
                mediaPlayer.SeekCompleted += new RoutedEventHandler(mediaPlayer_SeekCompleted);
                mediaPlayer.DownloadProgressChanged += new RoutedEventHandler(mediaPlayer_DownloadProgressChanged);

                // The stored volume is a percentage. For example, a setting of 75 becomes 75 /
                // 100.0 = 0.75 on the element's 0 to 1 scale.
                mediaPlayer.Volume = SettingConfigure.SettingConf.PlaybackVolume / 100.0;

                // For the spec requirement
                if (bAudio)
                {
                    // Audio playback gets the background-capable category, and video gets the
                    // foreground-only one.
                    mediaPlayer.AudioCategory = AudioCategory.BackgroundCapableMedia;
                }
                else
                {
                    mediaPlayer.AudioCategory = AudioCategory.ForegroundOnlyMedia;

                }

                // Scales the video to fit while keeping its aspect ratio, centred in whatever size
                // FullScreenME later sets.
                mediaPlayer.Stretch = Stretch.Uniform;
                mediaPlayer.HorizontalAlignment = HorizontalAlignment.Center;
                mediaPlayer.VerticalAlignment = VerticalAlignment.Center;
                if (PlayqueueMgr.NowPlayQueue.IsDmrPlayType == true)
                {
                    // In DMR mode, the new element is also handed to the DMR manager together with
                    // the audio flag.
                    DmrDmcMgr.SharedInstance.InitPlaybackEngine_HandleDmr(bAudio, mediaPlayer);
                }

                // A fresh element clears the failure flag that mediaPlayer_MediaFailed set.
                IsMediaFialedAndNeedResetEngine = false;
            }
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "InitPlaybackEngine", false);
        }

        void mediaPlayer_DownloadProgressChanged(object sender, RoutedEventArgs e)
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "mediaPlayer_DownloadProgressChanged", true);
            if (IPlayView != null)
            {
                // The view receives the element's DownloadProgress as a value from 0 to 1.
                IPlayView.BufferingProgressChanged(getBufferdata());
            }
            EventLogger.Log("Media DownLoad progress is = " + (sender as MediaElement).DownloadProgress);

            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "mediaPlayer_DownloadProgressChanged", false);
        }

        public void FullScreenME(double width, double height)
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "FullScreenME", true);
            if (mediaPlayer != null)
            {
                // Sets explicit pixel sizes on the element. Nothing happens before the engine is
                // initialised.
                mediaPlayer.Width = width;
                mediaPlayer.Height = height;
            }
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "FullScreenME", false);
        }

        private PlayqueueMgr GetPlayQueue()
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "GetPlayQueue", true);
            // The non-music queue is used when it holds video. In every other case the music queue
            // is used, even if the non-music queue is the one now playing.
            PlayqueueMgr noMusicQueue = PlayqueueMgr.NoMusicQueue;
            if (!PlayqueueMgr.NoMusicQueue.IsVideoQueue())
            {
                noMusicQueue = PlayqueueMgr.MusicQueue;
            }
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "GetPlayQueue", false);
            return noMusicQueue;
        }

        public override async Task WaitPlayQueueHasItems()
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "WaitPlayQueueHasItems", true);
            // Polls every 100 ms, with no time limit, until the queue chosen by GetPlayQueue has
            // at least one item.
            for (; GetPlayQueue().CurPlayQueue.Count <= 0; )
            {
                await Task.Delay(100);
            }
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "WaitPlayQueueHasItems", false);
        }

        #region MediaPlayerEvent

        void mediaPlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "mediaPlayer_MediaEnded", true);
            // If no dispatcher is available, the end of media is ignored and the queue does not
            // advance.
            if (UIWraper.Dispatcher != null)
            {
                UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                    () =>
                    {
                        if (PlayqueueMgr.NowPlayQueue.IsVideoQueue())
                        {
                            // A video that played to its end has its bookmark removed, so the next
                            // open starts from the beginning.
                            PlayqueueMgr.NowPlayQueue.RemoveOneBookMarkFromFile();
                        }

                        //prevent the playback speed compatibility issue with X-box360 which is abnormal.
                        if (getPlayrate() < 0)
                        {
                            // With a negative playback rate, the current item is restarted through
                            // StartPlay instead of moving to the next one. The exit log is written
                            // here because the lambda returns early.
                            StartPlay();
                            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "mediaPlayer_MediaEnded", false);
                            return;
                        }

                        // Hands the end of the item to the active queue, which decides what plays
                        // next.
                        GetPlayQueue().NextMedia_Handle(true, true);
                        EventLogger.FunctionLog("MusicVideoPlaybackMgr", "mediaPlayer_MediaEnded", false);
                    });
            }
        }

        void mediaPlayer_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            // On mediaPlayer_CurrentStateChanged will call the playstatechanged effect, so, we have to call this on the UI thread.
            if (UIWraper.Dispatcher != null)
            {
                // The state is read from mediaPlayer when the queued callback runs, not when the
                // event fired. The transport controls are updated whether or not a view exists.
                UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                () =>
                {
                    if (IPlayView != null)
                    {
                        IPlayView.PlaybackStateChanged(mediaPlayer.CurrentState);
                    }
                    else if (PlayStateChanged != null)
                    {
                        PlayStateChanged.Invoke(null, new StateEventArgs(mediaPlayer.CurrentState));
                    }

                    TransportControlMgr.SharedInstance.UpdateTransportControlState(mediaPlayer.CurrentState);
                });
            }
        }

        void mediaPlayer_BufferingProgressChanged(object sender, RoutedEventArgs e)
        {
            // Only logs. Buffering progress goes nowhere else; the view is fed from
            // DownloadProgressChanged.
            EventLogger.Log("Media Buffering progress is = " + (sender as MediaElement).BufferingProgress);
        }

        private async void mediaPlayer_MediaOpened(object sender, RoutedEventArgs e)
        {
             EventLogger.FunctionLog("MusicVideoPlaybackMgr", "mediaPlayer_MediaOpened", true);
            // The configured volume is applied again on every open, as a 0 to 1 value, and
            // VolumeChangeHappend is raised.
            MusicVideoPlaybackMgr.TheOnly.setVolume(SettingConfigure.SettingConf.PlaybackVolume / 100.0);
            // With no session service on the selected DLNA device, the media is paused and all
            // position restoring below is skipped.
            if (DlnaEngine.SelectedDevice.SessionServiceRT == null)
            {
                Pause();
                return;
            }

            if (UIWraper.Dispatcher != null)
            {
                // The OPENED status is awaited on the UI thread before any seek happens.
                await UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                () =>
                {
                    if (IPlayView != null)
                    {
                        IPlayView.UpdateMediaStatus(PlaybackStatus.OPENED);
                    }
                }
                );
            }

            // At most one position is restored, in this order of priority: the position handed
            // over for a gapless renderer change, then the position kept across a Resolution Plus
            // change, then a video bookmark. Each flag is cleared after use.
            if (InfoForChangeRenderer.EnableGaplessPlayback)
            {
                // Milliseconds become ticks through × 10 × 1000. For example, 2500 ms gives
                // 25,000,000 ticks, which is 2.5 s.
                TimeSpan ts = new TimeSpan((long)InfoForChangeRenderer.CurTimeByMS * 10L * 1000L);
                SeekToPosition(ts);
                InfoForChangeRenderer.EnableGaplessPlayback = false;
            }
            else if (ResolutionPlusChangedWhenPlayingVideo)
            {
                TimeSpan ts = new TimeSpan((long)PlayqueueMgr.NowPlayQueue.CurTimebyMillonSeconds * 10L * 1000L);
                MusicVideoPlaybackMgr.TheOnly.SeekToPosition(ts);
                ResolutionPlusChangedWhenPlayingVideo = false;
            }
            else if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
            {
                // The bookmark is in milliseconds. It is used only when it is above zero and
                // shorter than the duration, so a 90000 ms bookmark on a 60 s clip is ignored.
                int timebookmark = await PlayqueueMgr.NowPlayQueue.ReadBookMarkFromFile();
                if (timebookmark > 0)
                {
                    if (timebookmark < MusicVideoPlaybackMgr.TheOnly.getDuration().TotalMilliseconds)
                    {
                        MusicVideoPlaybackMgr.TheOnly.SeekToPosition(new TimeSpan(0, 0, 0, 0, timebookmark));
                    }
                }
            }

            // If the window is hidden when DMR media opens, playback is paused and the controller
            // is told it is paused.
            if (!Window.Current.Visible)
            {
                if (PlayqueueMgr.NowPlayQueue.IsDmrPlayType)
                {
                    Pause();
                    DmrDmcMgr.SharedInstance.SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, eDMREventType.Paused_Event, null);
                }
            }

            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "mediaPlayer_MediaOpened", false);
        }

        private async void mediaPlayer_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "mediaPlayer_MediaFailed", true);
            if (UIWraper.Dispatcher != null)
            {
                await UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                () =>
                {
                    // The flag tells callers that the engine must be rebuilt. Clearing the queue's
                    // stored time stops a later reopen from seeking to a stale position.
                    IsMediaFialedAndNeedResetEngine = true;
                    doStop();

                    PlayqueueMgr.NowPlayQueue.CurTimebyMillonSeconds = 0;
                    
                    if (IPlayView != null)
                    {
                        IPlayView.UpdateMediaStatus(PlaybackStatus.ERRORHAPPEND);
                    }
                }
                );
            }

            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "mediaPlayer_MediaFailed", false);
        }

        void mediaPlayer_SeekCompleted(object sender, RoutedEventArgs e)
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "mediaPlayer_SeekCompleted", true);
            // Refreshes the time display right after a seek, through the same path the periodic
            // work uses.
            DoPeriodicWork();
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "mediaPlayer_SeekCompleted", false);
        }
        #endregion

        #region PlayControl

        public bool SeekToPosition(TimeSpan ts)
        {
            // Returns false when there is no element or the media cannot seek, so callers can tell
            // that the position did not change.
            if ((this.mediaPlayer != null) && this.mediaPlayer.CanSeek)
            {
                mediaPlayer.Position = ts;
                return true;
            }

            return false;
        }

        public TimeSpan getDuration()
        {
            if (mediaPlayer != null)
            {
                // Returns a zero TimeSpan when no element exists.
                return mediaPlayer.NaturalDuration.TimeSpan;
            }
            else
            {
                return new TimeSpan();
            }
        }

        public double getBufferdata()
        {
            if (mediaPlayer != null)
            {
                return mediaPlayer.DownloadProgress;
            }
            return 0;
        }

        public bool getMuteState()
        {
            if (mediaPlayer != null)
                return mediaPlayer.IsMuted;
            else return false;
        }

        public event Windows.UI.Xaml.RoutedEventHandler MuteStatusChanged;
        /// <summary>
        /// The new state is passed as the event sender, and the args are null. No event is raised
        /// when there is no element.
        /// </summary>
        public void setMuteState(bool bState)
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.IsMuted = bState;

                if ( MuteStatusChanged != null) 
                {
                    MuteStatusChanged.Invoke(bState, null);
                }
            }
        }

        public event Windows.UI.Xaml.RoutedEventHandler VolumeChangeHappend;
        /// <summary>
        /// Like setMuteState, the value travels as the sender. Callers pass 0 to 1, as in
        /// MediaOpened.
        /// </summary>
        public void setVolume(double dVal)
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.Volume = dVal;

                if (VolumeChangeHappend != null) 
                {
                    VolumeChangeHappend.Invoke(dVal, null);
                }
            }
        }

        public double getVolume()
        {
            if (mediaPlayer != null)
                return mediaPlayer.Volume;
            else return 0;
        }

        /// <summary>
        /// Exceptions from the element are swallowed. The system media control's playing flag is
        /// cleared only when an element exists.
        /// </summary>
        public void doStop()
        {
            try
            {
                if (mediaPlayer != null)
                {
                    mediaPlayer.Stop();
                    MediaControl.IsPlaying = false;
                }
            }
            catch (Exception)
            {
            }
        }

        public TimeSpan getPosition()
        {
            if (mediaPlayer != null)
            {
                return mediaPlayer.Position;
            }
            else return new TimeSpan();
        }

        /// <summary>
        /// The argument is an absolute position in milliseconds, not an offset. For example, 1500
        /// seeks to 15,000,000 ticks, which is 1.5 s. Values of zero or less are ignored, as is
        /// media whose natural duration is long.MaxValue ticks.
        /// </summary>
        public void SeekPosition(int nOffsetTime)
        {
            if (nOffsetTime > 0)
            {
                if ((mediaPlayer != null) && (mediaPlayer.CanSeek))
                {
                    if (mediaPlayer.NaturalDuration.TimeSpan.Ticks != long.MaxValue)
                    {
                        SeekToPosition(new TimeSpan(nOffsetTime * 10000L));
                    }
                }
                nOffsetTime = 0;
            }
        }

        public void RemoveAllEffects()
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "RemoveAllEffects", true);
            // Any exception while removing effects is swallowed, and only the log entries remain.
            try
            {
                if (mediaPlayer != null)
                {
                    mediaPlayer.RemoveAllEffects();
                }
            }
            catch (Exception)
            {
            }

            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "RemoveAllEffects", false);
        }

        public void setSource(IRandomAccessStream stream, string mimeType)
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "setSource", true);
            if (mediaPlayer != null)
            {
                // The element is stopped and its old source cleared before the stream is attached.
                // Exceptions from SetSource reach the caller, unlike in the Uri overload.
                mediaPlayer.Stop();

                if (mediaPlayer.Source != null)
                {
                    mediaPlayer.Source = null;
                }

                mediaPlayer.SetSource(stream, mimeType);
            }
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "setSource", false);
        }

        public void setSource(Uri uriPath)
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "setSource", true);
            try
            {
                if (mediaPlayer != null)
                {
                    mediaPlayer.Stop();

                    if (mediaPlayer.Source != null)
                    {
                        mediaPlayer.Source = null;
                    }

                    mediaPlayer.Source = uriPath;
                }
            }
            catch (Exception)
            {
                // When setting the Uri throws, the source is cleared and the view is shown the
                // error status.
                mediaPlayer.Source = null;

                if (IPlayView != null)
                {
                    IPlayView.UpdateMediaStatus(PlaybackStatus.ERRORHAPPEND);
                }
            }
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "setSource", false);
        }

        public void doPlay()
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "doPlay", true);
            if (mediaPlayer != null)
            {
                // The system media control's playing flag is set only after Play has been called
                // on the element. doPause and doStop clear it again.
                mediaPlayer.Play();
                MediaControl.IsPlaying = true;
            }
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "doPlay", false);
        }

        public void doPause()
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "doPause", true);
            if (mediaPlayer != null)
            {
                mediaPlayer.Pause();
                MediaControl.IsPlaying = false;
            }
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "doPause", false);
        }

        public void setPlayrate(double rate)
        {
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "setPlayrate", true);
            if (mediaPlayer != null)
            {
                mediaPlayer.PlaybackRate = rate;
            }
            EventLogger.FunctionLog("MusicVideoPlaybackMgr", "setPlayrate", false);
        }

        public double getPlayrate()
        {
            // Returns 1.0 when no element exists, so the negative-rate check in
            // mediaPlayer_MediaEnded does not trigger.
            if (mediaPlayer != null)
                return mediaPlayer.PlaybackRate;
            return 1.0;
        }

        public MediaElementState getCurState()
        {
            if (mediaPlayer != null)
            {
                return mediaPlayer.CurrentState;
            }

            // Returns Stopped when no element exists.
            return MediaElementState.Stopped;
        }

        #endregion
    }
}
