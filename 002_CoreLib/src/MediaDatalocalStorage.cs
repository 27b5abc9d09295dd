/*
 * Keeps the list of finished transfers in a JSON file in the app's local folder, through one
 * shared instance. ReadUploadFile opens or creates the file, parses it, and adds each stored entry
 * to TransferMgr.TheOnly.TransferDoneQueue. SaveUploadFile turns that queue back into
 * MediaInformation records and overwrites the file. Saving depends on the file handle that reading
 * sets, so ReadUploadFile must run first.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using System.Runtime.Serialization.Json;
using CoreLib.Common;

namespace CoreLib
{
    public class MediaDatalocalStorage
    {
        /// <summary>
        /// Built once when the class is first used; the private constructor means every caller
        /// shares this instance and its file handle.
        /// </summary>
        private static readonly MediaDatalocalStorage uploadStorage = new MediaDatalocalStorage();

        public static MediaDatalocalStorage UploadStorage
        {
            get { return uploadStorage; }
        }

        /// <summary>
        /// Set only by ReadUploadFile, and SaveUploadFile writes nothing while it is null.
        /// </summary>
        private StorageFile uploadFileHandle;
        private StorageFolder storageFolder = ApplicationData.Current.LocalFolder;
        private string strUploadFile = "UploadFile.XML";
        private UpLoadBean upLoadBean = new UpLoadBean();
        private bool loaded;
        private bool dbloaded;

        private MediaDatalocalStorage()
        {
        }

        public async Task ReadTransferDB()
        {
        }

        public async Task ReadUploadFile()
        {
            try
            {
                // OpenIfExists creates an empty file on first run and leaves an existing file's
                // content untouched.
                await ApplicationData.Current.LocalFolder.CreateFileAsync(strUploadFile, CreationCollisionOption.OpenIfExists);
                uploadFileHandle = await storageFolder.GetFileAsync(strUploadFile);
                if (uploadFileHandle != null)
                {
                    using (var fileStream = await uploadFileHandle.OpenSequentialReadAsync())
                    {
                        var bean = JSON.parse<UpLoadBean>(fileStream.AsStreamForRead());
                        foreach (var item in bean.UpDownloadList)
                        {
                            UpDownloadProgressInformation updownInfo = new UpDownloadProgressInformation();
                            item.CopyTo(ref updownInfo);
                            // The queue is not cleared here, so a second read adds the stored
                            // entries again.
                            TransferMgr.TheOnly.TransferDoneQueue.Add(updownInfo);
                        }
                    }
                }
                else
                {
                    uploadFileHandle = await ApplicationData.Current.LocalFolder.CreateFileAsync(
                        strUploadFile, CreationCollisionOption.ReplaceExisting);
                }
            }
            catch (System.Exception ex)
            {
                // Errors are only logged, so the task completes normally and the queue may hold
                // only part of the file.
                EventLogger.Log("MediaDataLocalStorage class ReadUploadFile function got an exception = " + ex.Message);
            }
        }

        public async Task SaveUploadFile()
        {
            try
            {
                if (uploadFileHandle != null)
                {
                    // Emptied first so the saved list matches the current queue instead of growing
                    // with each save.
                    upLoadBean.UpDownloadList.Clear();
                    foreach (UpDownloadProgressInformation updownInfo in TransferMgr.TheOnly.TransferDoneQueue)
                    {
                        MediaInformation mediaInfo = new MediaInformation();
                        mediaInfo.CopyFrom(updownInfo);
                        upLoadBean.UpDownloadList.Add(mediaInfo);
                    }
                    MemoryStream ms = new MemoryStream();
                    var ser = new DataContractJsonSerializer(upLoadBean.GetType());
                    ser.WriteObject(ms, upLoadBean);
                    using (Stream fileStream = await uploadFileHandle.OpenStreamForWriteAsync())
                    {
                        // The write stream starts at offset zero without truncating, so a shorter
                        // JSON would otherwise leave old bytes at the end.
                        fileStream.SetLength(0);
                        // WriteObject leaves the position at the end, and copying from there would
                        // write nothing.
                        ms.Seek(0, SeekOrigin.Begin);
                        await ms.CopyToAsync(fileStream);
                        await fileStream.FlushAsync();
                    }
                }
            }
            catch (System.Exception ex)
            {
                EventLogger.Log("MediaDataLocalStorage class SaveUploadFile function got an exception = " + ex.Message);
            }
        }
    }
}
