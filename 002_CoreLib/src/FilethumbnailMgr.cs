/*
 * Manages a cache folder for media thumbnails under the app's local folder. It sets an item's
 * displayed image either from a cached file or from the item's remote thumbnail URI. A single
 * instance is created by CreateInstance and read through Theonly, which is null until
 * CreateInstance runs. When ConfigureDef.beHGSupport is set, CreateInstance prepares the
 * Thumbnail\AirGet folders; otherwise they stay unset until RemoveAllThumbFiles initializes them
 * on demand.
 */
using System;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using AirGetConfigure;
using System.IO;
using CoreLib.Common;

namespace CoreLib
{
    public class FilethumbnailMgr
    {

        #region Data
        protected static FilethumbnailMgr only;
        private StorageFolder ThumbnailFolder;
        private StorageFolder AirGetThumbnailFolder;
        private static readonly string MetroStyleDataPath = ApplicationData.Current.LocalFolder.Path;
        /// <summary>
        /// Marks that InitThumbnailFolder has started; together with a non-null
        /// AirGetThumbnailFolder, it makes later calls return at once.
        /// </summary>
        private bool enter = false;
        #endregion


        public static FilethumbnailMgr Theonly
        {
            get
            {
                return only;
            }
        }

        protected FilethumbnailMgr() { }

        /// <summary>
        /// Replaces any existing instance each time it is called; an exception from folder setup
        /// reaches the awaiting caller.
        /// </summary>
        public static async Task CreateInstance()
        {
            only = new FilethumbnailMgr();
            if (ConfigureDef.beHGSupport)
                await only.InitThumbnailFolder();
        }

        public async Task InitThumbnailFolder()
        {
            if (enter && AirGetThumbnailFolder != null)
                return;
            enter = true;
            bool EstablishAirGetThumbFldFlag = false;

            try
            {
                // OpenIfExists reuses an existing folder; if the call throws anyway, the code
                // falls back to GetFolderAsync, and a failure there is not caught and leaves this
                // method.
                ThumbnailFolder = await ApplicationData.Current.LocalFolder.CreateFolderAsync("Thumbnail", CreationCollisionOption.OpenIfExists);

            }
            catch
            {
                EstablishAirGetThumbFldFlag = true;
            }

            if (EstablishAirGetThumbFldFlag)
            {
                ThumbnailFolder = await ApplicationData.Current.LocalFolder.GetFolderAsync("Thumbnail");
            }

            bool EstablishcurAirGetThumbFldFlag = false;
            try
            {
                // Uses the same create-then-open fallback for the AirGet subfolder, which lives
                // inside Thumbnail, so ThumbnailFolder must be set first.
                AirGetThumbnailFolder = await ThumbnailFolder.CreateFolderAsync("AirGet", CreationCollisionOption.OpenIfExists);
            }
            catch
            {
                EstablishcurAirGetThumbFldFlag = true;
            }

            if (EstablishcurAirGetThumbFldFlag)
            {
                AirGetThumbnailFolder = await ThumbnailFolder.GetFolderAsync("AirGet");
            }
        }

        public async Task DownloadFileFromUri(MediaCommonInformation item, Uri uri)
        {
        }

        public async Task<string> GetThumbnailFilePath(MediaCommonInformation item)
        {

            return "";
        }

        private string GetThumbFullPath(string thumName)
        {
            string fullPath = "";
            try
            {
                // Joins the parts with a backslash; if the folder is still null, the exception is
                // logged and the empty starting value is returned.
                fullPath = AirGetThumbnailFolder.Path + "\\" + thumName;
            }
            catch (Exception e)
            {
                CoreLib.Common.EventLogger.Log("FilethumbnailMgr class GetThumbPath function got an exception =" + e.Message);
            }
            return fullPath;
        }

        /// <summary>
        /// this function will call asynchronously 
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task SetThumbnail(MediaCommonInformation item)
        {
            try
            {
                // The flag is set before any loading, so each item is handled at most once, even
                // if the loading below fails.
                if (item.ImageisSet) return;
                item.ImageisSet = true;
                string thumbName = await GetThumbnailFilePath(item);
                string thumbFullPath = GetThumbFullPath(thumbName);
                // If there is no cached name or no file on disk, the remote ThumbMediaUri is shown
                // and a download is started without await, so this method does not wait for it.
                if (string.IsNullOrEmpty(thumbName) || !(await Utils.FileIsExist(thumbFullPath)))
                {
                    item.SetImage(item.ThumbMediaUri);
                    FilethumbnailMgr.Theonly.DownloadFileFromUri(item, item.ThumbMediaUri);
                }
                else
                {
                    item.SetImage(Constant._baseUri, thumbFullPath);
                }

            }
            catch (Exception e)
            {
                CoreLib.Common.EventLogger.Log("FilethumbnailMgr class SetThumbnail function got an exception =" + e.Message);

            }
        }


        public async Task RemoveAllThumbFiles()
        {
            //remove
            try
            {
                if (AirGetThumbnailFolder == null)
                    await InitThumbnailFolder();

                // PermanentDelete removes the whole AirGet folder and its contents without using
                // the recycle bin; failures, including a failed lazy init, are logged and
                // swallowed.
                await AirGetThumbnailFolder.DeleteAsync(StorageDeleteOption.PermanentDelete);
            }
            catch (Exception e)
            {
                CoreLib.Common.EventLogger.Log("FilethumbnailMgr class RemoveAllThumbFiles function got an exception =" + e.Message);

            }
            return;
        }



    }
}
