/*
 * Searches the Videos library for video files whose name or title matches QueryStr and fills the
 * shared result list with their details. Search clears earlier results, builds the filter,
 * restricts it to video files and runs the query ordered by title. Each file is converted by
 * Video2UI.SetVideoItem, and only non-null results are added to MediaDataContainer.dataList.
 * Exceptions are logged and end the search.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;
using AirGetConfigure;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using CoreLib.Common;

namespace CoreLib
{
    public class SearchVideo : SearchMedia
    {
        public SearchVideo()
        {
            SearchType = MediaLibraryDef.eSearchType.TYPE_SEARCH_VIDEO;
        }
        public override async Task Search()
        {
          try
          { 
            ClearData();
            StorageFolder myVideoFolder = KnownFolders.VideosLibrary;
            List<string> fileExtensions = MediaFileFilter.FilterVideo();
            QueryOptions queryOption = new QueryOptions(CommonFileQuery.OrderByTitle, fileExtensions);
            // Only file name and title are searched here; each call extends the filter returned by
            // the previous one.
            queryOption.UserSearchFilter = GetUserSearchFilter("System.FileName:", queryOption.UserSearchFilter, QueryStr);
            queryOption.UserSearchFilter = GetUserSearchFilter("System.Title:", queryOption.UserSearchFilter, QueryStr);
            // The parentheses keep the user clauses together as one operand of the video-kind
            // condition.
            queryOption.UserSearchFilter = "(System.kind:video) AND ("+queryOption.UserSearchFilter+")"; 
            IReadOnlyList<StorageFile> fileList = await myVideoFolder.CreateFileQueryWithOptions(queryOption).GetFilesAsync();
            foreach (var item in fileList)
            {
               // A null result means the file could not be converted, and it is skipped.
               VideoInformation data = await Video2UI.SetVideoItem(item, true, true);
               if (data != null)
               {
                  base.MediaDataContainer.dataList.Add(data);
               }   
            }
          }
          catch(Exception e)
          {
             EventLogger.Log("SearchPage class doPhotoSearch function got an exception = "+e.Message);
          }
        }    
   }     
}
