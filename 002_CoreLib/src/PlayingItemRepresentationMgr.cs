/*
 * Keeps the IsPlaying flag on song entries in the all-music, album-song and artist-song lists in
 * step with the play queue's current item. On each change, the flag is first cleared in the lists
 * held from the previous change. Then the current item and all three lists are fetched afresh and
 * the matching entry in each is flagged. Entries match by HashVal, and every exception is logged
 * and swallowed.
 */
using CoreLib.Common;
using System;
using System.Linq;
using System.Runtime.Serialization.Json;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Notifications;
using Windows.ApplicationModel.Core;
using Windows.UI.Xaml;

namespace CoreLib
{
    public class PlayingItemRepresentationMgr
    {
        /// <summary>
        /// Created once when the type loads; callers reach it through TheOnly, so the held lists
        /// and the current item are shared state.
        /// </summary>
        private static readonly PlayingItemRepresentationMgr _theOneandOnly = new PlayingItemRepresentationMgr();
        public static PlayingItemRepresentationMgr TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }

        private ObservableVector AllSongslist;
        private ObservableVector artistSongslist; //this one is a pure reference of all songs of current artist
        private ObservableVector albumSongslist;  //this one is a pure reference of all songs of current album

        private AudioInformation curPlayingItem;

        /// <summary>
        /// Serves as the First predicate. A non-MediaCommonInformation item or a null current item
        /// throws here, which is logged and treated as no match.
        /// </summary>
        private bool IsEqualsToCurItem(object item)
        {
            try
            {
                return (item as MediaCommonInformation).HashVal == curPlayingItem.HashVal;
            }
            catch (Exception excp)
            {
                CoreLib.Common.EventLogger.Log("PlayingItemRepresentationMgr class Predicate function got an exception = " + excp.Message);
            }
            return false;
        }
        /// <summary>
        /// Sets IsPlaying only on the first entry whose hash matches the current item. When nothing
        /// matches, First throws, the exception is logged, and the list stays unchanged.
        /// </summary>
        private void CheckSingleList(ObservableVector datalist, bool isPlaying)
        {
            try
            {
                    // With no remembered item there is nothing to unflag, so clearing returns
                    // early.
                    if (curPlayingItem == null && !isPlaying)
                    {
                        return;
                    }

                    if (datalist != null && datalist.Count > 0)
                    {
                        var playingItem = datalist.AsEnumerable().First(IsEqualsToCurItem) as AudioInformation;
                        if (playingItem != null)
                        {
                            playingItem.IsPlaying = isPlaying;
                        }

                    }
            }
            catch (Exception excp)
            {
               CoreLib.Common.EventLogger.Log("PlayingItemRepresentationMgr class CheckSingleList function got an exception = " + excp.Message);
            }
        }
        /// <summary>
        /// Clearing must run against the old lists and old item before they are replaced; otherwise
        /// the previously playing entry would keep IsPlaying true.
        /// </summary>
        public void PlayingItemChanged()
        {
            CheckSingleList(AllSongslist, false);
            CheckSingleList(albumSongslist, false);
            CheckSingleList(artistSongslist, false);
            // reset 
            curPlayingItem = PlayqueueMgr.MusicQueue.CurPlayingItem as AudioInformation;
            AllSongslist = MediaDataService.GetMediaService(MediaLibraryDef.eTaskType.TYPE_MUSIC,MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).GetDataVector();
            albumSongslist = MediaDataService.GetMediaService(MediaLibraryDef.eTaskType.TYPE_MUSIC, MediaLibraryDef.eViewType.TYPE_ABLUMSONGS_VIEW).GetDataVector();
            artistSongslist = MediaDataService.GetMediaService(MediaLibraryDef.eTaskType.TYPE_MUSIC, MediaLibraryDef.eViewType.TYPE_ARTIST_SONGS_VIEW).GetDataVector();

            CheckSingleList(AllSongslist, true);
            CheckSingleList(albumSongslist, true);
            CheckSingleList(artistSongslist, true);

        }

        public void CheckNewAddedItem(object item)
        {
            try
            {
                // Non-music items are skipped before any hash comparison.
                if ((item as MediaCommonInformation).ItemType != MediaCommonInformation.eItemType.Music_type)
                {
                    return;
                }

                if (curPlayingItem == null)
                {
                    return;
                }

                if (IsEqualsToCurItem(item) == true)
                {
                    (item as AudioInformation).IsPlaying = true;
                }
            }
            catch (Exception excp)
            {
                CoreLib.Common.EventLogger.Log("PlayingItemRepresentationMgr class CheckNewAddedItem function got an exception = " + excp.Message);
            }
        }
        /// <summary>
        /// Unflags while the lists are still held, then drops them. A later clearing pass then sees
        /// a null current item and returns early.
        /// </summary>
        public void ClearPlayingItemRepresentation()
        {
            CheckSingleList(AllSongslist, false);
            CheckSingleList(albumSongslist, false);
            CheckSingleList(artistSongslist,false);

            curPlayingItem = null;
            AllSongslist = null;
            albumSongslist = null;
            artistSongslist = null;

        }


    }
}
