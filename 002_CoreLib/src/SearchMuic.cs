/*
 * Searches the Music library for audio files matching QueryStr and fills the shared result list
 * with their details. Search clears earlier results and builds one filter expression from five
 * metadata properties. It wraps that expression in a music-kind clause, which also excludes .mp3
 * files when ConfigureDef.bDisableMp3 is set, then runs the query ordered by title. Each file is
 * converted by Music2UI.SetSongItem, and only non-null results are added to
 * MediaDataContainer.dataList. Any exception ends the search and is logged, keeping whatever items
 * were already added.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using CoreLib.Common;
using AirGetConfigure;

namespace CoreLib
{   
    public class SearchMuic : SearchMedia
    {
        public SearchMuic()
        {
            SearchType = MediaLibraryDef.eSearchType.TYPE_SEARCH_MUSIC;
        }  
        public override async Task Search()
        {
          try
          {
            ClearData();
            StorageFolder myMusicFolder = KnownFolders.MusicLibrary;
            List<string> fileExtensions = MediaFileFilter.FilterMusic();
            QueryOptions queryOption = new QueryOptions(CommonFileQuery.OrderByTitle, fileExtensions);
            // Each call receives the filter built so far and returns it extended for the given
            // property, so the five calls accumulate into one expression.
            queryOption.UserSearchFilter = GetUserSearchFilter("System.FileName:", queryOption.UserSearchFilter, QueryStr);
            queryOption.UserSearchFilter = GetUserSearchFilter("System.Title:", queryOption.UserSearchFilter, QueryStr);
            queryOption.UserSearchFilter = GetUserSearchFilter("System.Music.Artist:", queryOption.UserSearchFilter, QueryStr);
            queryOption.UserSearchFilter = GetUserSearchFilter("System.Music.AlbumArtist:", queryOption.UserSearchFilter, QueryStr);
            queryOption.UserSearchFilter = GetUserSearchFilter("System.Music.AlbumTitle:", queryOption.UserSearchFilter, QueryStr);
            if (ConfigureDef.bDisableMp3 == true)
            {
               queryOption.UserSearchFilter = "(System.kind:music) AND (System.FileExtension:<>.mp3) AND("+queryOption.UserSearchFilter+")"; // ignore .mp3 extension
            }
            else
            {
               // The user clauses are parenthesised so they stay grouped as a single operand of
               // AND.
               queryOption.UserSearchFilter = "(System.kind:music) AND ("+queryOption.UserSearchFilter+")"; 
            }  
            // The whole result list is fetched before any file is converted.
            IReadOnlyList<StorageFile> fileList = await myMusicFolder.CreateFileQueryWithOptions(queryOption).GetFilesAsync();
            foreach (var item in fileList)
            {
               if (item != null)
               {
                  // Files that cannot be converted yield null and are skipped below.
                  AudioInformation data = await Music2UI.SetSongItem(item, true, true);
                  if (data != null)
                  {
                    base.MediaDataContainer.dataList.Add(data);
                  }  
               }      
            }
          }
          catch(Exception e)
          {
              // Catching here means callers see Search complete normally even when it failed.
              EventLogger.Log("SearchPage class doPhotoSearch function got an exception = "+e.Message);
          }
       }      
    }
}
