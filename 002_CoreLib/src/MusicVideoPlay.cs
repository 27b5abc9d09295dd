/*
 * Starts playback of the play queue's current item by choosing a source (DMR, local file, AirGet
 * web URL, DLNA server or SkyDrive) and handing a stream or URI to MusicVideoPlaybackMgr.TheOnly.
 * Each PlayCurItem call opens a session keyed by a new GUID and flags the previous session as
 * cancelled, so an older call checks its flag at the points where it calls ShouldCancelPlaying and
 * then returns 0. The play methods report 1 when a source is set, -1 on failure and 0 on
 * cancellation. PlayFromLocal also shares the cts field, so opening a new local file cancels an
 * open that is still pending.
 */
namespace CoreLib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Threading;
    using System.Threading.Tasks;
    using AppResouceLibrary;
    using CoreLib.Common;
    using Gallaria.DLNAWinRT;
    using Windows.Media.PlayTo;
    using Windows.Storage;
    using Windows.Storage.Streams;

    /// <summary>
    /// 播放逻辑
    /// </summary>
    public class MusicVideoPlay : MeidaItemPlayBack
    {
        /// <summary>
        /// 记录当前队列
        /// </summary>
        public PlayqueueMgr playqueueMgr;

        /// <summary>
        /// file stream asynchronization get cancelable
        /// </summary>
        public CancellationTokenSource cts;

        /// <summary>
        /// Maps each running PlayCurItem session id to a stop flag, which is false when added and
        /// set to true when the next call starts.
        /// </summary>
        private Dictionary<string, bool> sessions = new Dictionary<string, bool>();

        /// <summary>
        /// Id of the most recently started session; the empty value before any call makes
        /// PlayCurItem skip flagging.
        /// </summary>
        private string lastSession = string.Empty;        

        /// <summary>
        /// Returns true at most once per cancelled session, because a true flag removes the entry
        /// and a later check with the same id then finds nothing. An unknown id leaves res false,
        /// and an empty id is never cancelled.
        /// </summary>
        bool ShouldCancelPlaying(string session)
        {
            if (session.Equals(string.Empty))
            {
                return false;
            }
            else
            {
                bool res = false;
                sessions.TryGetValue(session, out res);
                if (res)
                {
                    sessions.Remove(session);
                    EventLogger.Log("~~~~~~~~~~An playing process was cancelled.");
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 播放指定队列
        /// </summary>
        public async Task<int> PlayCurItem()
        {
            // A fresh GUID gives each call a distinct key, so the Add below does not collide with
            // an entry that is still in the dictionary.
            string currentSession = Guid.NewGuid().ToString();
            sessions.Add(currentSession, false);
            // The key check skips a previous session that has already finished, since its finally
            // block removed it, so only a call that is still running gets flagged.
            if (lastSession != String.Empty && sessions.Keys.Contains(lastSession))
            {
                sessions[lastSession] = true;
            }
            lastSession = currentSession;
            try
            {
                MediaCommonInformation curItem = playqueueMgr.CurPlayingItem;
                if (curItem == null)
                {
                    return -1;
                }

                // Video items check for cancellation once before the awaited resolution effect
                // step; audio items skip both the check and the effect.
                if (curItem.ItemType == MediaCommonInformation.eItemType.Video_type)
                {
                    //Video
                    if (ShouldCancelPlaying(currentSession))
                    {
                        return 0;
                    }
                    await MusicVideoPlaybackMgr.TheOnly.ApplyResolutonPlusEffect();

                    // Duration ticks are divided by MediaLibraryDef.Ticks_1_MillionSeconds using
                    // long integer division, so any remainder is dropped; item types other than
                    // video and music leave the previous value in place.
                    playqueueMgr.CurItemDurbyMillionSeconds = ((VideoInformation)curItem).Duration.Ticks / MediaLibraryDef.Ticks_1_MillionSeconds;
                }
                else if (curItem.ItemType == MediaCommonInformation.eItemType.Music_type)
                {
                    //audio
                    playqueueMgr.CurItemDurbyMillionSeconds = ((AudioInformation)curItem).Duration.Ticks / MediaLibraryDef.Ticks_1_MillionSeconds;
                }

                // The DMR branch is tested first, so a DMR play type with a DmrSource takes
                // precedence over the item's own source kind, and after setting it the method
                // falls through to return 1.
                if (playqueueMgr.IsDmrPlayType && curItem.DmrSource != null)
                {
                    setDmrPlaySource(curItem);
                }
                else if (curItem.IsLocalSource())
                {
                    return await PlayFromLocal(currentSession);
                }
                else if (curItem.IsAirgetSource())
                {
                    // No session id is passed, so this path has no cancellation check.
                    return await PlayFromAirGet();
                }
                else if (curItem.IsDlnaSource())
                {
                    return await SetDmsPlaySouce(curItem);
                }
                else if (curItem.IsSkyDriveSource())
                {
                    return await PlayFromSkydrive();
                }

            }
            catch (Exception ex)
            {
                EventLogger.Log("PlayCurItem failed: " + ex.ToString());
                return -1;
            }
            finally
            {
                // The session is always removed, including after an early return or an
                // exception, so the dictionary only holds requests still running.
                sessions.Remove(currentSession);
            }

            // Returns 1 when the item type matches no branch or after setting a DMR source.
            // Returns -1 when there is no current item, when a play method reports -1, or when
            // an exception is thrown.
            return 1;
        }

        /// <summary>
        /// 本地播放逻辑
        /// </summary>
        public async Task<int> PlayFromLocal(string session)
        {
            // First cancellation point, reached before the file is touched.
            if (ShouldCancelPlaying(session))
            {
                return 0;
            }
            MediaCommonInformation curItem = playqueueMgr.CurPlayingItem;
            // The file is taken from LocalStorageFolder, and a value that is not a StorageFile
            // becomes null and gives -1.
            StorageFile curFile = (curItem.MediaStorageItem as LocalStorageItem).LocalStorageFolder as StorageFile;
            if (curFile == null)
            {
                return -1;
            }
            IRandomAccessStream stream = null;
            bool blError = false;
            try
            {
                // Cancelling the earlier token source aborts an open that a previous call is still
                // awaiting, and that call then catches TaskCanceledException and returns 0.
                if (cts != null)
                {
                    cts.Cancel();
                    cts.Dispose();
                    cts = null;
                }
                cts = new CancellationTokenSource();
                if (cts != null)
                {
                    stream = await curFile.OpenAsync(FileAccessMode.Read).AsTask(cts.Token);
                }
                else
                {
                    return 0;
                }
                // The token source is disposed once the open completes, so a later call finds cts
                // null and has nothing to cancel.
                if (cts != null)
                {
                    cts.Dispose();
                    cts = null;
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                return 0;
            }
            catch (Exception)
            {
                blError = true;
                stream = null;
            }
            // Any other open failure stops the engine, marks the queue STOPPED, flags the engine
            // for reset and shows the FileIsNotAvailable error before returning -1.
            if (blError)
            {
                MusicVideoPlaybackMgr.TheOnly.doStop();

                PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.STOPPED;

                // RunAsync is not awaited, so the progress bar and status updates on the UI thread
                // may run after this method has already returned.
                UIWraper.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal,
                        () =>
                        {
                            MusicVideoPlaybackMgr.TheOnly.IPlayView.UpdateProgressBarStatus(false);
                            MusicVideoPlaybackMgr.TheOnly.IPlayView.UpdateMediaStatus(PlaybackStatus.STOPPED, true);
                        });

                // should not re-set something for mediaelement
                MusicVideoPlaybackMgr.TheOnly.IsMediaFialedAndNeedResetEngine = true;
                ErrorHandle.TheOnly.ShowError("FileIsNotAvailable");
                return -1;
            }

            // Second cancellation point, after the awaited open, so a call superseded during the
            // open does not set its stream as the source.
            if (ShouldCancelPlaying(session))
            {
                return 0;
            }

            // Items with IsprContent get the fixed WMA MIME type instead of the file's own
            // ContentType.
            if (curItem.IsprContent)
            {
                string theMimeType = "audio/x-ms-wma";
                MusicVideoPlaybackMgr.TheOnly.setSource(stream, theMimeType);
            }
            else
            {
                MusicVideoPlaybackMgr.TheOnly.setSource(stream, curFile.ContentType);
            }

            return 1;
        }

        /// <summary>
        /// airget source
        /// </summary>
        public async Task<int> PlayFromAirGet()
        {
            // Without a network connection an error is awaited and -1 returned before any URL
            // reaches the player.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                await ErrorHandle.TheOnly.ShowError("NetworkIsNotAvailableAgain");
                return -1;
            }

            Uri webURI = playqueueMgr.CurPlayingItem.WebURL;
            MusicVideoPlaybackMgr.TheOnly.setSource(webURI);

            EventLogger.Log("The playing  item url = " + webURI);
            return 1;
        }

        #region dmr

        /// <summary>
        /// The DMR play type picks the payload: DMR_GallariaPlay casts DmrSource to the Gallaria
        /// event args and plays its URI, and any other type casts it to the PlayTo event args and
        /// plays its stream with an empty MIME type.
        /// </summary>
        private static void setDmrPlaySource(MediaCommonInformation curDmrItem)
        {
            if (MediaLibraryDef.ePlayType.DMR_GallariaPlay == PlayqueueMgr.NowPlayQueue.PlayType)
            {
                MusicVideoPlaybackMgr.TheOnly.setSource((curDmrItem.DmrSource as Gallaria.DLNAWinRT.SourceChangeRequestedEventArgs).URI);
            }
            else
            {
                MusicVideoPlaybackMgr.TheOnly.setSource((curDmrItem.DmrSource as Windows.Media.PlayTo.SourceChangeRequestedEventArgs).Stream, String.Empty);
            }
        }

        #endregion

        #region Play DMS

        /// <summary>
        /// 播放Dlna 源文件
        /// </summary>
        public async Task<int> SetDmsPlaySouce(MediaCommonInformation curItem)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                await ErrorHandle.TheOnly.ShowError("NetworkIsNotAvailableAgain");
                return -1;
            }

            // Only when the queue's first item is DLNA media is that item's device checked, and
            // the whole queue is treated as coming from that one server.
            if (PlayqueueMgr.NowPlayQueue.CurPlayQueue.Count > 0 && 
                (PlayqueueMgr.NowPlayQueue.CurPlayQueue[0] as MediaCommonInformation).SourceType == MediaLibraryDef.Source_Type.Dlna_Media)
            {
                if (await ((PlayqueueMgr.NowPlayQueue.CurPlayQueue[0] as MediaCommonInformation).MediaStorageItem as DlnaMediaItem).DlnaDev.CheckDevice())
                {
                    MusicVideoPlaybackMgr.TheOnly.setSource(new Uri(curItem.Path));
                }
                else
                {
                    // On a failed device check, playback is marked unavailable, the progress bar
                    // is hidden and a message naming the selected device's model is awaited before
                    // returning -1.
                    PlaybackMgr.IsAvailable = false;
                    PlaybackMgr.GetPlaybackMgr().IPlayView.UpdateProgressBarStatus(false);
                    await Utils.ShowMessage(string.Format(ResourceLib.GetString("DMSNotAvailableFromDMS"), DlnaEngine.SelectedDevice.CurDev.ModleName), "", true);
                    return -1;
                }
            }
            else
            {
                MusicVideoPlaybackMgr.TheOnly.setSource(new Uri(curItem.Path));
            }

            // The player's Source is read straight after setSource, and a null value makes the
            // call report -1 even though a URI was passed.
            if (MusicVideoPlaybackMgr.TheOnly.mediaPlayer.Source == null)
            {
                return -1;
            }
            
            return 1;
        }

        #endregion

        /// <summary>
        /// Play music or video from skydrive
        /// </summary>
        public async Task<int> PlayFromSkydrive()
        {
            // Sets no source and reports 1 to PlayCurItem.
            return 1;
        }
    }
}
