/*
 * Keeps two shared playback queues, one for music and one for every other media type, and decides
 * which is in the foreground, which item plays and what comes next or before. Library views, web
 * links, local paths, open-with file lists and DLNA or Play To renderer requests all feed the
 * Create and Add methods. Those methods reset a queue, set its queue type first so items can be
 * filtered by it, fill it and clamp PlayingItemId. Navigation goes through NextMedia_Handle, which
 * combines repeat and random modes from the active playback manager with GetNextItemId and then
 * starts or stops playback. Each CountChanged event and each PlayingItemId assignment recomputes
 * the system Next and Previous buttons through UpdateMediaControl, and the play status setter also
 * drives MediaControl.IsPlaying. Static state such as NowPlayQueue and CurDmrDev is shared by both
 * instances, so the routing calls must run before the queue-building calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.Media;
using Windows.Media.Core;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using AirGetConfigure;
using AppResouceLibrary;
using CoreLib.Common;

namespace CoreLib
{
   /// <summary>
   /// The two static fields below create the instances this class itself makes; the constructor is
   /// protected, so only this class or a subclass can create more.
   /// </summary>
   public class PlayqueueMgr
    {
        /// <summary>
        /// Holds image, video and other non-music items. The CurPlayQueueType setter writes this
        /// instance's type whichever instance it is called on.
        /// </summary>
        private static readonly PlayqueueMgr noMusicQueue = new PlayqueueMgr();
        /// <summary>
        /// Holds music only and stays separate, so an image queue can be browsed while this one
        /// still has songs, which UpdateMediaControl and IsMusicPlaying both check.
        /// </summary>
        private static readonly PlayqueueMgr musicQueue = new PlayqueueMgr();

        /// <summary>
        /// Foreground queue, chosen by SetForegroundPlayQueue or GetPlayQueueForDmrPlay. Static
        /// field initializers run in text order, so noMusicQueue is already built when this starts
        /// as the non-music queue. UpdateMediaControl and ShouldDoDmcPlayback read this field, not
        /// the instance they are called on.
        /// </summary>
        public static PlayqueueMgr NowPlayQueue = NoMusicQueue;

        /// <summary>
        /// Items of the queue; the constructor subscribes to its CountChanged so the transport
        /// buttons follow additions and removals.
        /// </summary>
        private ObservableVector _curPlayQueue = new ObservableVector();
        /// <summary>
        /// Backing value of CurPlayQueueType; for the music instance it is written only when the
        /// setter runs on that instance.
        /// </summary>
        private MediaLibraryDef.ePlayQueueType _epqType = MediaLibraryDef.ePlayQueueType.NoneMedia_Queue;

        /// <summary>
        /// Item whose highlight was last turned on by SetPlayingItemBackgroundStatus, kept so the
        /// next call can turn it off again.
        /// </summary>
        private MediaCommonInformation lastPlayedItem;

        /// <summary>
        /// Starts as STOPPED; the CurPlaybackStatus setter reacts only when the value actually
        /// changes.
        /// </summary>
        private PlaybackStatus _status = PlaybackStatus.STOPPED;

        private MediaLibraryDef.ePlayType _playType;

        private MediaLibraryDef.Playback_From_ViewType _playback_From;

        private int _curRenderDev;

        /// <summary>
        /// Selected renderer device, shared by both queues; null or a local source type means local
        /// playback in IsDMPPlayback and ShouldDoDmcPlayback.
        /// </summary>
        private static DeviceInformation curDmrDev;

        /// <summary>
        /// Index of the current item in the queue. It is not clamped on assignment, so readers such
        /// as CurPlayingItem and GetItem range-check it themselves.
        /// </summary>
        private int _playingItemid;

        /// <summary>
        /// Duration of the current item in milliseconds; NextMedia_Handle fills it from
        /// Duration.Ticks / TimeSpan.TicksPerMillisecond when playback stops at the end of the
        /// list.
        /// </summary>
        private double _curItemDurbyMillionSeconds;

        /// <summary>
        /// Elapsed time of the current item on the same millisecond scale; NextMedia_Handle uses it
        /// to decide whether previous restarts the item, above 1000 for music and above 5000 for
        /// video.
        /// </summary>
        private double _curTimebyMillonSeconds;

        /// <summary>
        /// Compared against the item duration in IsMediaEnded; zero or below means the end cannot
        /// be confirmed.
        /// </summary>
        private double _maxTimebyMillonSeconds;

        private static bool canResetPlayQueue = true;

        /// <summary>
        /// Lets a previous request on a video skip the restart-current rule in NextMedia_Handle;
        /// the video branch there clears it again after computing the target.
        /// </summary>
        public static bool isSwipe = false;
        public static bool IsFilePickerOpened = false;

        public static IReadOnlyList<StorageFile> FilePickerFiles;

        public static bool IsOpenWith = false;
        /// <summary>
        /// Seconds; IsMediaEnded treats a video or song of this length or shorter as already ended.
        /// </summary>
        private int minDuration = 3;

        public static PlayqueueMgr NoMusicQueue
        {
            get { return noMusicQueue; }
        }
        public static PlayqueueMgr MusicQueue
        {
            get { return musicQueue; }
        }


        /// <summary>
        /// Picks the foreground queue for a queue type and makes it current. Under DMC playback to
        /// a remote renderer the chosen queue is marked DMC_Play. When the non-music queue takes
        /// over, any DMR music is stopped and the music queue is reset, which also sets it back to
        /// DMP_Play. Example: Image_Queue with a remote device selected gives NoMusicQueue in
        /// DMC_Play and an empty MusicQueue.
        /// </summary>
        public static PlayqueueMgr SetForegroundPlayQueue(MediaLibraryDef.ePlayQueueType mediaType)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "GetPlayQueue", true);

            if (mediaType == MediaLibraryDef.ePlayQueueType.Music_Queue)
                NowPlayQueue = MusicQueue;
            else
                NowPlayQueue = NoMusicQueue;

            // ShouldDoDmcPlayback reads NowPlayQueue, so it has to be evaluated after the
            // assignment above.
            if (PlayqueueMgr.ShouldDoDmcPlayback)
            {
                NowPlayQueue.PlayType = MediaLibraryDef.ePlayType.DMC_Play;

                if (NowPlayQueue != MusicQueue)
                {
                    if (MusicQueue.IsDmrPlayType)
                        MusicVideoPlaybackMgr.TheOnly.Stop();

                    MusicQueue.ResetPlayQueue();
                }
            }

            // The setter also writes NoMusicQueue's type, so both instances report this type when
            // NowPlayQueue is the music queue.
            NowPlayQueue.CurPlayQueueType = mediaType;

            EventLogger.FunctionLog("PlayqueueMgr", "GetPlayQueue", false);
            return NowPlayQueue;
        }

        /// <summary>
        /// Same routing for an item type: Music_type selects the music queue, and the stored type
        /// goes through GetPlayQueueType, so Doc_type becomes Doc_queue and unknown types become
        /// NoneMedia_Queue.
        /// </summary>
        public static PlayqueueMgr SetForegroundPlayQueue(MediaCommonInformation.eItemType mediaType)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "GetPlayQueue", true);

            if (mediaType == MediaCommonInformation.eItemType.Music_type)
                NowPlayQueue = MusicQueue;
            else
                NowPlayQueue = NoMusicQueue;

            if (PlayqueueMgr.ShouldDoDmcPlayback)
            {
                NowPlayQueue.PlayType = MediaLibraryDef.ePlayType.DMC_Play;

                if (NowPlayQueue != MusicQueue)
                {
                    if (MusicQueue.IsDmrPlayType)
                        MusicVideoPlaybackMgr.TheOnly.Stop();

                    MusicQueue.ResetPlayQueue();
                }
            }

            NowPlayQueue.CurPlayQueueType = GetPlayQueueType(mediaType);

            EventLogger.FunctionLog("PlayqueueMgr", "GetPlayQueue", false);
            return NowPlayQueue;
        }


        /// <summary>
        /// Routing used when this app acts as a renderer: the same queue choice and type mapping as
        /// SetForegroundPlayQueue, but without DMC marking or the music-queue reset; callers set
        /// PlayType afterwards.
        /// </summary>
        public static PlayqueueMgr GetPlayQueueForDmrPlay(MediaCommonInformation.eItemType mediaType)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "GetPlayQueue", true);

            if (mediaType == MediaCommonInformation.eItemType.Music_type)
                NowPlayQueue = MusicQueue;
            else
                NowPlayQueue = NoMusicQueue;

            NowPlayQueue.CurPlayQueueType = GetPlayQueueType(mediaType);

            EventLogger.FunctionLog("PlayqueueMgr", "GetPlayQueue", false);
            return NowPlayQueue;
        }

        /// <summary>
        /// Returns the queue the system transport controls act on: the music queue whenever it has
        /// items, else the non-music queue if it has items, else null, which callers must handle.
        /// </summary>
        public static PlayqueueMgr GetPlayQueueForMediaControl()
        {
            if (PlayqueueMgr.MusicQueue.CurPlayQueue.Count > 0)
                return PlayqueueMgr.MusicQueue;

            if (NoMusicQueue.CurPlayQueue.Count > 0)
                return NoMusicQueue;

            return null;
        }

        /// <summary>
        /// Runs once for each static instance. Because of this subscription, a count change in
        /// either queue refreshes the buttons for NowPlayQueue.
        /// </summary>
        protected PlayqueueMgr()
        {
            _curPlayQueue.CountChanged += _curPlayQueue_CountChanged;
        }

        private void _curPlayQueue_CountChanged(object sender, CountEventArgs e)
        {
            this.UpdateMediaControl();
        }

        /// <summary>
        /// Recomputes the system Next and Previous buttons from NowPlayQueue, whichever instance it
        /// is called on. An empty queue disables both. A single item enables both only when a
        /// repeat or random mode can replay it, and an image queue with songs waiting follows the
        /// music queue. Longer queues add the running-slideshow case and otherwise enable each
        /// button only if a neighbour exists in that direction.
        /// </summary>
        public void UpdateMediaControl()
        {
            // NowPlayQueue is a settable static field, so it and its vector are checked before
            // use.
            if (NowPlayQueue == null || NowPlayQueue.CurPlayQueue == null)
                return;

            int count = NowPlayQueue.CurPlayQueue.Count;
            if (count <= 0)
            {
                PlaybackMgr.IsMediaControlNextButtonEnabled = false;
                PlaybackMgr.IsMediaControlPrevButtonEnabled = false;
                return;
            }
            else if (count == 1)
            {
                // DMC playback keeps its own repeat and random settings, so DmcPlaybackMgr is
                // consulted here instead of the local manager.
                if (NowPlayQueue.IsDmcPlayType)
                {
                    if (NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue
                        && (DmcPlaybackMgr.TheOnly.MusicRepeatMode != eumRepeatStatus.RepeatOff
                        ||  DmcPlaybackMgr.TheOnly.RandomMode == eumRandomStatus.RandomOn))
                    {
                        PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                        PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                        return ;
                    }
                    else if(NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue
                        && DmcPlaybackMgr.TheOnly.VideoRepeatMode != eumRepeatStatus.RepeatOff)
                    {
                        PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                        PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                        return ;
                    }
                    else
                    {
                        PlaybackMgr.IsMediaControlNextButtonEnabled = false;
                        PlaybackMgr.IsMediaControlPrevButtonEnabled = false;
                        return;
                    }
                }

                // Local or DMR playback of a single song or video: repeat, or random for music,
                // keeps the buttons live because the same item can be played again.
                if (NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue
                        && (MusicVideoPlaybackMgr.TheOnly.MusicRepeatMode != eumRepeatStatus.RepeatOff
                        || MusicVideoPlaybackMgr.TheOnly.RandomMode == eumRandomStatus.RandomOn))
                {
                    PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                    PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                    return;
                }
                else if (NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue
                    && MusicVideoPlaybackMgr.TheOnly.VideoRepeatMode != eumRepeatStatus.RepeatOff)
                {
                    PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                    PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                    return;
                }
                else if (NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue 
                    && MusicQueue !=null && MusicQueue.CurPlayQueue.Count >0)
                {
                    if (MusicVideoPlaybackMgr.TheOnly.MusicRepeatMode != eumRepeatStatus.RepeatOff
                        || MusicVideoPlaybackMgr.TheOnly.RandomMode == eumRandomStatus.RandomOn)
                    {
                        PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                        PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                        return;
                    }
                    else
                    {
                        PlaybackMgr.IsMediaControlNextButtonEnabled = false;
                        PlaybackMgr.IsMediaControlPrevButtonEnabled = false;
                        // HasNextItem is called on MusicQueue, so the answer comes from the song
                        // position, not the image position.
                        if (MusicQueue.HasNextItem(true))
                            PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                        if (MusicQueue.HasNextItem(false))
                            PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                        return;
                    }
                }
                else
                {
                    PlaybackMgr.IsMediaControlNextButtonEnabled = false;
                    PlaybackMgr.IsMediaControlPrevButtonEnabled = false;
                    return;
                }
            }
            {
                // Reached only with two or more items, because every path of the two branches
                // above returns.
                if (NowPlayQueue.IsDmcPlayType)
                {
                    if (NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue
                        && (DmcPlaybackMgr.TheOnly.MusicRepeatMode != eumRepeatStatus.RepeatOff
                        || DmcPlaybackMgr.TheOnly.RandomMode == eumRandomStatus.RandomOn))
                    {
                        PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                        PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                        return ;
                    }else if (NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue
                        && DmcPlaybackMgr.TheOnly.VideoRepeatMode != eumRepeatStatus.RepeatOff)
                    {
                        PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                        PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                        return ;
                    }
                    else if(NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue
                        && !PlayqueueMgr.IsMusicPlaying()
                        && NowPlayQueue.CurPlaybackStatus == PlaybackStatus.PLAYING)
                    {
                        PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                        PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                        return;
                    }
                    else
                    {
                        // Otherwise each button depends on a neighbour existing: with 3 items and
                        // PlayingItemId 0, Next is enabled and Previous disabled.
                        PlaybackMgr.IsMediaControlNextButtonEnabled = false;
                        PlaybackMgr.IsMediaControlPrevButtonEnabled = false;
                        if (NowPlayQueue.HasNextItem(true))
                            PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                        if (NowPlayQueue.HasNextItem(false))
                            PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                        return;
                    }
                }

                if (NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue
                        && (MusicVideoPlaybackMgr.TheOnly.MusicRepeatMode != eumRepeatStatus.RepeatOff
                        || MusicVideoPlaybackMgr.TheOnly.RandomMode == eumRandomStatus.RandomOn))
                {
                    PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                    PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                    return;
                }
                else if (NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue
                    && MusicVideoPlaybackMgr.TheOnly.VideoRepeatMode != eumRepeatStatus.RepeatOff)
                {
                    PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                    PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                    return;
                }else if (NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue
                        && !PlayqueueMgr.IsMusicPlaying()
                        && NowPlayQueue.CurPlaybackStatus == PlaybackStatus.PLAYING)
                {
                    PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                    PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                    return;
                }
                else if (NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue
                    && MusicQueue !=null && MusicQueue.CurPlayQueue.Count >0)
                {
                    if (MusicVideoPlaybackMgr.TheOnly.MusicRepeatMode != eumRepeatStatus.RepeatOff
                        || MusicVideoPlaybackMgr.TheOnly.RandomMode == eumRandomStatus.RandomOn)
                    {
                        PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                        PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                        return;
                    }
                    else
                    {
                        PlaybackMgr.IsMediaControlNextButtonEnabled = false;
                        PlaybackMgr.IsMediaControlPrevButtonEnabled = false;
                        if (MusicQueue.HasNextItem(true))
                            PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                        if (MusicQueue.HasNextItem(false))
                            PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                        return;
                    }
                }
                else
                {
                    // Plain list navigation without repeat: 4 items at index 3 leave Next off and
                    // Previous on.
                    PlaybackMgr.IsMediaControlNextButtonEnabled = false;
                    PlaybackMgr.IsMediaControlPrevButtonEnabled = false;
                    if (NowPlayQueue.HasNextItem(true))
                        PlaybackMgr.IsMediaControlNextButtonEnabled = true;
                    if (NowPlayQueue.HasNextItem(false))
                        PlaybackMgr.IsMediaControlPrevButtonEnabled = true;
                    return;
                }
            }
        }

        public ObservableVector CurPlayQueue
        {
            get { return _curPlayQueue; }
            set { _curPlayQueue = value; }
        }
        public MediaCommonInformation LastPlayedItem
        {
            get { return lastPlayedItem; }
            set { lastPlayedItem = value; }
        }

        /// <summary>
        /// Moves the playing highlight: it hides it on the remembered item, remembers the current
        /// one, then shows it there. The order matters because LastPlayedItem is overwritten in
        /// between. With PlayingItemId out of range CurPlayingItem is null, so the old highlight is
        /// only hidden.
        /// </summary>
        public static void SetPlayingItemBackgroundStatus(PlayqueueMgr mgr)
        {
            if (mgr.LastPlayedItem != null)
            {
                mgr.LastPlayedItem.PlaybackBackgroundVisibility = Visibility.Collapsed;
            }
            mgr.LastPlayedItem = mgr.CurPlayingItem;
      
            if (mgr.CurPlayingItem != null)
            {
                mgr.CurPlayingItem.PlaybackBackgroundVisibility = Visibility.Visible;
            }
        }
         
        /// <summary>
        /// Written by the Create, reset and renderer paths; the Is*PlayType properties and
        /// ShouldDoDmcPlayback derive from it.
        /// </summary>
        public MediaLibraryDef.ePlayType PlayType
        {
            get { return _playType; }
            set { _playType = value; }
        }

        public MediaLibraryDef.Playback_From_ViewType Playback_From
        {
            get { return _playback_From; }
            set { _playback_From = value; }
        }

        public int CurRenderDev
        {
            get { return _curRenderDev; }
            set { _curRenderDev = value; }
        }

        public static DeviceInformation CurDmrDev
        {
            get { return curDmrDev; }
            set { curDmrDev = value; }
        }

        /// <summary>
        /// True when no renderer is selected or the selected one is a local source; bookmark
        /// reading and removal happen only in that case.
        /// </summary>
        private bool IsDMPPlayback
        {
            get
            {
                // 本地播放
                if (CurDmrDev == null || CurDmrDev.SourceDevice_Type == MediaLibraryDef.Source_Type.Local_Media)
                    return true;

                return false;
            }
        }


        /// <summary>
        /// Every assignment, even of the same value, refreshes the transport buttons through
        /// UpdateMediaControl.
        /// </summary>
        public int PlayingItemId
        {
            get { return _playingItemid; }
            set
            {
                _playingItemid = value;
                UpdateMediaControl();
            }
        }
        public double CurItemDurbyMillionSeconds
        {
            get { return _curItemDurbyMillionSeconds; }
            set { _curItemDurbyMillionSeconds = value; }
        }

        public double CurTimebyMillonSeconds
        {
            get { return _curTimebyMillonSeconds; }
            set { _curTimebyMillonSeconds = value; }
        }
        public double MaxTimeByMillonSeconds
        {
            get { return _maxTimebyMillonSeconds; }
            set { _maxTimebyMillonSeconds = value; }
        }
        /// <summary>
        /// Writes always go to NoMusicQueue's field, and to MusicQueue's field only when set on
        /// MusicQueue. Setting it on NoMusicQueue leaves the music queue's type alone, while
        /// setting it on MusicQueue overwrites both.
        /// </summary>
        public MediaLibraryDef.ePlayQueueType CurPlayQueueType
        {
            get { return _epqType; }
            set
            {
                NoMusicQueue._epqType = value;
                if (this == MusicQueue)
                {
                    _epqType = value;
                }

                CoreLib.Utils.TestDebug("*CurPlayQueueType:" + NoMusicQueue._epqType.ToString());
            }
        }


        public bool IsVideoQueue()
        {
            bool bRet = false;
            if (this.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
            {
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// True when songs are queued and playback is not going to a DMC renderer; used so the
        /// music queue owns the transport controls while images are shown.
        /// </summary>
        public static bool IsMusicPlaying()
        {
            bool result = false;
            if (PlayqueueMgr.MusicQueue._curPlayQueue.Count > 0 && !PlayqueueMgr.ShouldDoDmcPlayback)
                result = true;
            return result;
        }

        /// <summary>
        /// Only a real change has an effect: it updates MediaControl.IsPlaying, and for the
        /// non-music queue or a DMC music queue it posts a UI-thread call that activates or
        /// releases the TLK state in StatesMgr.
        /// </summary>
        public PlaybackStatus CurPlaybackStatus
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;

                    updateMediaControlState(value);
                    // && binds tighter than ||, so this reads as: not the music queue, or the
                    // music queue in DMC mode.
                    if (!this.Equals(PlayqueueMgr.MusicQueue)
                        || this.Equals(musicQueue) && IsDmcPlayType)
                    {
                        UIWraper.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal
                            , () =>
                            {
                                // Reads the field when the posted call runs, not the value passed
                                // to the setter, so a later status change made before it runs
                                // wins.
                                if (_status == PlaybackStatus.PLAYING)
                                {
                                    StatesMgr.TheOnly.TLK_Active();
                                }
                                else
                                {
                                    StatesMgr.TheOnly.TLk_Release();
                                }
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Sets MediaControl.IsPlaying for DMC playback and for local image queues, and leaves
        /// local music and video queues alone. A local image queue gives way while music is
        /// playing, so the song's state stays on the system controls.
        /// </summary>
        private void updateMediaControlState(PlaybackStatus value)
        {
            if (IsDmpPlayType && CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue && PlayqueueMgr.IsMusicPlaying())
                return;

            if (IsDmcPlayType
                || (IsDmpPlayType && CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue))
            {
                if (value != PlaybackStatus.PLAYING)
                {
                    MediaControl.IsPlaying = false;
                }
                else
                {
                    MediaControl.IsPlaying = true;
                }
            }
        }

        public bool IsPlayingItem
        {
            get
            {
                bool bRet = false;
                if (this.CurPlaybackStatus == PlaybackStatus.PLAYING)
                {
                    bRet = true;
                }

                return bRet;

            }
        }

        /// <summary>
        /// Decides whether the current item has reached its end. Songs and videos of minDuration
        /// seconds or less count as ended at once. Otherwise the end is accepted when duration and
        /// max time are both positive and differ by at most 3000 ms. Example: duration 120000 and
        /// max 118500 differ by 1500, so true; a max of 100000 leaves 20000, so false.
        /// </summary>
        public bool IsMediaEnded()
        {
            if (this.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
            {
                if ((this.CurPlayingItem as VideoInformation).Duration.TotalSeconds <= minDuration)
                {
                    return true;
                }
            }

            if (this.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue)
            {
                if ((this.CurPlayingItem as AudioInformation).Duration.TotalSeconds <= minDuration)
                {
                    return true;
                }
            }

            // Without a max time there is nothing to compare against, so the item is not treated
            // as ended.
            if (_maxTimebyMillonSeconds <= 0)
                return false;
            //if timer is faster then vedio  3s (3000ms)
            if ((_curItemDurbyMillionSeconds - _maxTimebyMillonSeconds) > 3000)
            {
                return false;
            }
            else if ((_curItemDurbyMillionSeconds > 0) && (_maxTimebyMillonSeconds > 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null for an index outside the queue, and also for an element that is not
        /// MediaCommonInformation because of the as cast.
        /// </summary>
        public MediaCommonInformation GetItem(int index)
        {
            MediaCommonInformation item = null;

            if (index >= 0 && index < CurPlayQueue.Count)
            {
                item = CurPlayQueue[index] as MediaCommonInformation;
            }

            return item;
        }

        /// <summary>
        /// Same bounds check using PlayingItemId; after ResetPlayQueue the index is 0 on an empty
        /// queue, so this returns null.
        /// </summary>
        public MediaCommonInformation CurPlayingItem
        {
            get
            {
                MediaCommonInformation item = null;

                if (this.PlayingItemId >= 0 && this.PlayingItemId < CurPlayQueue.Count)
                {
                    item = CurPlayQueue[this.PlayingItemId] as MediaCommonInformation;
                }

                return item;
            }
        }

        /// <summary>
        /// A DMR session always reports DLNA; otherwise an item without storage information counts
        /// as local.
        /// </summary>
        public MediaLibraryDef.Source_Type CurPlayItemSourceType
        {
            get
            {
                if (IsDmrPlayType)
                    return MediaLibraryDef.Source_Type.Dlna_Media;

                if (CurPlayingItem == null || CurPlayingItem.MediaStorageItem == null)
                    return MediaLibraryDef.Source_Type.Local_Media;

                return CurPlayingItem.MediaStorageItem.SourceType;
            }
        }

        /// <summary>
        /// Returns the queue to an empty, stopped, local state. Status goes to STOPPED first, so
        /// its setter can update MediaControl and the TLK state while the items still exist.
        /// Setting PlayingItemId to 0 also refreshes the buttons. CurPlayQueueType and
        /// RandomRecordList are not touched.
        /// </summary>
        public void ResetPlayQueue()
        {
            EventLogger.FunctionLog("PlayqueueMgr", "ResetPlayQueue", true);
            CurPlaybackStatus = PlaybackStatus.STOPPED;

            this.CurTimebyMillonSeconds = 0;
            this.PlayingItemId = 0;

            CurPlayQueue.Clear();

            this.Playback_From = MediaLibraryDef.Playback_From_ViewType.DEFAULTLIBRARY_VIEW;
            // Any DMC or DMR play type is dropped here, so callers that need one set PlayType
            // after this call, as the renderer paths do.
            PlayType = MediaLibraryDef.ePlayType.DMP_Play;
            // Forces a full garbage collection after the items have been dropped.
            System.GC.Collect();
            EventLogger.FunctionLog("PlayqueueMgr", "ResetPlayQueue", false);
        }

        public static bool CanResetPlayQueue
        {
            get { return canResetPlayQueue; }
            set { canResetPlayQueue = value; }
        }

        /// <summary>
        /// Appends without checking the type, duplicates or the current queue type.
        /// </summary>
        public void AddtoPlayQueue(MediaCommonInformation item)
        {
            this.CurPlayQueue.Add(item);
        }

        /// <summary>
        /// Appends the view's selected items in Title order and skips those whose item type does
        /// not map to this queue's type; the queue is not cleared and PlayingItemId is unchanged.
        /// </summary>
        public void AddToPlayingQueue(ListViewBase mediaView)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "AddToPlayingQueue", true);

            IEnumerable<MediaCommonInformation> selectedItems = mediaView.SelectedItems.AsEnumerable().Cast<MediaCommonInformation>().OrderBy(Instance => Instance.Title).ToList();

            foreach (MediaCommonInformation item in selectedItems)
            {
                if (CurPlayQueueType == GetPlayQueueType(item.ItemType))
                {
                    this.CurPlayQueue.Add(item);
                }
            }
            EventLogger.FunctionLog("PlayqueueMgr", "AddToPlayingQueue", false);
        }

        /// <summary>
        /// Builds a queue from a view and starts at playIndex. The type is set before the reset and
        /// the fill because AddtoPlayQueue filters by CurPlayQueueType, and ResetPlayQueue leaves
        /// the type in place. An out-of-range index falls back to 0: with 3 items, playIndex 5
        /// becomes 0.
        /// </summary>
        public void CreatePlayQueue(ListViewBase mediaView, bool isClickEnter
            ,MediaLibraryDef.ePlayQueueType mediaType, int playIndex = 0)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueue", true);
            this.CurPlayQueueType = mediaType;
            this.ResetPlayQueue();
            this.AddtoPlayQueue(mediaView, isClickEnter);
            this.PlayingItemId = playIndex;
            // On an empty queue Count - 1 is -1, so any index falls back to 0.
            if (this.PlayingItemId < 0 || this.PlayingItemId > (this.CurPlayQueue.Count - 1))
            {
                this.PlayingItemId = 0;
            }
            this.InitDmcPhotoPlaybackStatus();
            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueue", false);

        }

        /// <summary>
        /// Variant that starts at the clicked item. Entering a video by click queues only that
        /// video; every other case fills the queue from the view. The index comes from the clicked
        /// item's position if it made it into the queue, and otherwise stays 0 from the reset.
        /// </summary>
        public void CreatePlayQueue(ListViewBase mediaView, bool isClickEnter
            ,MediaLibraryDef.ePlayQueueType mediaType, MediaCommonInformation clickedItem = null)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueue", true);
            this.CurPlayQueueType = mediaType;
            this.ResetPlayQueue();
            if (isClickEnter && clickedItem != null && mediaType== MediaLibraryDef.ePlayQueueType.Video_Queue)
            {
                if (CurPlayQueueType == GetPlayQueueType(clickedItem.ItemType))
                {
                    this.CurPlayQueue.Add(clickedItem);
                }
            }
            else
            {
                this.AddtoPlayQueue(mediaView, isClickEnter);
            }

            if (isClickEnter && clickedItem != null && this.CurPlayQueue.Contains(clickedItem))
            {
                this.PlayingItemId = this.CurPlayQueue.IndexOf(clickedItem);
            }

            if (this.PlayingItemId < 0 || this.PlayingItemId > (this.CurPlayQueue.Count - 1))
            {
                this.PlayingItemId = 0;
            }
            
            this.InitDmcPhotoPlaybackStatus(isClickEnter);
            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueue", false);
        }

        /// <summary>
        /// For a click-started image queue sent to a DMC renderer, sets gapless playback on the
        /// active playback manager and records STOPPED as the last status used when changing
        /// renderer.
        /// </summary>
        private void InitDmcPhotoPlaybackStatus(bool isClickEnter = true)
        {
            if (isClickEnter && ShouldDoDmcPlayback && CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue)
            {
                var mgr = PlaybackMgr.GetPlaybackMgr();
                mgr.InfoForChangeRenderer.EnableGaplessPlayback = true;
                mgr.InfoForChangeRenderer.LastPlaybackStatus = PlaybackStatus.STOPPED;
            }
            
        }

        /// <summary>
        /// Builds the queue from a group's items instead of a view. A video with a clicked item
        /// queues just that item, even when isClickEnter is false; otherwise every group item whose
        /// type maps to the queue type is added.
        /// </summary>
        public void CreatePlayQueue(ObservableVector groupSource, bool isClickEnter, MediaLibraryDef.ePlayQueueType mediaType, MediaCommonInformation clickedItem = null)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueue3", true);

            this.CurPlayQueueType = mediaType;
            this.ResetPlayQueue();

            if (mediaType == MediaLibraryDef.ePlayQueueType.Video_Queue && clickedItem != null)
            {
                if (CurPlayQueueType == GetPlayQueueType(clickedItem.ItemType))
                {
                    this.CurPlayQueue.Add(clickedItem);
                }
            }
            else
            {
                // foreach casts each element to MediaCommonInformation, so an element of another
                // class throws InvalidCastException.
                foreach (MediaCommonInformation item in groupSource)
                {
                    if (CurPlayQueueType == GetPlayQueueType(item.ItemType))
                    {
                        this.CurPlayQueue.Add(item);
                    }
                }
            }
            if (isClickEnter && clickedItem != null && this.CurPlayQueue.Contains(clickedItem))
            {
                this.PlayingItemId = this.CurPlayQueue.IndexOf(clickedItem);
            }

            if (this.PlayingItemId < 0 || this.PlayingItemId > (this.CurPlayQueue.Count - 1))
            {
                this.PlayingItemId = 0;
            }
            this.InitDmcPhotoPlaybackStatus(isClickEnter);
            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueue3", false);
        }

        /// <summary>
        /// Builds a one-image queue for a web address; other item types leave the queue empty after
        /// the reset. new Uri throws UriFormatException for a string that is not an absolute URI.
        /// The PAUSE status goes through the setter and so updates the system controls.
        /// </summary>
        public void CreatePlayQueueFromWebURL(string webPath, MediaCommonInformation.eItemType eType)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueueFromWebURL", true);
            this.ResetPlayQueue();

            // Set after ResetPlayQueue because the reset restores the default library view.
            this.Playback_From = MediaLibraryDef.Playback_From_ViewType.WEB_URL;

            if (eType == MediaCommonInformation.eItemType.Image_type)
            {
                ImageInformation item = new ImageInformation();
                item.WebURL = new Uri(webPath);
                item.Path = webPath;
                item.Name = "uploaded.jpg";
                this.CurPlayQueue.Add(item);
                this.CurPlayQueueType = MediaLibraryDef.ePlayQueueType.Image_Queue;

                this.CurPlaybackStatus = PlaybackStatus.PAUSE;
            }

            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueueFromWebURL", false);

        }

        /// <summary>
        /// Queues one object of any kind and starts at index 0. Here the type is set after the
        /// reset, and nothing is filtered against it.
        /// </summary>
        public void CreatePlayQueueForSingleItem(object item, MediaLibraryDef.ePlayQueueType mediaType)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueueForSingleItem", true);
            this.ResetPlayQueue();
            this.CurPlayQueueType = mediaType;

            CurPlayQueue.Add(item);

            this.PlayingItemId = 0;
            this.InitDmcPhotoPlaybackStatus();
            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueueForSingleItem", false);
        }
        /// <summary>
        /// Leaves an empty queue of the given type for callers that add the items themselves.
        /// </summary>
        public void CreatePlayQueue(MediaLibraryDef.ePlayQueueType mediaType)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueue", true);
            this.ResetPlayQueue();
            this.CurPlayQueueType = mediaType;
            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueue", false);
        }

        /// <summary>
        /// Fills the queue from a list view. With isClickEnter the whole data vector of the current
        /// task and view type is used, not the control's items; otherwise only the selected items
        /// are used. In both cases items whose type does not map to CurPlayQueueType are skipped.
        /// </summary>
        public void AddtoPlayQueue(ListViewBase mediaView, bool isClickEnter)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "AddtoPlayQueue", true);

            if (isClickEnter)
            {
                ObservableVector items = MediaDataService.GetMediaService(
                                StatesMgr.TheOnly.CurTaskType, StatesMgr.TheOnly.CurViewType).GetDataVector();

                // In the artist songs view a single entry is cast to IMediaGroupInfo, and its
                // sub-list holds the songs that get queued.
                if ((StatesMgr.TheOnly.CurViewType == MediaLibraryDef.eViewType.TYPE_ARTIST_SONGS_VIEW)
                    && items != null && items.Count == 1)
                {
                    items = (items[0] as IMediaGroupInfo).SubDataContainer.dataList;
                }

                foreach (MediaCommonInformation item in items)
                {
                    if (CurPlayQueueType == GetPlayQueueType(item.ItemType))
                    {
                        this.CurPlayQueue.Add(item);
                    }
                }
            }
            else
            {
                if (mediaView.SelectedItems != null && mediaView.SelectedItems.Count > 0)
                {
                    List<object> list = mediaView.SelectedItems.ToList();

                    if (list.Count > 1)
                    {
                        // Sorting by index in the view gives display order instead of
                        // SelectedItems order; a single item needs no sort.
                        list = list.OrderBy((selectItem) => { return mediaView.Items.IndexOf(selectItem); }).ToList();
                    }
                    
                    foreach (MediaCommonInformation item in list )
                    {
                        if (CurPlayQueueType == GetPlayQueueType(item.ItemType))
                        {
                            this.CurPlayQueue.Add(item);
                        }
                    }
                }
            }

            EventLogger.FunctionLog("PlayqueueMgr", "AddtoPlayQueue", false);
        }

        /// <summary>
        /// Checks whether PlayingItemId is inside the queue on one side: for next not past the last
        /// index, for previous not negative. With 5 items, ids 0 to 4 pass both.
        /// </summary>
        public bool HasItem(bool isNext)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "HasItem", true);

            bool bRet = false;
            if (isNext)
            {
                if (this.PlayingItemId <= this.CurPlayQueue.Count - 1)
                {
                    bRet = true;
                }
            }
            else
            {
                if (this.PlayingItemId >= 0)
                { 
                    bRet = true;
                }
            }

            EventLogger.FunctionLog("PlayqueueMgr", "HasItem", false);
            return bRet;
        }

        /// <summary>
        /// Checks whether a neighbour exists in the chosen direction. Next needs PlayingItemId at
        /// most Count - 2, previous needs at least 1. With 5 items, id 3 has a next and id 4 does
        /// not, and id 0 has no previous. An empty queue gives -2 as the bound, so there is no
        /// next.
        /// </summary>
        public bool HasNextItem(bool isNext)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "HasNextItem", true);
            bool bRet = false;
            if (isNext)
            {
                if (this.PlayingItemId <= this.CurPlayQueue.Count - 2)
                {
                    bRet = true;
                }
            }
            else
            {
                if (this.PlayingItemId >= 1)
                {
                    bRet = true;
                }
            }
            EventLogger.FunctionLog("PlayqueueMgr", "HasNextItem", false);
            return bRet;
        }

        /// <summary>
        /// Returns the adjacent index, or -1 when HasNextItem finds no neighbour, without any
        /// repeat handling. With 4 items at id 2, next gives 3 and previous gives 1; at id 3, next
        /// gives -1.
        /// </summary>
        public int GetNextPlayID(bool isNext)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "GetNextPlayID", true);
            int iRet = this.PlayingItemId;

            if (HasNextItem(isNext) == false)
            {
                EventLogger.FunctionLog("PlayqueueMgr", "GetNextPlayID", false);
                return -1;
            }

            if (isNext)
            {
                if (this.PlayingItemId < this.CurPlayQueue.Count - 1)
                {
                    iRet = iRet + 1;
                }
                else
                {
                    iRet = 0;
                }
            }
            else
            {
                if (this.PlayingItemId > 0)
                {
                    iRet = iRet - 1;
                }
            }
            EventLogger.FunctionLog("PlayqueueMgr", "GetNextPlayID", false);
            return iRet;
        }

        /// <summary>
        /// Picks the next song index. Random and repeat modes come from MusicVideoPlaybackMgr or
        /// DmcPlaybackMgr depending on the active playback manager. Random mode uses an exact type
        /// match, while repeat mode also accepts PhotoPlaybackMgr. As a DMR both modes are forced
        /// off. Random mode returns an index not yet used in this round; otherwise GetNextItemId
        /// applies the repeat mode.
        /// </summary>
        private int MusicNextMedia_handle(bool isNext, bool isAutoNext = false)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "MusicNextMedia_handle", true);
            eumRandomStatus randomMode = PlaybackMgr.GetPlaybackMgr().GetType().Equals(typeof(MusicVideoPlaybackMgr))
                                                  ? MusicVideoPlaybackMgr.TheOnly.RandomMode : DmcPlaybackMgr.TheOnly.RandomMode;
            eumRepeatStatus repeatMode;
            if (PlaybackMgr.GetPlaybackMgr() is PhotoPlaybackMgr || PlaybackMgr.GetPlaybackMgr() is MusicVideoPlaybackMgr)
            {
                repeatMode = MusicVideoPlaybackMgr.TheOnly.MusicRepeatMode;
            }
            else
            {
                repeatMode = DmcPlaybackMgr.TheOnly.MusicRepeatMode;
            }

            if (IsDmrPlayType)
            {
                randomMode = eumRandomStatus.RandomOff;
                repeatMode = eumRepeatStatus.RepeatOff;
            }
            
            // Random play runs in rounds: when RandomRecordList holds as many entries as the queue
            // has items, it is cleared and a new round starts. With 3 songs picked as 2, 0, 1, the
            // fourth call clears the list and any index may follow. The retry loop ends because a
            // list shorter than the queue leaves at least one index free.
            if (randomMode == eumRandomStatus.RandomOn)
            {
                Random rd = new Random();
                int randomId = rd.Next(0, CurPlayQueue.Count);
                if (RandomRecordList.Count >= CurPlayQueue.Count)
                {
                    RandomRecordList.Clear();
                }

                while (RandomRecordList.Contains(randomId))
                {
                    randomId = rd.Next(0, CurPlayQueue.Count);
                }
                if (!RandomRecordList.Contains(randomId))
                {
                    RandomRecordList.Add(randomId);
                }
                EventLogger.FunctionLog("PlayqueueMgr", "MusicNextMedia_handle", false);
                return randomId;
            }
            else
            {
                EventLogger.FunctionLog("PlayqueueMgr", "MusicNextMedia_handle", false);
                return GetNextItemId(isNext, repeatMode, isAutoNext);
            } 
        }

        /// <summary>
        /// Indices already chosen in the current random round; kept per instance and not cleared by
        /// ResetPlayQueue.
        /// </summary>
        private List<int> RandomRecordList = new List<int>();

        /// <summary>
        /// Moves to the next or previous item and then starts or stops playback. The target index
        /// comes from rules for each queue type. An index outside the queue means the end of the
        /// list: playback stops, the highlight moves and, except for video, the playback view
        /// closes. A valid index is stored and played. isAutoNext selects the end-of-list
        /// behaviour: -1 instead of staying put when repeat is off.
        /// </summary>
        public void NextMedia_Handle(bool isNext, bool isAutoNext = false, bool isSlideShow = false)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "NextMedia_Handle", true);

            // Dialogs are cancelled unless a music queue is stepped while the active view is the
            // image playback view, which is recognised by its full type name.
            if(!(CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue
                && PlaybackMgr.GetPlaybackMgr().IPlayView != null
                && PlaybackMgr.GetPlaybackMgr().IPlayView.GetType().FullName=="AirGet.ImagePlaybackView"))
            {
                Utils.CancelDialog(false);
            }

            // Nothing to move to; this returns before the closing log call.
            if(CurPlayQueue.Count == 0)
            {
                return;
            }

            int iRet = -1;
            if (CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue)
            {
                // Previous on a song more than 1000 ms in restarts the same song instead of going
                // back.
                if (!isNext && NowPlayQueue.CurTimebyMillonSeconds > 1000)
                {
                    iRet = NowPlayQueue.PlayingItemId;
                }
                else
                {
                    iRet = MusicNextMedia_handle(isNext, isAutoNext);
                }
            }
            else if (CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
            {
                // For video the restart threshold is 5000 ms, and a swipe always moves to the
                // other item.
                if (!isSwipe && !isNext && NowPlayQueue.CurTimebyMillonSeconds > 5000)
                {
                    iRet = NowPlayQueue.PlayingItemId;
                }
                else
                {
                    eumRepeatStatus repeatMode = PlaybackMgr.GetPlaybackMgr().GetType().Equals(typeof(MusicVideoPlaybackMgr))
                                                        ? MusicVideoPlaybackMgr.TheOnly.VideoRepeatMode :
                                                                DmcPlaybackMgr.TheOnly.VideoRepeatMode;

                    if (IsDmrPlayType)
                        repeatMode = eumRepeatStatus.RepeatOff;

                    iRet = GetNextItemId(isNext, repeatMode, isAutoNext);

                    // While seeking backward the current video index is kept.
                    if (CurPlaybackStatus == PlaybackStatus.BACKWARD)
                        iRet = this.PlayingItemId;

                    isSwipe = false;

                }
            }
            else if (CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Image_Queue)
            {
                // Images wrap only when advancing on their own: automatic steps use RepeatAll and
                // manual steps RepeatOff, so a manual next on the last image stays on it and plays
                // it again.
                iRet = GetNextItemId(isNext, isAutoNext ? eumRepeatStatus.RepeatAll : eumRepeatStatus.RepeatOff, isAutoNext);
            }

            // A -1 from GetNextItemId or MusicNextMedia_handle lands here and is handled as the
            // end of the list.
            if (iRet > CurPlayQueue.Count - 1 || iRet < 0)
            {
                if (PlayType == MediaLibraryDef.ePlayType.DMC_Play)
                {
                    DmcPlaybackMgr.TheOnly.Stop();
                    // After stopping, the DMC queue points at its last item.
                    this.PlayingItemId = CurPlayQueue.Count-1;
                    if (DmcPlaybackMgr.TheOnly.IPlayView != null)
                        DmcPlaybackMgr.TheOnly.IPlayView.UpdateMediaStatus(PlaybackStatus.STOPPED, true);
                }
                else if (CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue
                    || CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
                {
                    MusicVideoPlaybackMgr.TheOnly.Stop();
                    // The item is read from NowPlayQueue, not from this instance. Its duration is
                    // stored in milliseconds: 3 minutes is 1,800,000,000 ticks / 10,000 = 180000.
                    var item = NowPlayQueue.CurPlayingItem;
                    if(item.ItemType == MediaCommonInformation.eItemType.Video_type)
                    {
                        NowPlayQueue.CurItemDurbyMillionSeconds = ((VideoInformation)item).Duration.Ticks / TimeSpan.TicksPerMillisecond;
                    }
                    else if (item.ItemType == MediaCommonInformation.eItemType.Music_type)
                    {
                        NowPlayQueue.CurItemDurbyMillionSeconds = ((AudioInformation)item).Duration.Ticks / TimeSpan.TicksPerMillisecond;
                    }

                }
                SetPlayingItemBackgroundStatus(this);

                // Only the foreground queue closes the view, and a video view stays open at the
                // end.
                if (this == NowPlayQueue && PlaybackMgr.GetPlaybackMgr().IPlayView != null
                    && CurPlayQueueType != MediaLibraryDef.ePlayQueueType.Video_Queue)
                {
                    PlaybackMgr.GetPlaybackMgr().IPlayView.ExitPlaybackView();
                }

            }
            else
            {
                this.PlayingItemId = iRet;
                // The music queue is played by the DMC manager or the music/video manager
                // directly; other queues use whichever manager is active.
                if (this == MusicQueue)
                {
                    if (PlayqueueMgr.ShouldDoDmcPlayback)
                        DmcPlaybackMgr.TheOnly.StartPlay();
                    else
                        MusicVideoPlaybackMgr.TheOnly.StartPlay();
                }
                else
                {
                    PlaybackMgr.GetPlaybackMgr().StartPlay();
                }
            }

            if (PlaybackMgr.GetPlaybackMgr().IPlayView != null)
            {
                PlaybackMgr.GetPlaybackMgr().IPlayView.UpdateAppbarIcons();
            }

            EventLogger.FunctionLog("PlayqueueMgr", "NextMedia_Handle", false);
        }



        /// <summary>
        /// Applies a repeat mode to a one-step move from PlayingItemId. RepeatOff at an edge
        /// returns -1 for automatic moves, to signal the end, and the current index for manual
        /// ones. RepeatAll wraps: with 4 items, next from 3 gives 0 and previous from 0 gives 3.
        /// RepeatOne returns the current index. A mode not matched by a case returns the plain
        /// neighbour, even when it is out of range.
        /// </summary>
        public int GetNextItemId(bool isNext,eumRepeatStatus repeatMode
            ,bool isAutoNext = false)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "GetNextItemId", true);
            int iRet = -1;
            if (isNext)
            {
                iRet = this.PlayingItemId+1;
            }
            else
            {
                iRet = this.PlayingItemId-1;
            }

            switch (repeatMode)
            {
                case eumRepeatStatus.RepeatOff:
                    {
                        if (!HasNextItem(isNext))
                        {
                            if (isAutoNext)
                            {
                                return -1;
                            }
                            else
                            {
                                return this.PlayingItemId;
                            }
      
                        }
                        break;
                    }
                case eumRepeatStatus.RepeatAll:
                    {
                        if (iRet > (this.CurPlayQueue.Count - 1))
                        {
                            iRet = 0;
                        }
                        if (iRet < 0)
                        {
                            iRet = this.CurPlayQueue.Count-1;
                        }
                        break;
                    }
                case eumRepeatStatus.RepeatOne:
                    {
                        iRet = this.PlayingItemId;
                        break;

                    }
            }

            EventLogger.FunctionLog("PlayqueueMgr", "GetNextItemId", false);
            return iRet;
        }


        /// <summary>
        /// Jumps to index and starts it without a range check; StartPlay runs after the index is
        /// stored.
        /// </summary>
        public void PlaybackSpecificIdItem(int index)
        {
            this.PlayingItemId = index;
            if (this == MusicQueue)
            {
                if (PlayqueueMgr.ShouldDoDmcPlayback)
                    DmcPlaybackMgr.TheOnly.StartPlay();
                else
                    MusicVideoPlaybackMgr.TheOnly.StartPlay();
            }
            else
            {
                PlaybackMgr.GetPlaybackMgr().StartPlay();
            }


            if (PlaybackMgr.GetPlaybackMgr().IPlayView != null)
            {
                PlaybackMgr.GetPlaybackMgr().IPlayView.UpdateAppbarIcons();
            }
        }

        /// <summary>
        /// Starts an item picked from the queue; items not in the queue are ignored. Picking the
        /// current song resumes it: a stopped or closed player restarts, any other non-playing
        /// state gets Play, and a playing one is left alone. For the non-music queue, picking the
        /// current item does nothing. Any other item becomes current and plays as local DMP
        /// playback.
        /// </summary>
        public void PlaybackSelectedItem(object item)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "PlaybackSelectedItem", true);

            if (!CurPlayQueue.Contains(item))
                return;

            // == between object references compares identity, so this matches only the exact
            // instance in the queue.
            if (item == CurPlayingItem)
            {
                if (this == MusicQueue)
                {
                    if (MusicVideoPlaybackMgr.TheOnly.getCurState() != MediaElementState.Playing)
                    {
                        if (MusicVideoPlaybackMgr.TheOnly.getCurState() == MediaElementState.Stopped
                        || MusicVideoPlaybackMgr.TheOnly.getCurState() == MediaElementState.Closed)
                        {
                            MusicVideoPlaybackMgr.TheOnly.StartPlay();
                        }
                        else
                        {
                            MusicVideoPlaybackMgr.TheOnly.Play();
                        }
                    }
                }
                return;
            }

            this.PlayingItemId = CurPlayQueue.IndexOf(item);

            // Switching to another item always returns the queue to local DMP playback.
            PlayType = MediaLibraryDef.ePlayType.DMP_Play;

            if (this == NoMusicQueue)
            {
                PlaybackMgr.GetPlaybackMgr().StartPlay();
            }
            else if (this == MusicQueue)
            {
                MusicVideoPlaybackMgr.TheOnly.StartPlay();
            }
            EventLogger.FunctionLog("PlayqueueMgr", "PlaybackSelectedItem", false);
        }

        public bool IsDmrPlayType
        {
            get
            {
                return PlayType == MediaLibraryDef.ePlayType.DMR_MSPlayTo
                    || PlayType == MediaLibraryDef.ePlayType.DMR_GallariaPlay;
            }
        }

        public bool IsDmpPlayType
        {
            get { return PlayType == MediaLibraryDef.ePlayType.DMP_Play; }
        }

        public bool IsOpenwithPlayType
        {
            get { return PlayType == MediaLibraryDef.ePlayType.DMP_OPENWITH; }
        }

        public bool IsDmcPlayType { get { return PlayType == MediaLibraryDef.ePlayType.DMC_Play; } }

        /// <summary>
        /// True when a non-local renderer is selected and the foreground queue is not itself acting
        /// as a renderer; it reads NowPlayQueue, so it changes whenever the foreground queue does.
        /// </summary>
        public static bool ShouldDoDmcPlayback { get { return CurDmrDev != null && CurDmrDev.SourceDevice_Type != MediaLibraryDef.Source_Type.Local_Media && !NowPlayQueue.IsDmrPlayType; } }

        /// <summary>
        /// Prepares a queue when a Play To sender pushes content to this app. The type comes from
        /// substrings of the stream's content type, checked case-insensitively in the order image,
        /// video, audio; image and video are refused in music-only configuration. Example:
        /// "Video/MP4" gives Video_type. The chosen queue is reset, one DLNA item is added and
        /// PlayType becomes DMR_MSPlayTo. Any exception returns NoneMedia_Queue. There is no await,
        /// so it completes synchronously.
        /// </summary>
        public static async Task<MediaLibraryDef.ePlayQueueType> CreatePlayQueueForDmRenderer(Windows.Media.PlayTo.SourceChangeRequestedEventArgs args)
        {
            if (args.Stream == null)
            {
                return CoreLib.MediaLibraryDef.ePlayQueueType.NoneMedia_Queue;
            }

            var mediaType = CoreLib.MediaLibraryDef.ePlayQueueType.NoneMedia_Queue;
            try
            {

                MediaCommonInformation.eItemType itemType = MediaCommonInformation.eItemType.Unknown_type;
                string contentType = args.Stream.ContentType;
                if (contentType.ToLowerInvariant().Contains("image") && !ConfigureDef.bMusicOnly)
                    itemType = MediaCommonInformation.eItemType.Image_type;
                else if (contentType.ToLowerInvariant().Contains("video") && !ConfigureDef.bMusicOnly)
                    itemType = MediaCommonInformation.eItemType.Video_type;
                else if (contentType.ToLowerInvariant().Contains("audio"))
                    itemType = MediaCommonInformation.eItemType.Music_type;

                // 在Windows Mediaplayer中选择播放，app被拉起时准备DmrPlayqueue
                var playQueue = PlayqueueMgr.GetPlayQueueForDmrPlay(itemType);
                // The reset sets PlayType back to DMP_Play, which is why the DMR play type is
                // written last.
                playQueue.ResetPlayQueue();

                // Unknown_type maps to NoneMedia_Queue here and then makes the item builder throw,
                // which the catch below turns into NoneMedia_Queue.
                mediaType = playQueue.SetCurPlayQueueType(itemType);
                var mediaInfo = getMediaInfomationForDMR_MSPlayTo(args, itemType);
                playQueue.CurPlayQueue.Add(mediaInfo);
                playQueue.PlayType = MediaLibraryDef.ePlayType.DMR_MSPlayTo;
            }
            catch (Exception)
            {
                return CoreLib.MediaLibraryDef.ePlayQueueType.NoneMedia_Queue;
            }

            return mediaType;
        }

        /// <summary>
        /// Gallaria DLNA counterpart: the MIME type comes from the media item's protocol info, or
        /// from the request when there is no item. An empty MIME type counts as an image; otherwise
        /// the type is chosen by an image, video or audio prefix. This version has no try block, so
        /// an unrecognised type throws from the item builder after the queue has been reset.
        /// </summary>
        public static async Task<MediaLibraryDef.ePlayQueueType>
            CreatePlayQueueForDmRenderer(Gallaria.DLNAWinRT.SourceChangeRequestedEventArgs args)
        {
            var mediaItem = args.MediaItem;
            MediaCommonInformation.eItemType mediaType = MediaCommonInformation.eItemType.Unknown_type;
            MediaLibraryDef.ePlayQueueType queueType = MediaLibraryDef.ePlayQueueType.NoneMedia_Queue;
            string mimeType = string.Empty;
            if (mediaItem != null)
            {
                mimeType = mediaItem.GetMediaItemProtocolInfo().MimeType;
            }
            else
            {
                mimeType = args.ContentType;
            }

            if (string.IsNullOrEmpty(mimeType) || mimeType.StartsWith("image"))
            {
                mediaType = MediaCommonInformation.eItemType.Image_type;
            }
            else
            {
                mimeType = mimeType.ToLowerInvariant();
                if (mimeType.StartsWith("video"))
                {
                    mediaType = MediaCommonInformation.eItemType.Video_type;
                }
                else if (mimeType.StartsWith("audio"))
                {
                    mediaType = MediaCommonInformation.eItemType.Music_type;
                }
            }

            var playQueue = PlayqueueMgr.GetPlayQueueForDmrPlay(mediaType);
            playQueue.ResetPlayQueue();

            queueType = playQueue.SetCurPlayQueueType(mediaType);
            var mediaInfo = getMediaInfomationForDMR_GallariaPlay(args, mediaItem, mediaType);
            playQueue.CurPlayQueue.Add(mediaInfo);
            playQueue.PlayType = MediaLibraryDef.ePlayType.DMR_GallariaPlay;
            return queueType;
        }

        /// <summary>
        /// Builds the queue entry for a Gallaria request. Images and videos carry only the request,
        /// the DLNA source type and the file flag. Songs also get title, album and artist, each
        /// empty when the item or the value is missing, plus a duration multiplied by 10000 to turn
        /// milliseconds into ticks: 215000 becomes 2,150,000,000 ticks, or 3:35. Other types throw
        /// NotImplementedException.
        /// </summary>
        private static MediaCommonInformation getMediaInfomationForDMR_GallariaPlay(
            Gallaria.DLNAWinRT.SourceChangeRequestedEventArgs args,
            Gallaria.DLNAWinRT.IDlnaMediaItemRT mt, MediaCommonInformation.eItemType mediaType)
        {
            switch (mediaType)
            {
                case MediaCommonInformation.eItemType.Image_type:

                    ImageInformation imageInfo = new ImageInformation()
                    {
                        DmrSource = args,
                        SourceType = MediaLibraryDef.Source_Type.Dlna_Media,
                        IsFile = true,
                    };

                    return imageInfo;
                case MediaCommonInformation.eItemType.Video_type:

                    VideoInformation videoInfo = new VideoInformation()
                    {
                        DmrSource = args,
                        SourceType = MediaLibraryDef.Source_Type.Dlna_Media,
                        IsFile = true
                    };

                    return videoInfo;
                case MediaCommonInformation.eItemType.Music_type:
                    AudioInformation audioInfo = new AudioInformation()
                    {
                        DmrSource = args,
                        SourceType = MediaLibraryDef.Source_Type.Dlna_Media,
                        IsFile = true,
                        Title = mt != null && !string.IsNullOrEmpty(mt.BasicProperties.Title) ? mt.BasicProperties.Title : string.Empty,
                        Name = mt != null && !string.IsNullOrEmpty(mt.BasicProperties.Title) ? mt.BasicProperties.Title : string.Empty,
                        Album = mt != null && !string.IsNullOrEmpty(mt.Properties.Album) ? mt.Properties.Album : string.Empty,
                        Artist = mt != null && !string.IsNullOrEmpty(mt.Properties.Artist) ? mt.Properties.Artist : string.Empty,
                        Duration = mt != null ? new TimeSpan((long)mt.Resource.Duration * (long)10000) : TimeSpan.Zero
                    };

                    return audioInfo;
                default:
                    throw new NotImplementedException("This mediatype's dmr playback has not been implemented!");
            }
        }

        /// <summary>
        /// Play To counterpart. The System.Media.Duration property is parsed and passed straight to
        /// TimeSpan as ticks, so a missing key or a non-numeric value throws, which the caller
        /// catches. Images get no duration, and songs take title, album and author from the
        /// request.
        /// </summary>
        private static MediaCommonInformation getMediaInfomationForDMR_MSPlayTo(
            Windows.Media.PlayTo.SourceChangeRequestedEventArgs args, MediaCommonInformation.eItemType mediaType)
        {
            switch (mediaType)
            {
                case MediaCommonInformation.eItemType.Image_type:

                    ImageInformation imageInfo = new ImageInformation()
                    {
                        DmrSource = args,
                        SourceType = MediaLibraryDef.Source_Type.Dlna_Media,
                        IsFile = true,
                    };

                    return imageInfo;
                case MediaCommonInformation.eItemType.Video_type:

                    VideoInformation videoInfo = new VideoInformation()
                    {
                        DmrSource = args,
                        SourceType = MediaLibraryDef.Source_Type.Dlna_Media,
                        IsFile = true,
                        Duration = new TimeSpan(long.Parse(args.Properties["System.Media.Duration"].ToString()))
                    };

                    return videoInfo;
                case MediaCommonInformation.eItemType.Music_type:
                    AudioInformation audioInfo = new AudioInformation()
                    {
                        DmrSource = args,
                        SourceType = MediaLibraryDef.Source_Type.Dlna_Media,
                        IsFile = true,
                        Title = args.Title,
                        Album = args.Album,
                        Artist = args.Author,
                        Duration = new TimeSpan(long.Parse(args.Properties["System.Media.Duration"].ToString()))
                    };

                    return audioInfo;
                default:
                    throw new NotImplementedException("This mediatype's dmr playback has not been implemented!");
            }
        }

        /// <summary>
        /// Builds a queue from files handed to the app by open-with. The first available file fixes
        /// the item type; that type picks the foreground queue, which is reset and typed, and later
        /// files of another type are skipped. Example: song, photo, song gives a music queue of two
        /// songs. Files whose item cannot be created are left out. An empty list returns
        /// Image_Queue without touching any queue, and a list with no available file returns
        /// NoneMedia_Queue.
        /// </summary>
        public static async Task<MediaLibraryDef.ePlayQueueType> CreatePlayQueueForOpenWith(
            System.Collections.Generic.IReadOnlyList<Windows.Storage.IStorageItem> filelist)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueueForOpenWith", true);
            MediaLibraryDef.ePlayQueueType mediaType = MediaLibraryDef.ePlayQueueType.NoneMedia_Queue; ;

            if (filelist.Count <= 0)
            {
                return MediaLibraryDef.ePlayQueueType.Image_Queue;
            }

            PlayqueueMgr playQueueMgr = null;
            MediaCommonInformation mediaInformation = null;
            MediaCommonInformation.eItemType eType = MediaCommonInformation.eItemType.Image_type;
            eType = MediaCommonInformation.eItemType.Unknown_type;
            foreach (Windows.Storage.IStorageItem item in filelist)
            {
                Windows.Storage.StorageFile file = item as Windows.Storage.StorageFile;
                
                if (file.IsAvailable == false)
                {
                    continue;
                }

                MediaCommonInformation.eItemType itemType = MediaUtils.GetmediaFileType(file);

                if (eType == MediaCommonInformation.eItemType.Unknown_type)
                {
                    eType = itemType;
                    playQueueMgr = PlayqueueMgr.SetForegroundPlayQueue(eType);
                    playQueueMgr.ResetPlayQueue();
                    Utils.TestDebug(eType.ToString());
                    mediaType = playQueueMgr.SetCurPlayQueueType(eType);
                    NoMusicQueue.CurPlayQueueType = mediaType;
                }
                else if (eType != itemType)
                    continue;

                // Each file is awaited in turn, so the queue keeps the order of the list.
                mediaInformation = await CreateMediaItem.CreatLocaleMediaItem(file, eType, true);

                if (mediaInformation != null)
                {
                    playQueueMgr.CurPlayQueue.Add(mediaInformation);
                }
            }

            // Only the local parameter is cleared; the caller's list is not affected.
            filelist = null;

            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueueForOpenWith", false);
            return mediaType;
        }

        /// <summary>
        /// Maps an item type onto this queue's type and returns what was stored; anything other
        /// than video, music or image, Doc_type included, leaves NoneMedia_Queue. Through the
        /// setter, calling it on MusicQueue also sets NoMusicQueue's type.
        /// </summary>
        public MediaLibraryDef.ePlayQueueType SetCurPlayQueueType(MediaCommonInformation.eItemType eType)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "SetCurPlayQueueType", true);
            this.CurPlayQueueType = MediaLibraryDef.ePlayQueueType.NoneMedia_Queue;
            if (eType == MediaCommonInformation.eItemType.Video_type)
            {
                this.CurPlayQueueType = MediaLibraryDef.ePlayQueueType.Video_Queue;
            }
            else if (eType == MediaCommonInformation.eItemType.Music_type)
            {
                this.CurPlayQueueType = MediaLibraryDef.ePlayQueueType.Music_Queue;
            }
            else if (eType == MediaCommonInformation.eItemType.Image_type)
            {
                this.CurPlayQueueType = MediaLibraryDef.ePlayQueueType.Image_Queue;
            }
            EventLogger.FunctionLog("PlayqueueMgr", "SetCurPlayQueueType", false);
            return this.CurPlayQueueType;

        }
        /// <summary>
        /// Pure mapping used for filtering; unlike SetCurPlayQueueType it also knows Doc_type and
        /// changes no state.
        /// </summary>
        public static MediaLibraryDef.ePlayQueueType GetPlayQueueType(MediaCommonInformation.eItemType eType)
        {
            EventLogger.FunctionLog("PlayqueueMgr", "GetPlayQueueType", true);
            MediaLibraryDef.ePlayQueueType mediaType = MediaLibraryDef.ePlayQueueType.NoneMedia_Queue;
            if (eType == MediaCommonInformation.eItemType.Video_type)
            {
                mediaType = MediaLibraryDef.ePlayQueueType.Video_Queue;
            }
            else if (eType == MediaCommonInformation.eItemType.Music_type)
            {
                mediaType = MediaLibraryDef.ePlayQueueType.Music_Queue;
            }
            else if (eType == MediaCommonInformation.eItemType.Image_type)
            {
                mediaType = MediaLibraryDef.ePlayQueueType.Image_Queue;
            }
            else if (eType == MediaCommonInformation.eItemType.Doc_type)
            {
                mediaType = MediaLibraryDef.ePlayQueueType.Doc_queue;
            }
            EventLogger.FunctionLog("PlayqueueMgr", "GetPlayQueueType", false);
            return mediaType;
        }

        /// <summary>
        /// 从本地路径创建播放队列
        /// </summary>
        public async Task<bool> CreatePlayQueueForLocalPath(string slocalPath, MediaCommonInformation.eItemType eType)
        {
            // The queue is reset and marked as coming from the download view before the file is
            // opened, so a failure leaves it empty. A path that cannot be opened shows the
            // PlayFileError message and returns false, as does a file from which no media item can
            // be built. On success the single item is added and the type is derived from eType.
            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueueForLocalPath", true);
            this.ResetPlayQueue();
            this.Playback_From = MediaLibraryDef.Playback_From_ViewType.DOWNLOAD_VIEW;

            StorageFile storageFile = null;
            bool throwException = false;
            try
            {
                storageFile = await StorageFile.GetFileFromPathAsync(slocalPath);
            }
            catch (Exception ex)
            {
                EventLogger.Log("PlayQueueMgr class CreatePlayQueueForLocalPath function  GetFileFromPathAsync call  got an exception = " + ex.Message);
                throwException = true;
            }

            if (throwException)
            {
                try
                {
                    Utils.ShowMessage(ResourceLib.GetString("PlayFileError").Trim(), "");
                    return false;
                }
                catch (Exception ex)
                {
                    EventLogger.Log("PlayQueueMgr class CreatePlayQueueForPath function  MessageShow call  got an exception = " + ex.Message);
                }
            }

            MediaCommonInformation item = await CreateMediaItem.CreatLocaleMediaItem(storageFile, eType, true);

            if (item == null)
            {
                try
                {
                    Utils.ShowMessage(ResourceLib.GetString("PlayFileError").Trim(), "");
                }
                catch (Exception ex)
                {
                    EventLogger.Log("PlayQueueMgr class CreatePlayQueueForPath function  MessageShow call  got an exception = " + ex.Message);
                }
                return false;
            }

            this.CurPlayQueue.Add(item);

            // PlayingItemId is still 0 from the reset, so it points at this single item.
            this.SetCurPlayQueueType(eType);

            EventLogger.FunctionLog("PlayqueueMgr", "CreatePlayQueueForLocalPath", false);
            return true;
        }


        /// <summary>
        /// Resume applies only when the setting is on, the queue is not empty, it is a video queue
        /// and the current video comes from a local source.
        /// </summary>
        public bool IsNeedResume()
        {

            if (SettingConfigure.SettingConf.ResumeMode == false)
            {
                return false;
            }
            if (CurPlayQueue.Count <= 0)
            {
                return false;
            }
            if (this.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
            {
                // Direct indexed cast; a null entry returns false.
                MediaCommonInformation item = (MediaCommonInformation)CurPlayQueue[this.PlayingItemId];

                if (item == null)
                {
                    return false;
                }

                if (item.IsLocalSource())
                {
                    return true;
                }
            }
            return false;
        }

        public async Task SavePlayingItem2DB(long BookMarkByTicks)
        {
            if (BookMarkByTicks <= 0)
            {
                return;
            }

            if (IsNeedResume() == false)
            {
                return;

            }
        }

        public async Task<int> ReadPlayingItemFromDB()
        {
            int iRet = 0;

            return iRet;
        }

        /// <summary>
        /// Stores the position in ticks under the current item's path; zero or negative positions,
        /// items that do not qualify for resume and a missing current item are ignored.
        /// </summary>
        public async Task SaveBookMarkToFile(long BookMarkByTicks)
        {
            if (BookMarkByTicks <= 0)
            {
                return;
            }

            if (IsNeedResume() == false)
            {
                return;
            }

            if (this.CurPlayingItem != null)
            {
                BookMarkMgr.TheOnly.AddOneBookMark(this.CurPlayingItem.Path, BookMarkByTicks);
            }
        }

        /// <summary>
        /// Returns the stored ticks for the current item's path, or 0 when playing to a remote
        /// renderer, when resume does not apply or when there is no current item. There is no
        /// await, so it completes synchronously.
        /// </summary>
        public async Task<int> ReadBookMarkFromFile()
        {
            int BookMarkByTicks = 0;

            if (IsDMPPlayback)
            {
                if (IsNeedResume() && this.CurPlayingItem != null)
                {
                    return BookMarkMgr.TheOnly.GetBookMarkTicks(this.CurPlayingItem.Path);
                }
            }

            return BookMarkByTicks;
        }

        /// <summary>
        /// Drops the current item's bookmark under the same local-playback and resume conditions
        /// that reading uses.
        /// </summary>
        public async Task RemoveOneBookMarkFromFile()
        {
            if (IsDMPPlayback)
            {
                if (IsNeedResume() && this.CurPlayingItem != null)
                {
                    BookMarkMgr.TheOnly.RemoveOneBookMark(this.CurPlayingItem.Path);
                }
            }
        }
    }
}
