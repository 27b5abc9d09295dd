/*
 * Searches the Pictures library for image files matching QueryStr and fills the shared result list
 * with their details. Search clears earlier results and chains seven metadata properties, from
 * file name and title to camera, orientation, date taken and dimensions, into one filter. That
 * filter is then restricted to picture files, and the query runs ordered by title. Each file is
 * converted by Photo2UI.SetPhotoItem, and only non-null results are added to
 * MediaDataContainer.dataList. Any exception stops the loop and is logged, keeping items already
 * added.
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
   public class SearchPhoto : SearchMedia
   {
        public SearchPhoto()
        {
            SearchType = MediaLibraryDef.eSearchType.TYPE_SEARCH_IMAGE;
        }
        public override async Task Search()
        {
         try
         {
            ClearData();
            StorageFolder myPhotoFolder = KnownFolders.PicturesLibrary;
            List<string> fileExtensions = MediaFileFilter.FilterPhoto();        
            QueryOptions queryOption = new QueryOptions(CommonFileQuery.OrderByTitle, fileExtensions);
            // Each call extends the filter built so far with one property, so the seven calls
            // combine into a single expression.
            queryOption.UserSearchFilter = GetUserSearchFilter("System.FileName:", queryOption.UserSearchFilter, QueryStr);
            queryOption.UserSearchFilter = GetUserSearchFilter("System.Title:", queryOption.UserSearchFilter, QueryStr);
            queryOption.UserSearchFilter = GetUserSearchFilter("System.Photo.CameraManufacturer:", queryOption.UserSearchFilter, QueryStr);
            queryOption.UserSearchFilter = GetUserSearchFilter("System.Photo.CameraModel:", queryOption.UserSearchFilter, QueryStr);
            queryOption.UserSearchFilter = GetUserSearchFilter("System.Photo.Orientation:", queryOption.UserSearchFilter, QueryStr);
            queryOption.UserSearchFilter = GetUserSearchFilter("System.Photo.DateTaken:", queryOption.UserSearchFilter, QueryStr);
            queryOption.UserSearchFilter = GetUserSearchFilter("System.Image.Dimensions:", queryOption.UserSearchFilter, QueryStr);
            // Limits matches to pictures, with the user clauses parenthesised as one group.
            queryOption.UserSearchFilter = "(System.kind:picture)  AND ("+queryOption.UserSearchFilter+")"; 
                        
            // All matching files are collected before conversion starts.
            IReadOnlyList<StorageFile> fileList = await myPhotoFolder.CreateFileQueryWithOptions(queryOption).GetFilesAsync();
            foreach (StorageFile file in fileList)
            {
              // Conversion may return null, in which case the file is left out of the results.
              ImageInformation data = await Photo2UI.SetPhotoItem(file, true, false, true);         
              if (data != null)
              {   
                 base.MediaDataContainer.dataList.Add(data);
              }
            }
         }
         catch(Exception e)
         {
             // The exception is logged and swallowed, so Search still completes normally.
             EventLogger.Log("SearchPage class doPhotoSearch function got an exception = "+e.Message);
         }
        }
    }
}
