/*
 * Fills the fields shared by every media record from a storage item. SetLocalMediaInfo sets the
 * storage wrapper, path, lookup key, name, creation date and file/folder flags without any I/O.
 * SetBasicProperties then fetches size and modified date asynchronously.
 */
using System;
using System.Threading.Tasks;
using CoreLib.Common;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Search;
using Windows.UI.Xaml.Media.Imaging;

namespace CoreLib
{
    public class Local2UI
    {
        /// <summary>
        /// 更新文件简单属性
        /// </summary>
        public async static Task<MediaCommonInformation> SetBasicProperties(IStorageItem fileItem, MediaCommonInformation item)
        {
            // Any failure is swallowed, and the record comes back with size and dates unchanged.
            try
            {
                if (null != fileItem)
                {
                    BasicProperties basicProperties = await fileItem.GetBasicPropertiesAsync();
                    if (null != basicProperties)
                    {
                        item.Size = basicProperties.Size;
                        // The raw modified date is first checked by Utils.GetValidFileDate, and
                        // DateYYMMDD is then derived from that result, not from the raw value.
                        item.DateModified = Utils.GetValidFileDate(basicProperties.DateModified.DateTime);
                        item.DateYYMMDD = Utils.Date2strMMYY(item.DateModified);
                        basicProperties = null;
                    }
                }
            }
            catch { }
            return item;
        }

        /// <summary>
        /// The generic ref parameter lets callers pass a derived record type and keep that type.
        /// </summary>
        public static void SetLocalMediaInfo<T>(ref T item, IStorageItem fileFolderItem, bool isFile = true, bool bCameraRollData = false)
        where T : MediaCommonInformation
        {
            LocalStorageItem localStorageItem = new LocalStorageItem();
            localStorageItem.LocalStorageFolder = fileFolderItem;
            item.MediaStorageItem = localStorageItem;
            localStorageItem = null;

            item.Path = fileFolderItem.Path;
            // Items without a path get a key built from location and name, for example
            // FolderRelativeId "abc" with Name "a.jpg" gives "abca.jpg"; folders always use Path,
            // even when it is empty.
            if (string.IsNullOrEmpty(item.Path) && isFile)
            {
                item.HashVal = ((StorageFile)fileFolderItem).FolderRelativeId + fileFolderItem.Name;
            }
            else
            {
                item.HashVal = fileFolderItem.Path;
            }
            item.Name = fileFolderItem.Name;
            item.DateCreated = fileFolderItem.DateCreated.DateTime;
            // Camera-roll records take two UI columns and a dedicated display type.
            if (bCameraRollData)
            {
                item.UIColumnSpan = 2;
                item.DisplayUIType = CoreLib.Common.BindableBase.eDisplayUIType.CameraRoll_type;
            }
            // The two flags are always set as opposites of each other.
            item.IsFolder = !isFile;
            item.IsFile = isFile;
        }

    }
}
