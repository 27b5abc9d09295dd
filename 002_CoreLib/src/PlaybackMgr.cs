/*
 * Routes play, pause, stop and track-change requests to one of three singleton managers:
 * DmcPlaybackMgr, PhotoPlaybackMgr or MusicVideoPlaybackMgr. The choice rests on the state of the
 * queues held by PlayqueueMgr. Static handlers for the system transport controls first check
 * bCannotUsed and, for most buttons, shouldDisableMCButtons. They then move the work onto the UI
 * dispatcher, where HandlePlayStateChange decides between pausing, playing and rebuilding a failed
 * engine. The repeat and random modes live on MusicVideoPlaybackMgr.TheOnly, so every subclass
 * shares them. UpdateTileAndMediaControlInfoInfor gathers a title, an artist and a thumbnail for
 * the transport controls, and every thumbnail path writes to the same local file,
 * tempThumbnail.png.
 */
using AppResouceLibrary;
using CoreLib.Common;
using CoreLib.ControlManager;
using Gallaria.DLNAWinRT;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.MediaProperties;
using Windows.Media.PlayTo;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Search;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using System.Threading;

namespace CoreLib
{
    /*
     * 说明
     * 播放控制器
     * 负责播放/暂停/下一曲/上一曲等操作对后台引擎的控制*/
    public abstract class PlaybackMgr : IPlaybackMgr
    {
        #region 变量、属性和事件定义

        /// <summary>
        /// 是否可用
        /// </summary>
        public static bool IsAvailable = true;

        private static bool _isMediaControlPrevButtonEnabled = false;
        private static bool _isMediaControlNextButtonEnabled = false;

        private static bool _isPrevTrackPressedRegistered = false;
        private static bool _isNextTrackPressedRegistered = false;

        public static bool ShouldCalculateForAppbar = false;
        private IPlaybackView iPlayView;
        /// <summary>
        /// When true, each static MediaControl_* handler below returns at once and does nothing.
        /// </summary>
        public static bool bCannotUsed = false;

        /// <summary>
        /// 暂停状态播放切换音频输出设备是否已自动恢复播放
        /// </summary>
        private static bool isPlayingWhenGoBackground = false;

        /// <summary>
        /// 判断当前所在的顶层UI窗口是否是显示状态
        /// </summary>
        public static bool CurrentWindowIsVisible = true;

        /// <summary>
        /// Holds the cancellation source for the latest DLNA or SkyDrive thumbnail download in
        /// UpdateTileAndMediaControlInfoInfor. Each new download cancels and disposes the previous
        /// source first, so only the newest await stays live.
        /// </summary>
        private static CancellationTokenSource _cts = null;

        public virtual event RoutedEventHandler PlayTimeUpdated;
        /// <summary>
        /// 音乐重复模式
        /// </summary>
        private eumRepeatStatus _musicRepeatMode;

        /// <summary>
        /// 视频重复模式
        /// </summary>
        private eumRepeatStatus _videoRepeatMode;

        /// <summary>
        /// 随机模式
        /// </summary>
        private eumRandomStatus _randomMode;


        /// <summary>
        /// The view this manager drives. Code in this class checks it for null before use, because
        /// a manager can exist without an attached view.
        /// </summary>
        public IPlaybackView IPlayView
        {
            get { return iPlayView; }
            set { iPlayView = value; }
        }



        /// <summary>
        /// Holds nothing of its own: it reads and writes IsPreviousEnabled on the shared
        /// TransportControlMgr instance.
        /// </summary>
        public static bool IsMediaControlPrevButtonEnabled
        {
            get
            {
                return TransportControlMgr.SharedInstance.IsPreviousEnabled;
            }

            set
            {
                TransportControlMgr.SharedInstance.IsPreviousEnabled = value;
            }
        }

        /// <summary>
        /// Carries playback state across a change of renderer. StopAndChangeToNewDmr fills it on
        /// whichever manager is chosen after the switch: gapless enabled, the previous status and
        /// the position in milliseconds. By default gapless is off and the status is UNKNOWN.
        /// </summary>
        public PlayingStatus InfoForChangeRenderer { get; set; } = new PlayingStatus() { EnableGaplessPlayback = false, LastPlaybackStatus = PlaybackStatus.UNKNOWN};

        /// <summary>
        /// Reads and writes IsNextEnabled on the shared TransportControlMgr instance and keeps no
        /// local value.
        /// </summary>
        public static bool IsMediaControlNextButtonEnabled
        {
            get
            {
                return TransportControlMgr.SharedInstance.IsNextEnabled;
            }
            set
            {
                TransportControlMgr.SharedInstance.IsNextEnabled = value;
            }
        }

        /// <summary>
        /// Reads and writes the field on MusicVideoPlaybackMgr.TheOnly rather than on this
        /// instance, so all managers see one music repeat setting. Assigning the current value does
        /// nothing; a real change asks NowPlayQueue to refresh the media controls.
        /// </summary>
        public eumRepeatStatus MusicRepeatMode
        {
            get
            {
                return MusicVideoPlaybackMgr.TheOnly._musicRepeatMode;
            }
            set
            {
                if (MusicVideoPlaybackMgr.TheOnly._musicRepeatMode != value)
                {
                    MusicVideoPlaybackMgr.TheOnly._musicRepeatMode = value;
                    PlayqueueMgr.NowPlayQueue.UpdateMediaControl();
                }//end if 
            }//end set
        }

        /// <summary>
        /// Stored on MusicVideoPlaybackMgr.TheOnly like the music mode. Only a changed value
        /// triggers UpdateMediaControl.
        /// </summary>
        public eumRepeatStatus VideoRepeatMode
        {
            get
            {
                return MusicVideoPlaybackMgr.TheOnly._videoRepeatMode;
            }
            set
            {
                if (MusicVideoPlaybackMgr.TheOnly._videoRepeatMode != value)
                {
                    MusicVideoPlaybackMgr.TheOnly._videoRepeatMode = value;
                    PlayqueueMgr.NowPlayQueue.UpdateMediaControl();
                }//end if 
            }//end set
        }

        /// <summary>
        /// Random mode is also shared through MusicVideoPlaybackMgr.TheOnly. Setting it to the
        /// value it already has skips the media-control refresh.
        /// </summary>
        public  eumRandomStatus RandomMode
        {
            get
            {
                return MusicVideoPlaybackMgr.TheOnly._randomMode;
            }
            set
            {

                if (MusicVideoPlaybackMgr.TheOnly._randomMode != value)
                {
                    MusicVideoPlaybackMgr.TheOnly._randomMode = value;
                    PlayqueueMgr.NowPlayQueue.UpdateMediaControl();
                }//end if 

            }//end set
        }

        #endregion


        /// <summary>
        /// True only when NoMusicQueue's play type is DMP_URL_PLAY; the music queue is not
        /// consulted.
        /// </summary>
        public static bool IsWebPlayback
        {
            get
            {
                return PlayqueueMgr.NoMusicQueue.PlayType == MediaLibraryDef.ePlayType.DMP_URL_PLAY;
            }
        }
        /// <summary>
        /// True only when NoMusicQueue's play type is DMP_OPENWITH.
        /// </summary>
        public static bool IsOpenwithPlayback
        {
            get
            {
                return PlayqueueMgr.NoMusicQueue.PlayType == MediaLibraryDef.ePlayType.DMP_OPENWITH;
            }
        }

        /// <summary>
        /// Forwards the periodic tick to the view with true, and does nothing when no view is
        /// attached.
        /// </summary>
        public virtual void DoPeriodicWork()
        {
            if (IPlayView != null)
            {
                IPlayView.DoPeriodicWork(true);
            }
        }

        /// <summary>
        /// Uses the non-short-circuit "|", so both operands are always evaluated. It pauses when
        /// NowPlayQueue reports PLAYING or ForcePause is true, and otherwise plays. For example,
        /// ForcePause=true while already paused calls Pause again. The target is whatever
        /// GetPlaybackMgr selects at the moment of the call.
        /// </summary>
        public static void BtnPlayPauseClick(bool ForcePause = false)
        {
            EventLogger.FunctionLog("PlaybackMgr", "BtnPlayPauseClick");
            if (PlayqueueMgr.NowPlayQueue.CurPlaybackStatus == PlaybackStatus.PLAYING | ForcePause)
            {
                GetPlaybackMgr().Pause(false);
            }
            else
            {
                GetPlaybackMgr().Play();
            }
            EventLogger.FunctionLog("PlaybackMgr", "BtnPlayPauseClick", false);
        }

        /// <summary>
        /// Polls every 100 ms until NoMusicQueue holds at least one item. There is no timeout or
        /// cancellation, so the task completes only once an item arrives.
        /// </summary>
        public virtual async Task WaitPlayQueueHasItems()
        {
            EventLogger.FunctionLog("PlaybackMgr", "WaitPlayQueueHasItems");
            while (PlayqueueMgr.NoMusicQueue.CurPlayQueue.Count <= 0)
            {
                await Task.Delay(100);
            };
            EventLogger.FunctionLog("PlaybackMgr", "WaitPlayQueueHasItems", false);
        }

        /// <summary>
        /// Checks in priority order and never returns null. DMC needs both ShouldDoDmcPlayback and
        /// a DMC play type on NowPlayQueue. Next comes Photo when NoMusicQueue is an image queue,
        /// and MusicVideo in all other cases. For example, an image queue sent to a remote renderer
        /// with DMC enabled goes to DmcPlaybackMgr, not PhotoPlaybackMgr.
        /// </summary>
        public static IPlaybackMgr GetPlaybackMgr()
        {
            EventLogger.FunctionLog("PlaybackMgr", "GetPlaybackMgr");
            IPlaybackMgr mgr = null;
            if (PlayqueueMgr.ShouldDoDmcPlayback && PlayqueueMgr.NowPlayQueue.IsDmcPlayType)
            {
                mgr = DmcPlaybackMgr.TheOnly;
            }
            else if (PlayqueueMgr.NoMusicQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue)
            {
                mgr = PhotoPlaybackMgr.TheOnly;
            }
            else
            {
                mgr = MusicVideoPlaybackMgr.TheOnly;

            }
            EventLogger.FunctionLog("PlaybackMgr", "GetPlaybackMgr", false);
            return mgr;
        }

        /// <summary>
        /// When the background music queue has items, music owns the media buttons: the result is
        /// DMC or MusicVideo and never Photo, even while images are on screen. For example, a
        /// slideshow with music playing routes to MusicVideoPlaybackMgr. With an empty music queue
        /// it falls back to GetPlaybackMgr.
        /// </summary>
        public static IPlaybackMgr GetPlaybackMgrForMediaControl()
        {
            EventLogger.FunctionLog("PlaybackMgr", "GetPlaybackMgrForMediaControl");
            IPlaybackMgr mgr = null;
            if (PlayqueueMgr.MusicQueue.CurPlayQueue.Count > 0)
            {
                if (PlayqueueMgr.ShouldDoDmcPlayback && PlayqueueMgr.NowPlayQueue.IsDmcPlayType)
                {
                    mgr = DmcPlaybackMgr.TheOnly;
                }
                else
                {
                    mgr = MusicVideoPlaybackMgr.TheOnly;
                }
            }
            else
            {
                mgr = GetPlaybackMgr();
            }
            EventLogger.FunctionLog("PlaybackMgr", "GetPlaybackMgrForMediaControl", false);

            return mgr;
        }

        /// <summary>
        /// The base version only marks NoMusicQueue as PLAYING; subclasses override it to drive a
        /// real engine.
        /// </summary>
        public virtual void Play()
        {
            EventLogger.FunctionLog("PlaybackMgr", "Play");
            PlayqueueMgr.NoMusicQueue.CurPlaybackStatus = PlaybackStatus.PLAYING;
            EventLogger.FunctionLog("PlaybackMgr", "Play", false);
        }

        /// <summary>
        /// Resets the progress bar before the view starts playing. Without a view nothing happens.
        /// </summary>
        public virtual void StartPlay()
        {
            EventLogger.FunctionLog("PlaybackMgr", "StartPlay");
            if (IPlayView != null)
            {
                iPlayView.InitProgressBar();
                IPlayView.Play();
            }
            EventLogger.FunctionLog("PlaybackMgr", "StartPlay", false);
        }


        /// <summary>
        /// The base version only sets NoMusicQueue's status to STOPPED.
        /// </summary>
        public virtual void Stop()
        {
            EventLogger.FunctionLog("PlaybackMgr", "Stop");
            PlayqueueMgr.NoMusicQueue.CurPlaybackStatus = PlaybackStatus.STOPPED;
            EventLogger.FunctionLog("PlaybackMgr", "Stop", false);
        }

        public virtual async Task StopAndChangeToNewDmr(DeviceInformation newDev = null)
        {
            // Status and position are captured before Stop runs, so they describe playback as it
            // was before the switch.
            PlaybackStatus lastStatus = PlayqueueMgr.NowPlayQueue.CurPlaybackStatus;
            double curtime = PlayqueueMgr.NowPlayQueue.CurTimebyMillonSeconds;
            GetPlaybackMgr().Stop();
            // When the foreground queue is not music but music is playing in the background, the
            // music engine is also stopped and its queue reset.
            if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType != MediaLibraryDef.ePlayQueueType.Music_Queue && PlayqueueMgr.IsMusicPlaying())
            {
                MusicVideoPlaybackMgr.TheOnly.Stop();
                PlayqueueMgr.MusicQueue.ResetPlayQueue();
            }
            // With a null device the method only stops playback and changes no renderer.
            if (newDev != null)
            {
                PlayqueueMgr currentPlaylist = PlayqueueMgr.NowPlayQueue;
                MediaLibraryDef.Source_Type nType = newDev.SourceDevice_Type;
                // Any renderer other than the local player switches the queue to DMC playback,
                // which GetPlaybackMgr uses to route to DmcPlaybackMgr.
                if (nType != MediaLibraryDef.Source_Type.Local_Media)
                {
                    currentPlaylist.PlayType = MediaLibraryDef.ePlayType.DMC_Play;
                }
                DmrDmcMgr.ChangecurDMR(newDev);
                // GetPlaybackMgr is evaluated again after the renderer change, so it can now
                // return DmcPlaybackMgr; the saved state goes onto that manager.
                IPlaybackMgr mgr = GetPlaybackMgr();
                mgr.InfoForChangeRenderer.EnableGaplessPlayback = true;
                mgr.InfoForChangeRenderer.LastPlaybackStatus = lastStatus;
                mgr.InfoForChangeRenderer.CurTimeByMS = curtime;
            }
        }

        /// <summary>
        /// The base version only sets NoMusicQueue's status to PAUSE; bRefresh is not read here.
        /// </summary>
        public virtual void Pause(bool bRefresh = false)
        {
            EventLogger.FunctionLog("PlaybackMgr", "Pause");
            PlayqueueMgr.NoMusicQueue.CurPlaybackStatus = PlaybackStatus.PAUSE;
            EventLogger.FunctionLog("PlaybackMgr", "Pause", false);
        }


        /// <summary>
        /// Empty in the base class; track stepping is left to subclasses.
        /// </summary>
        public virtual void Next()
        {

        }

        /// <summary>
        /// Empty in the base class, like Next.
        /// </summary>
        public virtual void Previous()
        {


        }

        /// <summary>
        /// Does nothing in the base class.
        /// </summary>
        public virtual void Rotate(bool bClockwise)
        {

        }

        /// <summary>
        /// Runs on the UI thread through MediaControl_SoundLevelChanged. It acts only when the
        /// music queue has items and NowPlayQueue is not DMC_Play. Muted while PLAYING sets the
        /// flag and toggles, which pauses. Full while PAUSE with the flag set clears it and toggles
        /// back to playing. Any other level, or a pause the user made, is left alone. Exceptions
        /// are logged and swallowed.
        /// </summary>
        private static void HandleSoundChange()
        {
            EventLogger.FunctionLog("PlaybackMgr", "HandleSoundChange");
            EventLogger.Log("sound changed , soundlevel = " + TransportControlMgr.SharedInstance.transportControls.SoundLevel.ToString());
            try
            {
                if (PlayqueueMgr.MusicQueue.CurPlayQueue.Count > 0 && PlayqueueMgr.NowPlayQueue.PlayType != MediaLibraryDef.ePlayType.DMC_Play)
                {
                    var mgr = MusicVideoPlaybackMgr.TheOnly;
                    if (TransportControlMgr.SharedInstance.transportControls.SoundLevel == Windows.Media.SoundLevel.Muted)
                    {
                        if (PlayqueueMgr.MusicQueue.CurPlaybackStatus == PlaybackStatus.PLAYING)
                        {
                            // Recording that playback was running is what lets the later Full
                            // level resume it; without this flag a restored level would never
                            // restart playback.
                            isPlayingWhenGoBackground = true;

                            HandlePlayStateChange(true, true);
                        }
                    }
                    else if (TransportControlMgr.SharedInstance.transportControls.SoundLevel == Windows.Media.SoundLevel.Full)
                    {
                        if (PlayqueueMgr.MusicQueue.CurPlaybackStatus == PlaybackStatus.PAUSE && isPlayingWhenGoBackground)
                        {
                            isPlayingWhenGoBackground = false;

                            HandlePlayStateChange(true, true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EventLogger.Log("PlaybackMgr class HandleSoundChange function got an exception = " + e.Message);
            }

            EventLogger.FunctionLog("PlaybackMgr", "HandleSoundChange", false);
        }

        /// <summary>
        /// Being async void, it cannot be awaited by the event source. The work is queued on the UI
        /// dispatcher, and if UIWraper.Dispatcher is null the event is dropped.
        /// </summary>
        public static async void MediaControl_SoundLevelChanged(object sender, object e)
        {
            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_SoundLevelChanged");
            if (bCannotUsed)
            {
                return;
            }
            if (UIWraper.Dispatcher != null)
            {
                await UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
                {
                    HandleSoundChange();
                }));
            }
            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_SoundLevelChanged", false);
        }

        /// <summary>
        /// Unlike the other buttons it is not gated by shouldDisableMCButtons. It calls
        /// HandlePlayStateChange(false) with doPlay left at true, which means an explicit play
        /// rather than a toggle.
        /// </summary>
        public static async void MediaControl_PlayPressed(object sender, object e)
        {
            if (bCannotUsed)
            {
                return;
            }

            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_PlayPressed");
            if (UIWraper.Dispatcher != null)
            {
                await UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
                {
                    HandlePlayStateChange(false);
                }));
            }
            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_PlayPressed", false);

        }

        /// <summary>
        /// Looks up the manager and queue on the UI thread, at the moment of the press. It
        /// refreshes the play/pause button first and then steps the queue with false as the first
        /// argument, where the next-track handler passes true. A null queue means nothing happens.
        /// </summary>
        public static async void MediaControl_PreviousTrackPressed(object sender, object e)
        {
            if (bCannotUsed)
            {
                return;
            }

            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_PreviousTrackPressed");
            if (shouldDisableMCButtons())
            {
                return;
            }
            if (UIWraper.Dispatcher != null)
            {
                await UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
                {
                    IPlaybackMgr mgr2 = PlaybackMgr.GetPlaybackMgrForMediaControl();
                    PlayqueueMgr currnetMgr = PlayqueueMgr.GetPlayQueueForMediaControl();
                    if (currnetMgr != null)
                    {
                        if (mgr2 != null && mgr2.IPlayView != null)
                        {
                            mgr2.IPlayView.UpdatePlayPause();
                        }

                        // A DMC image queue is marked PAUSE before the step.
                        if (currnetMgr.IsDmcPlayType && currnetMgr.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue)
                        {
                            currnetMgr.CurPlaybackStatus = PlaybackStatus.PAUSE;
                        }
                        currnetMgr.NextMedia_Handle(false, false);
                    }
                }));
            }
            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_PreviousTrackPressed", false);
        }

        /// <summary>
        /// Only a hidden window can disable the buttons; a visible window always returns false.
        /// When hidden, an empty music queue disables them, and a non-empty one disables them only
        /// when ShouldDoDmcPlayback is set. For example, a hidden window with five local music
        /// items keeps the buttons enabled.
        /// </summary>
        private static bool shouldDisableMCButtons()
        {
            if (CurrentWindowIsVisible == false)
            {
                if (PlayqueueMgr.MusicQueue.CurPlayQueue.Count > 0)
                {
                    if (PlayqueueMgr.ShouldDoDmcPlayback)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors MediaControl_PreviousTrackPressed, but passes true as NextMedia_Handle's first
        /// argument.
        /// </summary>
        public static async void MediaControl_NextTrackPressed(object sender, object e)
        {
            if (bCannotUsed)
            {
                return;
            }

            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_NextTrackPressed");
            if (shouldDisableMCButtons())
            {
                return;
            }
            if (UIWraper.Dispatcher != null)
            {
                await UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
                {
                    IPlaybackMgr mgr2 = PlaybackMgr.GetPlaybackMgrForMediaControl();
                    PlayqueueMgr currnetMgr = PlayqueueMgr.GetPlayQueueForMediaControl();
                    if (currnetMgr != null)
                    {
                        if (mgr2 != null && mgr2.IPlayView != null)
                        {
                            mgr2.IPlayView.UpdatePlayPause();
                        }

                        if (currnetMgr.IsDmcPlayType && currnetMgr.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue)
                        {
                            currnetMgr.CurPlaybackStatus = PlaybackStatus.PAUSE;
                        }
                        currnetMgr.NextMedia_Handle(true, false);
                    }
                }));
            }
            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_NextTrackPressed", false);
        }



        /// <summary>
        /// Stops through GetPlaybackMgrForMediaControl, so background music takes priority over a
        /// photo queue.
        /// </summary>
        public static async void MediaControl_StopPressed(object sender, object e)
        {
            if (bCannotUsed)
            {
                return;
            }

            if (shouldDisableMCButtons())
            {
                return;
            }
            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_StopPressed");
            if (UIWraper.Dispatcher != null)
            {
                await UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
                {
                    GetPlaybackMgrForMediaControl().Stop();
                }));
            }
            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_StopPressed", false);
        }

        /// <summary>
        /// Passes bAuto=true, so HandlePlayStateChange toggles according to the current queue
        /// status.
        /// </summary>
        private static async void MediaControl_PlayPauseTogglePressed(object sender, object e)
        {
            if (bCannotUsed)
            {
                return;
            }
            if (shouldDisableMCButtons())
            {
                return;
            }
            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_PlayPauseTogglePressed");
            if (UIWraper.Dispatcher != null)
            {
                await UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
                {
                    HandlePlayStateChange(true);
                }));
            }
            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_PlayPauseTogglePressed", false);
        }

        /// <summary>
        /// Passes bAuto=false and doPlay=false, which always requests a pause rather than a toggle.
        /// </summary>
        public static async void MediaControl_PausePressed(object sender, object e)
        {
            if (bCannotUsed)
            {
                return;
            }
            if (shouldDisableMCButtons())
            {
                return;
            }
            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_PausePressed");
            if (UIWraper.Dispatcher != null)
            {
                await UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
                {
                    HandlePlayStateChange(false, false);
                }));
            }
            EventLogger.FunctionLog("PlaybackMgr", "MediaControl_PausePressed", false);
        }

        /// <summary>
        /// Every button handler and the sound-level logic meet here. With bAuto the action toggles
        /// on the media-control queue's status. Without it, doPlay picks play or pause directly.
        /// Afterwards the view is told the resulting state.
        /// </summary>
        private static void HandlePlayStateChange(bool bAuto, bool doPlay = true)
        {
            EventLogger.FunctionLog("PlaybackMgr", "HandlePlayStateChange");
            IPlaybackMgr mgr = PlaybackMgr.GetPlaybackMgrForMediaControl();
            PlayqueueMgr currnetMgr = PlayqueueMgr.GetPlayQueueForMediaControl();
            // With no queue for the media controls there is nothing to act on.
            if (currnetMgr == null)
            {
                return;
            }
            // A queue holding a single image gets special handling. Under DMC, PAUSE returns,
            // STOPPED restarts DMC playback and returns, and PLAYING falls through. Without DMC it
            // returns unless the music queue has items.
            if ((PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue) && PlayqueueMgr.NowPlayQueue.CurPlayQueue.Count == 1)
            {
                if(PlayqueueMgr.NowPlayQueue.IsDmcPlayType)
                {
                    if (PlayqueueMgr.NowPlayQueue.CurPlaybackStatus == PlaybackStatus.PAUSE)
                    {
                        return;
                    }
                    else if (PlayqueueMgr.NowPlayQueue.CurPlaybackStatus == PlaybackStatus.STOPPED)
                    {
                        DmcPlaybackMgr.TheOnly.StartPlay();
                        return;
                    }
                }
                else if (PlayqueueMgr.MusicQueue == null || PlayqueueMgr.MusicQueue.CurPlayQueue.Count <= 0)
                {
                    return;
                }
            }
            if (bAuto)
            {
                if (currnetMgr.CurPlaybackStatus == PlaybackStatus.PLAYING)
                {
                    mgr.Pause(false);
                }
                else
                {
                    // Set when a failed engine is rebuilt and started, so that the plain Play call
                    // below is skipped.
                    bool engineReset = false;
                    if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue || PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
                    {
                        // A failed music or video engine is rebuilt through the view when one
                        // exists, or else directly, using the queue type as the music flag. It is
                        // then started with StartPlay instead of resumed.
                        if (MusicVideoPlaybackMgr.TheOnly.IsMediaFialedAndNeedResetEngine)
                        {
                            if (MusicVideoPlaybackMgr.TheOnly.iPlayView != null)
                            {
                                MusicVideoPlaybackMgr.TheOnly.IPlayView.ResetPlaybackElement();
                            }
                            else
                            {
                                MusicVideoPlaybackMgr.TheOnly.ResetPlaybackEngine();
                                MusicVideoPlaybackMgr.TheOnly.InitPlaybackEngine(PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue);
                            }
                            MusicVideoPlaybackMgr.TheOnly.StartPlay();
                            engineReset = true;
                        }
                    }
                    if (!engineReset)
                    {
                        //does restart when sound level changed
                        if (MusicVideoPlaybackMgr.TheOnly.getCurState() == Windows.UI.Xaml.Media.MediaElementState.Stopped)
                        {
                            PlayingItemRepresentationMgr.TheOnly.PlayingItemChanged();
                        }

                        mgr.Play();
                    }
                }
            }
            else
            {
                if (doPlay)
                {
                    // Resuming a video that is running at a rate other than 1, such as
                    // fast-forward, first restores normal speed and updates the view to PLAYING.
                    if (PlayqueueMgr.NowPlayQueue.IsVideoQueue() && MusicVideoPlaybackMgr.TheOnly.getPlayrate() != 1)
                    {
                        MusicVideoPlaybackMgr.TheOnly.setPlayrate(1);
                        if (MusicVideoPlaybackMgr.TheOnly.iPlayView != null)
                        {
                            MusicVideoPlaybackMgr.TheOnly.iPlayView.UpdateMediaStatus(PlaybackStatus.PLAYING, true);
                        }
                    }
                   
                    mgr.Play();
                }
                else
                {
                    mgr.Pause(false);
                }
            }

            // Collapses the outcome to two values, so STOPPED or any other status is shown to the
            // view as PAUSE.
            PlaybackStatus state = currnetMgr.CurPlaybackStatus == PlaybackStatus.PLAYING ? PlaybackStatus.PLAYING : PlaybackStatus.PAUSE;
            if (mgr.IPlayView != null)
            {
                mgr.IPlayView.UpdateMediaStatus(state, true);
            }
            EventLogger.FunctionLog("PlaybackMgr", "HandlePlayStateChange", false);
        }



        /// <summary>
        /// Writes to the static MediaControl properties, and any exception is swallowed.
        /// </summary>
        public static void SetMediaControlInfo(string name, string artist, Uri uri)
        {
            EventLogger.FunctionLog("PlaybackMgr", "SetMediaControlInfo");
            try
            {
                MediaControl.ArtistName = artist;
                MediaControl.TrackName = name;
                MediaControl.AlbumArt = uri;
            }
            catch (Exception)
            {

            }
            EventLogger.FunctionLog("PlaybackMgr", "SetMediaControlInfo", false);
        }

        /// <summary>
        /// With no current item the result is false. A local item counts as available only if it
        /// opens for reading. A DLNA item is false when it has no device or when
        /// CheckDlnaDevice(true) returns a non-empty string; a null or empty string leaves it true.
        /// Any other source type is true.
        /// </summary>
        public static async Task<bool> CheckCurrentFileAvailable(PlayqueueMgr mgr)
        {
            if (mgr.CurPlayingItem != null){
                bool result = true;
                if (mgr.CurPlayItemSourceType == MediaLibraryDef.Source_Type.Local_Media)
                {
                    var file = (StorageFile)((mgr.CurPlayingItem.MediaStorageItem as LocalStorageItem).LocalStorageFolder);
                    try
                    {
                        var stream = await file.OpenAsync(FileAccessMode.Read);
                        result = true;
                    }
                    catch
                    {
                        result = false;
                    }
                }
                else if (mgr.CurPlayItemSourceType == MediaLibraryDef.Source_Type.Dlna_Media)
                {
                    var item = mgr.CurPlayingItem.MediaStorageItem as DlnaMediaItem;
                    var engine = item.DlnaDev;
                    if (engine != null)
                    {
                        var url = await engine.CheckDlnaDevice(true);
                        if (!string.IsNullOrEmpty(url))
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                return result;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Resets and then initializes, in that order. bmusic is the same flag
        /// HandlePlayStateChange passes as whether the queue is a music queue.
        /// </summary>
        public static void ResetPlayElement(bool bmusic)
        {
           MusicVideoPlaybackMgr.TheOnly.ResetPlaybackEngine();
           MusicVideoPlaybackMgr.TheOnly.InitPlaybackEngine(bmusic);
        }

        /// <summary>
        /// Fills the transport-control display by source. With no current music item, or under DMC,
        /// common info is shown. A DMR item takes its details from its DmrSource. Other music uses
        /// its own metadata and a downloaded or extracted thumbnail.
        /// </summary>
        public static async void UpdateTileAndMediaControlInfoInfor()
        {
            EventLogger.FunctionLog("PlaybackBasePage", "UpdateTileAndMediaControlInfoInfor");

            AudioInformation musicInfo = PlayqueueMgr.MusicQueue.CurPlayingItem as AudioInformation;
            if (musicInfo != null)
            {

                if (PlayqueueMgr.NowPlayQueue.IsDmcPlayType)
                {
                    //不论是音乐还是图片都直接push
                    TransportControlMgr.SharedInstance.SetCommonDisplayInfo();
                }
                else if (PlayqueueMgr.NowPlayQueue.IsDmrPlayType)
                {
                    MediaCommonInformation temp = PlayqueueMgr.NowPlayQueue.CurPlayingItem;
                    if (temp.DmrSource != null)
                    {
                        string title = string.Empty, artist = string.Empty;
                        // The default image stays in place unless a thumbnail is fetched
                        // successfully.
                        Uri imageUri = new Uri(Constant._baseUri, "Images/Skin/common/music_default_thumb.png");
                        // For this renderer type the title comes from the media item's basic
                        // properties and the artist from its Properties. Album art is downloaded
                        // only when its URL parses as an absolute URI.
                        if (PlayqueueMgr.NowPlayQueue.PlayType == MediaLibraryDef.ePlayType.DMR_GallariaPlay)
                        {
                            Gallaria.DLNAWinRT.DlnaMediaItemPropertiesRT imageProperty = null;
                            if (temp.DmrSource is Gallaria.DLNAWinRT.SourceChangeRequestedEventArgs && ((temp.DmrSource as Gallaria.DLNAWinRT.SourceChangeRequestedEventArgs).MediaItem != null))
                            {
                                imageProperty = (temp.DmrSource as Gallaria.DLNAWinRT.SourceChangeRequestedEventArgs).MediaItem.Properties;
                                title = (temp.DmrSource as Gallaria.DLNAWinRT.SourceChangeRequestedEventArgs).MediaItem.GetMediaItemBasicProperties().Title;

                            }

                            if (imageProperty != null)
                            {
                                artist = imageProperty.Artist;
                                if (!string.IsNullOrEmpty(imageProperty.AlbumArtURL))
                                {
                                    Uri albumArtUri;
                                    if (Uri.TryCreate(imageProperty.AlbumArtURL, UriKind.Absolute, out albumArtUri))
                                    {
                                        // Set before the download, so a failed download leaves the
                                        // remote art URL in place rather than the default image.
                                        imageUri = albumArtUri;

                                        string tempImageName = "tempThumbnail.png";
                                        try
                                        {

                                            // ReplaceExisting overwrites the single
                                            // tempThumbnail.png shared by every thumbnail path in
                                            // this class.
                                            StorageFile saveFile = await ApplicationData.Current.LocalFolder.CreateFileAsync(tempImageName, CreationCollisionOption.ReplaceExisting);
                                            var backgroudnDownloader = new BackgroundDownloader();
                                            var DownloadOperation = backgroudnDownloader.CreateDownload(imageUri, saveFile);
                                            DownloadOperation.Priority = BackgroundTransferPriority.High;
                                            await DownloadOperation.StartAsync(); // Wait until the download is completed.
                                            imageUri = new Uri("ms-appdata:///local/" + tempImageName);
                                        }

                                        catch (Exception)
                                        {

                                        }
                                        tempImageName = null;
                                    }//end if 
                                }//end if 
                            }//end if 
                        }
                        else
                        {
                            //获取文件的标题和艺术家信息
                            if (temp.DmrSource is Windows.Media.PlayTo.SourceChangeRequestedEventArgs)
                            {
                                // Title and artist come from the PlayTo request's Title and
                                // Author.
                                title = (PlayqueueMgr.NowPlayQueue.CurPlayingItem.DmrSource as Windows.Media.PlayTo.SourceChangeRequestedEventArgs).Title;
                                artist = (PlayqueueMgr.NowPlayQueue.CurPlayingItem.DmrSource as Windows.Media.PlayTo.SourceChangeRequestedEventArgs).Author;
                                // When a thumbnail exists, its bytes are copied into the temp
                                // file, and the local copy is used only if every step succeeds.
                                if ((temp.DmrSource as Windows.Media.PlayTo.SourceChangeRequestedEventArgs).Thumbnail != null)
                                {

                                    string tempImageName = "tempThumbnail.png";
                                    try
                                    {
                                        using (var stream = await (temp.DmrSource as Windows.Media.PlayTo.SourceChangeRequestedEventArgs).Thumbnail.OpenReadAsync())
                                        {
                                            using (DataReader reader = new DataReader(stream))
                                            {
                                                // Reads the whole stream in one load, sized by
                                                // stream.Size.
                                                uint size = await reader.LoadAsync((uint)stream.Size);
                                                IBuffer buffer = reader.ReadBuffer(size);
                                                StorageFile saveFile = await ApplicationData.Current.LocalFolder.CreateFileAsync(tempImageName, CreationCollisionOption.ReplaceExisting);
                                                using (var newfile = await saveFile.OpenAsync(FileAccessMode.ReadWrite))
                                                {
                                                    using (var output = newfile.GetOutputStreamAt(0))
                                                    {
                                                        await output.WriteAsync(buffer);
                                                        await output.FlushAsync();
                                                    }
                                                }
                                            }
                                        }


                                        imageUri = new Uri("ms-appdata:///local/" + tempImageName);
                                    }
                                    catch
                                    {

                                    }


                                    tempImageName = null;

                                }//end if 
                            }//end if 
                        }

                        // Missing values fall back to the localized "Unknown" string before
                        // display.
                        if (String.IsNullOrEmpty(title))
                        {
                            title = AppResouceLibrary.ResourceLib.GetString("Unknown");
                        }

                        if (String.IsNullOrEmpty(artist))
                        {
                            artist = AppResouceLibrary.ResourceLib.GetString("Unknown");
                        }
                        TransportControlMgr.SharedInstance.SetMusicDisplayInfo(title, artist, imageUri);
                        title = null; artist = null; imageUri = null;
                    }//end if 
                }
                else
                {
                    // The title is used as stored, while artist and album go through
                    // GetNoneNullString.
                    var title = musicInfo.Title;
                    var artist = UIUtils.GetNoneNullString(musicInfo.Artist);
                    var album = UIUtils.GetNoneNullString(musicInfo.Album);
                    Uri uri_tile_music = new Uri(Constant._baseUri, "Images/default/music_default.png");
                    StorageFile thumbnailFile = null;
                    // While images are in front and music plays behind them, the controls are
                    // given the music engine's current state.
                    if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue && PlayqueueMgr.IsMusicPlaying())
                    {
                        TransportControlMgr.SharedInstance.UpdateTransportControlState(MusicVideoPlaybackMgr.TheOnly.mediaPlayer.CurrentState);
                    }
                    // DLNA and SkyDrive items download their thumbnail from ThumbMediaUri. Without
                    // that URI the default music image is kept.
                    if (musicInfo.IsDlnaSource() || musicInfo.IsSkyDriveSource())
                    {
                        Uri thumbUri = musicInfo.ThumbMediaUri;
                        if (thumbUri != null)
                        {
                            string tempImageName = "tempThumbnail.png";
                            try
                            {
                                try
                                {
                                    // Cancels and disposes the previous download's source. Errors
                                    // from that cleanup are ignored so that the new download still
                                    // starts.
                                    if (_cts != null)
                                    {
                                        _cts.Cancel();
                                        _cts.Dispose();
                                        _cts = null;
                                    }
                                }
                                catch
                                {

                                }
                                _cts = new CancellationTokenSource();
                                StorageFile saveFile = await ApplicationData.Current.LocalFolder.CreateFileAsync(tempImageName, CreationCollisionOption.ReplaceExisting);
                                var backgroudnDownloader = new BackgroundDownloader();
                                var DownloadOperation = backgroudnDownloader.CreateDownload(thumbUri, saveFile);
                                DownloadOperation.Priority = BackgroundTransferPriority.High;
                                // Awaiting with the token means a later call's Cancel ends this
                                // await with an exception, and the catch then keeps the default
                                // image.
                                await DownloadOperation.StartAsync().AsTask(_cts.Token);
                                uri_tile_music = new Uri("ms-appdata:///local/" + tempImageName);
                            }
                            catch (Exception)
                            {

                            }
                            tempImageName = null;
                        }
                    }
                    else if (musicInfo.MediaStorageItem != null && musicInfo.MediaStorageItem is LocalStorageItem)
                    {
                        
                        // Local files get their thumbnail from GetAudioThumbnailUri, which also
                        // falls back to the default image.
                        thumbnailFile = ((musicInfo.MediaStorageItem as LocalStorageItem).LocalStorageFolder) as StorageFile;
                        uri_tile_music = await GetAudioThumbnailUri(thumbnailFile);
                    }

                    // The current item is read again after the awaits. If it now has a different
                    // title, the method returns without updating, so a slow thumbnail for an
                    // earlier track cannot overwrite a newer one. A null item still updates.
                    musicInfo = PlayqueueMgr.MusicQueue.CurPlayingItem as AudioInformation;
                    if (musicInfo == null || musicInfo.Title == title)
                    {
                        TransportControlMgr.SharedInstance.SetMusicDisplayInfo(title, artist, uri_tile_music);
                        title = null; artist = null; uri_tile_music = null;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                // With no current music item, the common display info is shown.
                TransportControlMgr.SharedInstance.SetCommonDisplayInfo();
            }
            EventLogger.FunctionLog("PlaybackBasePage", "UpdateTileAndMediaControlInfoInfor", false);
        }

        /// <summary>
        /// Asks for a 256-pixel single-item thumbnail. An Icon-type result returns the default
        /// music image, while real art is copied into tempThumbnail.png and returned as an
        /// ms-appdata URI. Any exception along the way, including one from a null thumbnail
        /// reaching the stream call, also yields the default image.
        /// </summary>
        private static async Task<Uri> GetAudioThumbnailUri(StorageFile file)
        {
            ///bug_fix_av between wp7, add some code for handle exceptions
            Uri result = new Uri(Constant._baseUri, "Images/default/music_default.png");
            string tempImageName = "tempThumbnail.png";
            try
            {
                var fileProperty = await file.Properties.GetMusicPropertiesAsync();

                using (StorageItemThumbnail fileThumbnail = await file.GetThumbnailAsync(ThumbnailMode.SingleItem, 256, ThumbnailOptions.ResizeThumbnail))
                {
                    if (fileThumbnail != null && fileThumbnail.Type == ThumbnailType.Icon)
                    {
                        return result;
                    }

                    using (var input = fileThumbnail.GetInputStreamAt(0))
                    {
                        using (DataReader reader = new DataReader(input))
                        {
                            // Loads the thumbnail in a single read, sized by its reported Size.
                            uint size = await reader.LoadAsync((uint)fileThumbnail.Size);

                            IBuffer buffer = reader.ReadBuffer(size);
                            StorageFile saveFile = await ApplicationData.Current.LocalFolder.CreateFileAsync(tempImageName, CreationCollisionOption.ReplaceExisting);
                            using (var newfile = await saveFile.OpenAsync(FileAccessMode.ReadWrite))
                            {
                                using (var output = newfile.GetOutputStreamAt(0))
                                {
                                    await output.WriteAsync(buffer);
                                    
                                    await output.FlushAsync();

                                }
                            }
                        }
                    }
                }

                // Reached only after the bytes have been written and flushed.
                result = new Uri("ms-appdata:///local/" + tempImageName);
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
