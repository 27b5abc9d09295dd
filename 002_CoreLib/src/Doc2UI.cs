/*
 * Turns Windows storage items into document view-model objects: one entry for a single file or
 * folder, or a group entry that sums up a folder. SetSpecificItem lets Local2UI fill the common
 * fields and then sets the path, a title without extension and the basic properties. SetGroupItem
 * queries the folder's files by date, names the group after the folder, and takes the date and the
 * file shown for the group from the first file that can be read.
 */
using AppResouceLibrary;
using CoreLib.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;

namespace CoreLib
{
    public class Doc2UI
    {
        
        /// <summary>
        /// The path serves both as location and as HashVal; folders return before a default
        /// thumbnail is set. Any exception is logged and the method returns null.
        /// </summary>
        public static async Task<DOCInformation> SetSpecificItem(IStorageItem fileFolderItem, bool isFile = true, bool bCameraRollData = false)
        {
            try
            {
                DOCInformation docInfo = new DOCInformation();
                Local2UI.SetLocalMediaInfo<DOCInformation>(ref docInfo, fileFolderItem, isFile, bCameraRollData);

                docInfo.Path = fileFolderItem.Path;
                docInfo.HashVal = fileFolderItem.Path;

                var fileName = fileFolderItem.Name;

                docInfo.Name = fileFolderItem.Name;

                docInfo.Title = Utils.GetFileNameWithoutExtension(docInfo.Name);

                var temp = await Local2UI.SetBasicProperties(fileFolderItem, docInfo);
                // The object returned by SetBasicProperties replaces docInfo through an as cast.
                docInfo = temp as DOCInformation;

                if (isFile == false)
                {
                    return docInfo;
                }

                docInfo.SetDefaultThumbnailImage();
                return docInfo;
            }
            catch (Exception ex)
            {
                EventLogger.Log("DOC2UI class SetSpecificItem function got an exception = " + ex.Message);
                return null;
            }
        }

        public async static Task<DOCGroupInformation> SetGroupItem(StorageFolder folder)
        {
            IReadOnlyList<StorageFile> fileList = null;
            
            DOCGroupInformation groupItem = null;

            // The query orders results by date, so the loop below reaches files in that order.
            var query = folder.CreateFileQueryWithOptions(new QueryOptions(CommonFileQuery.OrderByDate, null));
            fileList = await query.GetFilesAsync();
            groupItem = new DOCGroupInformation();
            LocalStorageItem temp = new LocalStorageItem();
            temp.LocalStorageFolder = folder;
            groupItem.MediaStorageItem = temp;
            temp = null;
            Media2UI.SetGroupProperty(ref groupItem, fileList.Count);

            groupItem.DateYYMMDD = folder.DisplayName;
            groupItem.Name = folder.DisplayName;
            groupItem.Title = folder.DisplayName;
            groupItem.FileCount = fileList.Count;

            StorageFile file = null;
            DOCInformation docInfo = null;
            LocalStorageItem localItem = null;
            // The loop leaves via break after the first file handled without an exception, and a
            // failing file is logged and the next one tried. In an empty folder DateModified and
            // FolderItem stay unset.
            for (int i = 0; i < fileList.Count; i++)
            {
                try
                {
                    file = fileList[i];
                    groupItem.DateModified = await Utils.GetImageFileDate(file);

                    docInfo = new DOCInformation();
                    localItem = new LocalStorageItem();
                    localItem.LocalStorageFolder = file; //file 其实是记录了这个IStorageItem
                    docInfo.MediaStorageItem = localItem;
                    docInfo.Path = file.Path;
                    docInfo.HashVal = file.Path;

                    groupItem.FolderItem = new FolderItem();
                    groupItem.FolderItem.FileItem = file;

                    break;
                }
                catch (Exception ex)
                {
                    EventLogger.Log("DOC2UI class SetGroupItem function got an exception = " + ex.Message);
                }
            }
            localItem = null;
            file = null;
            if (docInfo != null)
            {
                // Detaches the storage item from the temporary entry, which is then dropped; only
                // groupItem is returned.
                docInfo.MediaStorageItem = null;
            }
            docInfo = null;

            return groupItem;
        }

      

    }
}
