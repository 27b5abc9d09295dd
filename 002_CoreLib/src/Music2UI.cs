/*
 * Builds UI model objects for music from storage items. SetSongItem turns one file into an
 * AudioInformation, optionally reading its music properties, and SetMusicGroupItem summarises an
 * artist or album folder from its files into an AudioGroupInformation. Both fill common fields
 * through Local2UI.SetLocalMediaInfo and Local2UI.SetBasicProperties.
 */
using CoreLib.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI.Xaml.Media.Imaging;

namespace CoreLib
{
    public class Music2UI
    {
        /// <summary>
        /// Returns null for a null file; any exception is logged and the song built so far is
        /// returned. When bGetAsyncInfo is false, no properties are read and both retrieved flags
        /// are left false.
        /// </summary>
        public static async Task<AudioInformation> SetSongItem(StorageFile fileItem, bool isFile = true, bool bGetAsyncInfo = true) //is file
        {

            AudioInformation song = null;
            try
            {
                if (fileItem != null)
                {
                    MusicProperties musicProperties = null;
                    if (bGetAsyncInfo == true)
                    {
                        musicProperties = await fileItem.Properties.GetMusicPropertiesAsync();
                    }

                    song = new AudioInformation();


                    Local2UI.SetLocalMediaInfo(ref song, fileItem, isFile, false);
                    // IsFile is set true whatever isFile says; the argument only reaches
                    // SetLocalMediaInfo.
                    song.IsFile = true;

                    song.DefaultImagePath = "Images/default/music_default.png";

                    if (bGetAsyncInfo == true)
                    {
                        // Cast with as, so the result is null if SetBasicProperties returns a
                        // different type; the next line then throws into the catch.
                        song = await Local2UI.SetBasicProperties(fileItem, song) as AudioInformation;
                        song.TrackNumber = (uint)MediaUtils.GetTrackNumber(musicProperties);
                        // The title falls back to the file name when the metadata title is empty,
                        // and the extension is stripped either way, so "track01.mp3" becomes
                        // "track01".
                        song.Title = Utils.GetFileNameWithoutExtension((String.IsNullOrEmpty(musicProperties.Title)) ? fileItem.Name : musicProperties.Title);
                        song.Artist = UIUtils.GetNoneNullString(musicProperties.Artist);
                        song.Album = UIUtils.GetNoneNullString(musicProperties.Album);
                        // Built from the hour, minute and second components only, so days and
                        // fractions of a second drop; 3:25.7 becomes 3:25.
                        song.Duration = new TimeSpan(musicProperties.Duration.Hours, musicProperties.Duration.Minutes, musicProperties.Duration.Seconds);
                        musicProperties = null;
                    }
                    else
                    {
                        song.bBasicInfoRetrieved = song.bAdvancedInfoRetried = false;
                    }
                    musicProperties = null;

                }

            }
            catch (Exception ee)
            {
                CoreLib.Common.EventLogger.Log("Music2UI class SetSpecificItem function got an exception = " + ee.Message);
            }
            return song;
        }
        /// <summary>
        /// Returns null for a folder with no files. Errors from GetFilesAsync and
        /// GetMusicPropertiesAsync are not caught here and reach the caller.
        /// </summary>
        public static async Task<AudioGroupInformation> SetMusicGroupItem(StorageFolder artistfolder, bool IsArtistItem = false) //atrist or album folder     
        {
            AudioGroupInformation item = null;
            BitmapImage image = null;

            IStorageFolder storageFolder = artistfolder;
            IReadOnlyList<StorageFile> filelist = await storageFolder.GetFilesAsync();
            if (filelist.Count < 1) return item;
            // Ordering by album and then track number makes filelist[0] the first track of the
            // first album, and that file supplies the artist, album and basic properties.
            filelist = filelist.AsEnumerable()
                                    .OrderBy(MediaUtils.GetAlbum)
                                    .ThenBy(MediaUtils.GetTrackNumberByFile)
                                    .ToList();

            StorageFile fileItem = filelist[0];
            item = new AudioGroupInformation();
            Local2UI.SetLocalMediaInfo(ref item, artistfolder, false, false);
            MusicProperties musicProperties = await fileItem.Properties.GetMusicPropertiesAsync();
            item.Artist = UIUtils.GetNoneNullString(musicProperties.Artist);
            item.Album = UIUtils.GetNoneNullString(musicProperties.Album);
            musicProperties = null;

            try
            {
                item.FolderItem = new FolderItem();
                item.FolderItem.FileItem = fileItem;
            }
            catch (Exception ex)
            {
                CoreLib.Common.EventLogger.Log("Music2UI class SetSpecificItem function GetThumbnailAsync call got an exception = " + ex.Message);
            }

            if (IsArtistItem == true)
            {
                // For an artist, Count is the number of distinct albums, so 10 files across 3
                // albums give 3; for an album, Count is the number of files.
                IEnumerable<IGrouping<object, StorageFile>> AlbumList = filelist.AsEnumerable()
                                         .GroupBy(MediaUtils.GetAlbum);
                item.Count = AlbumList.Count();
                item.CountString = AlbumList.Count().ToString();
                item.Name = item.Artist;
            }
            else
            {
                item.Count = filelist.Count;
                item.CountString = filelist.Count.ToString();
                item.Name = item.Album;
            }
            item.Title = item.Name;
            // image is never assigned, so the group's Image is set to null.
            item.Image = image;
            item.Grouped = true;


            // Cast with as, so the returned item is null if SetBasicProperties returns another
            // type.
            item = await Local2UI.SetBasicProperties(fileItem, item) as AudioGroupInformation;
            musicProperties = null;
            fileItem = null;
            return item;
        }

    }
}
