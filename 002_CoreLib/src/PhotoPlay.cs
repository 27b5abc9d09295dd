/*
 * Loads one play-queue image into the display from local files, DLNA servers, AirGet URLs or
 * pushed DMR sources, and rotates the image on request. UpdateImage opens a GUID session, marks
 * the previous session cancelled, resets the per-image state and dispatches by source type. Each
 * loader calls ShouldCancelUpdateImage between awaits and quits early once a newer request has
 * replaced it. Loaders leave an open stream in the shared stream field, which SetStreamSource and
 * SetStreamToImageContorl decode at a size from GetDestResolution and pass to the view through
 * SetImgDisplayViewSource. Failures set bPlayError and ErrorString, which UpdateImage reports
 * through HandlewithPlayError; InitUI must run before a local load because the overlay grid is
 * shown and hidden here.
 */
using AirGetConfigure;
using CoreLib.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.Graphics.Imaging;
using Windows.Media.PlayTo;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using static CoreLib.MediaLibraryDef;

namespace CoreLib
{
    public class PhotoPlay : MeidaItemPlayBack
    {
        /// <summary>
        /// Raised by UpdateImage and ReadSourceImageFromUri when bPlayError is set after a load,
        /// with the queue index and an enter ID of 0.
        /// </summary>
        public delegate Task<bool> eventHandlewithPlayError(int index, long getEnterID);

        /// <summary>
        /// Hands the view the decoded image source plus an extra object: the source stream, the
        /// WriteableBitmap itself, or null. The enter ID is 0 for normal loads and the
        /// Session.ShowImageSession ID for rotations.
        /// </summary>
        public delegate Task eventSetImgDisplayViewSource(MediaCommonInformation item, object _Image, object obj, long getEnterID);

        /// <summary>
        /// Holds the whole PlayTo source in memory between GetBufferFromStream and
        /// GetStreamFromBuffer; cleared before each read so a failed read leaves it null.
        /// </summary>
        private IBuffer CurrentBuffer;

        /// <summary>
        /// Set to the "OpenImageError" message from ErrorHandle when a load fails; setDmsPlaySource
        /// refuses to load while it is non-empty, and ResetPlayState clears it.
        /// </summary>
        public string ErrorString;

        /// <summary>
        /// Per-load failure flag; cleared by ResetPlayState at the start of each UpdateImage and
        /// read in its finally block to decide whether to raise HandlewithPlayError.
        /// </summary>
        public bool bPlayError;

        /// <summary>
        /// Overlay grid shown while a local file without a path is copied to a temp file, and
        /// collapsed once an image is displayed or the copy fails.
        /// </summary>
        protected Grid DisableThumbnailList;

        /// <summary>
        /// Accumulated rotation of the current image, kept as a BitmapRotation and advanced in
        /// quarter turns by RotateLorR; reset to None on each new image.
        /// </summary>
        protected BitmapRotation _curImgRotation;

        /// <summary>
        /// Temporary copy in the roaming folder of a local file without a filesystem path; it is
        /// deleted after display, and bTemp marks that it exists.
        /// </summary>
        protected StorageFile tmpImageFile;

        /// <summary>
        /// Stream opened by a loader and consumed by SetStreamSource, which disposes it and sets it
        /// to null after a successful display.
        /// </summary>
        protected IRandomAccessStream stream;

        protected bool bTemp;

        /// <summary>
        /// Maps each live UpdateImage session ID to its cancel flag. A true value means a newer
        /// request has replaced that session; the entry is removed when the check fires or the call
        /// ends.
        /// </summary>
        private Dictionary<string, bool> sessionsUpdateImage = new Dictionary<string, bool>();
        /// <summary>
        /// ID of the most recent UpdateImage call, so the next call can flag it for cancellation.
        /// </summary>
        private string lastSession = string.Empty;

        public event eventSetImgDisplayViewSource SetImgDisplayViewSource;
        public event eventHandlewithPlayError HandlewithPlayError;

        /// <summary>
        /// Item last loaded at the currently playing index; the Is*Source queries read it.
        /// </summary>
        protected ImageInformation CurImageInformation;

        public bool bRotating;

        /// <summary>
        /// Loads an image from a DLNA server. The file comes from the local cache or is streamed or
        /// downloaded from item.Path, then opened into the stream field and displayed. A true
        /// return also covers a cancelled load and the URL fallback path; false means failure with
        /// bPlayError usually set.
        /// </summary>
        private async Task<bool> setDmsPlaySource(ImageInformation item, int index, string getEnterID)
        {
            if (ShouldCancelUpdateImage(getEnterID))
                return true;
            // ShowError is not awaited here, so the method returns false as soon as it starts the
            // message.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                ErrorHandle.TheOnly.ShowError("NetworkIsNotAvailableAgain");
                return false;
            }
            Uri uripath = null;
            DlnaMediaItem DMi = (item.MediaStorageItem as DlnaMediaItem);
            // A missing device only raises the flag; the load continues, and SetStreamSource later
            // turns the flag into the error result.
            if (DMi.DlnaDev == null)
                bPlayError = true;

            if (!string.IsNullOrEmpty(ErrorString))
            {
                bPlayError = true;
                return false;
            }

            uripath = new Uri(item.Path);

            if (ShouldCancelUpdateImage(getEnterID))
                return true;

            EventLogger.Log("The playing image file path =" + uripath.ToString() + "&item's name=" + item.Name);

            string exts = "";


            // The try guards Path.GetExtension, which can throw on paths with invalid characters;
            // exts then stays empty and the fallback below applies.
            try
            {
                exts = Path.GetExtension(item.Path);
            }
            catch { }

            // Extension order: the path's own extension, then item.ExtName, then ".jpg". The
            // extension only names the temp streamed file, which lets the image loader identify
            // the format.
            if(string.IsNullOrEmpty(exts))
            {
                string exts1 = string.IsNullOrEmpty(item.ExtName) ? ".jpg" : item.ExtName;
                exts = exts1;
            }


            StorageFile storageFile = null;
            bool bDownloaded = false;

            StorageFile file = await CacheFileMgr.Theonly.GetCacheFile(item, false);

            if (ShouldCancelUpdateImage(getEnterID))
                return true;

            // Cache miss. The shared _waittingPlaybackEvent is reset while this method fetches the
            // file, and every exit below sets it again: cancellation, an open failure, or the
            // normal continue.
            if (file == null)  //create temp file and added it to  cacheFileList
            {
                CacheFileMgr.Theonly._waittingPlaybackEvent.Reset();
                try
                {
                    storageFile = await StorageFile.CreateStreamedFileFromUriAsync("temp" + exts, uripath, null);
                }
                catch { }
                // The download fallback runs only when creating the streamed file threw or
                // returned null; exceptions from both attempts are swallowed, leaving storageFile
                // null.
                if (storageFile == null)
                {
                    try
                    {
                        storageFile = await CacheFileMgr.Theonly.DownloadFileFromUri(item, false, true);
                    }
                    catch { }
                }
            }
            else
            {
                storageFile = file;
                bDownloaded = true;
            }

            // The event must be set before this early return, or any code waiting on it would stay
            // blocked.
            if (ShouldCancelUpdateImage(getEnterID))
            {
                CacheFileMgr.Theonly._waittingPlaybackEvent.Set();
                return true;
            }

            bool inputFile = false;
            try
            {
                if (storageFile != null)
                {
                    stream = await storageFile.OpenReadAsync();
                }
            }
            catch (Exception e)
            {
                EventLogger.Log("open files get exception , and exception string = " + e.Message + "&code = " + e.HResult.ToString());
                // For these two HResult codes the file cannot be read directly, so inputFile
                // switches to the URL path below. Any other exception ends the load as a failure.
                if (e.HResult == unchecked((int)0x80070005) || e.HResult == unchecked((int)0x80070002))
                {
                    inputFile = true;
                }
                else
                {
                    CacheFileMgr.Theonly._waittingPlaybackEvent.Set();
                    bPlayError = true;
                    return false;
                }
            }

            CacheFileMgr.Theonly._waittingPlaybackEvent.Set();
            if (ShouldCancelUpdateImage(getEnterID))
                return true;

            if (inputFile)
            {
                // URL fallback: SetStreamSource builds a BitmapImage from item.Path instead of
                // reading the stream. The method returns true even if this fails; the failure is
                // carried by bPlayError, which UpdateImage returns negated.
                bool retBoolean = await SetStreamSource(item, index, getEnterID, true);
                if (!retBoolean)
                    bPlayError = true;
                return true;
            }
            else
            {
                if (stream != null)
                {
                    // Only newly fetched files are copied into the cache; a file that came from
                    // the cache is not copied again.
                    if (!bDownloaded)
                        CacheFileMgr.Theonly.CopyFile(storageFile, item);

                    ImageProperties imagePro = await storageFile.Properties.GetImagePropertiesAsync();
                    if (ShouldCancelUpdateImage(getEnterID))
                        return true;
                    if (imagePro != null)
                    {
                        // The item's stored size is replaced by the decoded size only when the
                        // widths differ and both decoded values are non-zero. Later scaling in
                        // GetDestResolution uses these values.
                        if (imagePro.Width != item.Width)
                        {
                            if ((imagePro.Width != 0) && (imagePro.Height != 0))
                            {
                                item.Width = imagePro.Width;
                                item.Height = imagePro.Height;
                            }
                        }
                    }

                    bool retBoolean = await SetStreamSource(item, index, getEnterID);
                    if (!retBoolean)
                        bPlayError = true;
                    return retBoolean;
                }
                else
                {
                    // Reached when storageFile was null or opening it produced no stream; the load
                    // then fails with bPlayError set.
                    uripath = null;
                    storageFile = null;
                }

                bPlayError = true;
                return false;
            }
        }

        /// <summary>
        /// Displays an image pushed by a controller in renderer mode. Nothing is returned, so
        /// UpdateImage reports the outcome only through bPlayError.
        /// </summary>
        private async Task setDmrPlaySource(ImageInformation item, int index,string getEnterID)
        {
            if (ShouldCancelUpdateImage(getEnterID))
                return;
           
            // Gallaria requests carry a URI, while PlayTo requests carry a stream that is first
            // copied fully into memory.
            if ( PlayqueueMgr.NowPlayQueue.PlayType == ePlayType.DMR_GallariaPlay)
            {
                var Smed = (item.DmrSource as Gallaria.DLNAWinRT.SourceChangeRequestedEventArgs);
                stream = await getStreamFromUri(Smed.URI);
            }
            else
            {
                CurrentBuffer = null;
                await GetBufferFromStream((item.DmrSource as SourceChangeRequestedEventArgs).Stream);
                if (ShouldCancelUpdateImage(getEnterID))
                    return;
                if (CurrentBuffer != null)
                    stream = await GetStreamFromBuffer(CurrentBuffer);
            }

            // For Microsoft PlayTo the controller is told that metadata has loaded once a stream
            // exists, before the image is decoded.
            if (PlayqueueMgr.NowPlayQueue.PlayType == ePlayType.DMR_MSPlayTo)
            {
                DmrDmcMgr.SharedInstance.SendMsgToDmc(ePlayType.DMR_MSPlayTo, eDMREventType.LoadedMetadata_Event);
            }
            
            if (ShouldCancelUpdateImage(getEnterID))
                return;
            await SetStreamToImageContorl(item, stream, getEnterID);
        }

        /// <summary>
        /// Reads the whole source from offset 0 into CurrentBuffer with one LoadAsync of
        /// stream.Size bytes. Any exception is swallowed and leaves CurrentBuffer unchanged, which
        /// setDmrPlaySource nulls first.
        /// </summary>
        private async Task GetBufferFromStream(IRandomAccessStream stream)
        {
            try
            {
                var inputStream = stream.GetInputStreamAt(0);
                var dataReader = new DataReader(inputStream);

                await dataReader.LoadAsync((uint)stream.Size);
                CurrentBuffer = dataReader.ReadBuffer(dataReader.UnconsumedBufferLength);
                dataReader = null;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Copies the buffer into a new in-memory stream that the caller owns; returns null if
        /// writing fails.
        /// </summary>
        private async Task<IRandomAccessStream> GetStreamFromBuffer(IBuffer curbuffer)
        {
            try
            {
                var memoryStream = new InMemoryRandomAccessStream();
                var dataWriter = new DataWriter(memoryStream.GetOutputStreamAt(0));
                dataWriter.WriteBuffer(curbuffer, 0, curbuffer.Length);
                await dataWriter.StoreAsync();
                return memoryStream;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Opens the local file into the stream field. The return value is an error flag: true
        /// means opening threw, and false means success or cancellation. A file with an empty Path
        /// is first copied to the roaming folder under a GUID name, with the overlay grid shown
        /// during the copy.
        /// </summary>
        protected async Task<bool> CopyTmpFilefromSourcePath(MediaCommonInformation item,string currentSession)
        {
            bool retBoolean = false;
            // The local item's storage object is cast directly to StorageFile; a folder or other
            // non-file object makes this cast throw before the try block.
            StorageFile folder = (StorageFile)(item.MediaStorageItem as LocalStorageItem).LocalStorageFolder;
            if (ShouldCancelUpdateImage(currentSession))
                return false;
            try
            {
                if (string.IsNullOrEmpty(folder.Path))
                {
                    DisableThumbnailList.Visibility = Visibility.Visible;
                    try
                    {
                        StorageFile file =
                            await folder.CopyAsync(ApplicationData.Current.RoamingFolder, Guid.NewGuid().ToString());
                        tmpImageFile = file;
                        bTemp = true;
                    }
                    catch (Exception e)
                    {
                        EventLogger.Log("ImagePlaybackView class CopyTmpFilefromSourcePath function got an exception = " +
                                        e.Message);
                        DisableThumbnailList.Visibility = Visibility.Collapsed;
                        bTemp = false;
                    }
                    if (ShouldCancelUpdateImage(currentSession))
                        return false;


                    // If the copy failed, the original file is opened instead, so a failed copy
                    // alone does not fail the load.
                    if (bTemp && tmpImageFile != null)
                    {
                        stream = await tmpImageFile.OpenAsync(FileAccessMode.Read);
                    }
                    else
                    {
                        stream = await folder.OpenAsync(FileAccessMode.Read);
                    }
                }
                else
                {
                    stream = await folder.OpenAsync(FileAccessMode.Read);
                }
            }
            catch (Exception e)
            {
                retBoolean = true;
                EventLogger.Log("ImagePlaybackView class CopyTmpFilefromSourcePath function got an exception = " +
                                e.Message);
            }
            return retBoolean;
        }

        /// <summary>
        /// Loads a local image. The stored size must be positive, and the file is opened through
        /// CopyTmpFilefromSourcePath. SetStreamSource runs even after an error, so it records
        /// ErrorString and clears the ResolutionPlus state. Returns true on success or
        /// cancellation.
        /// </summary>
        public async Task<bool> UpdatImageForLocal(ImageInformation item, int index,string getEnterID)
        {
            if (ShouldCancelUpdateImage(getEnterID))
                return true;

            // A height or width of zero or less is treated as an unreadable image, so the file is
            // never opened; for example, 0x768 fails here.
            if (item.Height <= 0 || item.Width <= 0)
            {
                ErrorString = ErrorHandle.TheOnly.Contains("OpenImageError");
                bPlayError = true;
            }

            if (bPlayError == false)
            {
                bool bRet = await CopyTmpFilefromSourcePath(item, getEnterID);
                bPlayError = bRet;
            }

            Utils.Output("getEnterID = " + getEnterID + "palyID = " + PlayqueueMgr.NowPlayQueue.PlayingItemId);

            if (ShouldCancelUpdateImage(getEnterID))
                return true;

            await SetStreamSource(item, index, getEnterID,false);
            // SetStreamToImageContorl deletes the temp copy and nulls it after a successful
            // display, so this delete only runs when display failed or was skipped.
            if (tmpImageFile != null)
            {
                await tmpImageFile.DeleteAsync();
                DisableThumbnailList.Visibility = Visibility.Collapsed;
                tmpImageFile = null;
            }
            return !bPlayError;
        }

        /// <summary>
        /// Must be called before any local load, since the local path and SetStreamToImageContorl
        /// set the grid's Visibility.
        /// </summary>
        public void InitUI(Grid disableThumbnailList)
        {
            DisableThumbnailList = disableThumbnailList;
        }

        /// <summary>
        /// Drops the current item and rotation state when the page is left, then forces a
        /// collection to release image memory.
        /// </summary>
        public void ClearResourceForLeavePage()
        {
            CurImageInformation = null;
            _curImgRotation = BitmapRotation.None;
            GC.Collect();
        }

        /// <summary>
        /// Opens a read stream on the URI; returns null for a null URI or when opening throws.
        /// </summary>
        public async Task<IRandomAccessStream> getStreamFromUri(Uri itemUri)
        {
            IRandomAccessStream _memoryStream = null;
            if (itemUri != null)
            {
                try
                {
                    var stream = await RandomAccessStreamReference.CreateFromUri(itemUri).OpenReadAsync();
                    _memoryStream = stream;
                }
                catch { }
            }
            return _memoryStream;
        }

        /// <summary>
        /// Same as getStreamFromUri but starts from an existing stream reference; null input or any
        /// failure gives null.
        /// </summary>
        public async Task<IRandomAccessStream> getStreamFromReference(RandomAccessStreamReference reference)
        {
            IRandomAccessStream _memoryStream = null;
            if (reference != null)
            {
                try
                {
                    var stream = await reference.OpenReadAsync();
                    _memoryStream = stream;
                }
                catch { }
            }
            return _memoryStream;
        }

        /// <summary>
        /// Displays an image streamed from a URI under the item's name and disposes the stream
        /// afterwards. A failure to open sets bPlayError, and the error event is then raised with
        /// enter ID 0.
        /// </summary>
        private async Task ReadSourceImageFromUri(MediaCommonInformation item, int index, Uri uri,string getEnterID)
        {
            try
            {
                StorageFile file =
                    await
                        StorageFile.CreateStreamedFileFromUriAsync(item.Name, uri,
                            null);
                IRandomAccessStream stream = await file.OpenAsync(FileAccessMode.Read);
                await SetStreamToImageContorl(item as ImageInformation, stream,getEnterID);
                if (stream != null)
                    stream.Dispose();
                stream = null;
                stream = null;
            }
            catch
            {
                bPlayError = true;
            }

            if (bPlayError)
                HandlewithPlayError(index, 0);
        }

        /// <summary>
        /// Displays the current load, either from the stream field or, when bUsingUrl is true, from
        /// item.Path as a URI. If bPlayError was already set, it only records ErrorString and
        /// clears the ResolutionPlus state. After a display without exceptions the stream field is
        /// disposed and set to null.
        /// </summary>
        protected async Task<bool> SetStreamSource(ImageInformation item, int index, string getEnterID, bool bUsingUrl = false)
        {
            if (ShouldCancelUpdateImage(getEnterID))
                return true;
            try
            {
                if (bPlayError)
                {
                    ErrorString = ErrorHandle.TheOnly.Contains("OpenImageError");
                    ResolutionPlus.SharedInstance.ClearLastImageStream();
                    return false;
                }

                bool result = true;
                if (!bUsingUrl)
                {
                    await SetStreamToImageContorl(item, stream,getEnterID);
                }
                else
                {
                    await SetUriToImageControl(item, new Uri(item.Path), getEnterID);
                }

                if (!result)
                    return false;
            }
            catch (Exception e)
            {
                // An exception here sets ErrorString but not bPlayError, so UpdateImage does not
                // raise HandlewithPlayError for it.
                EventLogger.Log("ImagePlaybackView class SetStreamSource got an exception =" + e.Message);
                ErrorString = ErrorHandle.TheOnly.Contains("OpenImageError");
                return false;
            }
            if (stream != null)
                stream.Dispose();
            stream = null;
            GC.Collect();
            return true;
        }

        /// <summary>
        /// Clears all per-image state so an error, stream or temp file from the previous image
        /// cannot affect the next load. The temp file is only dereferenced here, not deleted.
        /// </summary>
        public void ResetPlayState()
        {
            bTemp = false;
            tmpImageFile = null;
            stream = null;
            bPlayError = false;
            ErrorString = null;
            bRotating = false;
        }

        /// <summary>
        /// Returns true once for a session flagged by a newer UpdateImage and removes its entry at
        /// that point; later checks for the same session return false. An empty session is never
        /// cancelled, and an unknown session reads as not cancelled.
        /// </summary>
        private bool ShouldCancelUpdateImage(string session)
        {
            if (session.Equals(string.Empty))
                return false;
            bool shouldCancel = false;
            sessionsUpdateImage.TryGetValue(session, out shouldCancel);
            if (shouldCancel)
            {
                sessionsUpdateImage.Remove(session);
                EventLogger.Log("~~~~~~~~~~An load image process was cancelled.");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Entry point for showing the image at a queue index. It registers a new session and flags
        /// the previous session still in the dictionary as cancelled. Example: call A is awaiting a
        /// download when call B starts; B sets A's entry to true, and A's next
        /// ShouldCancelUpdateImage returns true, so A stops without displaying.
        /// </summary>
        public async Task<bool> UpdateImage(int index)
        {
            string currentSession = Guid.NewGuid().ToString();
            sessionsUpdateImage.Add(currentSession, false);
            if (lastSession != string.Empty && sessionsUpdateImage.Keys.Contains(lastSession))
            {
                sessionsUpdateImage[lastSession] = true;
            }
            lastSession = currentSession;

            try
            {
                ResetPlayState();
                ImageInformation item = PlayqueueMgr.NoMusicQueue.GetItem(index) as ImageInformation;
                if (item == null)
                    return false;
                // Only the playing index updates CurImageInformation, so loading another index
                // leaves the source queries unchanged.
                if (index == PlayqueueMgr.NoMusicQueue.PlayingItemId)
                    CurImageInformation = item;
                _curImgRotation = BitmapRotation.None;

                if (item.MediaStorageItem == null && item.DmrSource == null)
                    return false;

                if (ShouldCancelUpdateImage(currentSession))
                    return true;
                // The branches are tested in this order, and the first source type that matches
                // wins.
                if (item.IsAirgetSource())
                {
                    // The AirGet loader is async void and is not awaited, so true is returned
                    // before the image is shown and its failures do not reach this method.
                    UpdateImageforAirGet(item,currentSession);
                    return true;
                }
                else if (item.IsLocalSource())
                    return await UpdatImageForLocal(item, index, currentSession);
                else if (item.IsDlnaSource())
                    return await setDmsPlaySource(item, index, currentSession);
                else if (item.IsSkyDriveSource())
                    return await UpdateImageforSkydrive(item, index, currentSession);
                else if ((item.DmrSource != null && PlayqueueMgr.NowPlayQueue.IsDmrPlayType))
                    await setDmrPlaySource(item, index,currentSession);
            }
            catch (Exception e)
            {
                // An exception clears the flag, so the finally block does not raise
                // HandlewithPlayError and the method returns true.
                bPlayError = false;
                EventLogger.Log("ImagePlaybackView class UpdateImage function got an exception = " + e.Message);
            }
            finally
            {
                if (bPlayError)
                {
                    HandlewithPlayError(index, 0);
                }

                GC.Collect();
                try
                {
                    // The entry may already be gone if the cancel check removed it;
                    // Dictionary.Remove then returns false without throwing.
                    sessionsUpdateImage.Remove(currentSession);
                }
                catch
                {

                }
            }
            return !bPlayError;
        }

        /// <summary>
        /// Builds a BitmapImage straight from the URI. Decode size is limited by GetDestResolution
        /// only when both stored dimensions are non-zero; otherwise the image decodes at full size.
        /// </summary>
        private async Task<bool> SetUriToImageControl(ImageInformation item, Uri uripath, string getEnterID)
        {
            if (ShouldCancelUpdateImage(getEnterID))
                return true;
            BitmapImage source = new BitmapImage(uripath);
            int nH = 0, nW = 0;

            if (item.Height != 0 && item.Width != 0)
            {
                GetDestResolution(item.Height, item.Width, ref nH, ref nW);
                source.DecodePixelHeight = nH;
                source.DecodePixelWidth = nW;
            }

            await SetImgDisplayViewSource(item, source, null, 0);
            if (ShouldCancelUpdateImage(getEnterID))
                return true;
            source = null;

            return true;
        }

        /// <summary>
        /// Decodes the stream and hands the result to the view. A null or empty stream fails with
        /// bPlayError set. After a successful hand-off the overlay grid is hidden and any temp copy
        /// is deleted.
        /// </summary>
        private async Task<bool> SetStreamToImageContorl(ImageInformation item, IRandomAccessStream stream,string getEnterID)
        {
            if (ShouldCancelUpdateImage(getEnterID))
                return true;
            if (stream != null && stream.Size > 0)
            {
                if (AirGetConfigure.ConfigureDef.SupportResolutionPlus)
                {
                    // In ResolutionPlus mode the image is built through ResolutionPlus with no
                    // rotation; a null result counts as a failed load.
                    var source = await ResolutionPlus.CreateSourceUseImgEffect(stream, BitmapRotation.None);
                    if (ShouldCancelUpdateImage(getEnterID))
                        return true;
                    if (source != null)
                    {
                        await SetImgDisplayViewSource(item, source, stream,0);
                    }
                    else
                    {
                        bPlayError = true;
                    }
                }
                else
                {
                    // dt is the start time for the elapsed-time log written after the source is
                    // loaded.
                    DateTime dt = DateTime.Now;

                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.CreateOptions = BitmapCreateOptions.None;
                    int nH = 0, nW = 0;

                    // Decode size comes from the item's stored dimensions. For example, with a
                    // 1600x800 screen, a 4000x3000 image decodes at 1066x800.
                    GetDestResolution(item.Height, item.Width, ref nH, ref nW);
                    bitmapImage.DecodePixelHeight = nH;
                    bitmapImage.DecodePixelWidth = nW;

                    EventLogger.Log("image name:" + item.Name);
                    EventLogger.Log("image DecodePixelHeight:" + nH);
                    EventLogger.Log("image DecodePixelWidth:" + nW);

                    // Rewinds so decoding starts at the first byte even if the stream was read
                    // before.
                    stream.Seek(0);
                    // The view receives the empty BitmapImage before SetSourceAsync fills it, and
                    // the image appears once decoding finishes.
                    await SetImgDisplayViewSource(item, bitmapImage, stream,0);

                    if (ShouldCancelUpdateImage(getEnterID))
                        return true;

                    await bitmapImage.SetSourceAsync(stream);
                    bitmapImage = null;
                    DateTime dt4 = DateTime.Now;
                    TimeSpan ts4 = dt4 - dt;
                    EventLogger.Log("setDmsPlaysource,and SetStreamToImageContorl,display image =" + ts4.TotalMilliseconds);

                    bitmapImage = null;
                }
            }
            else
            {
                bPlayError = true;
                return false;
            }
            DisableThumbnailList.Visibility = Visibility.Collapsed;

            if (bTemp && tmpImageFile != null)
            {
                await tmpImageFile.DeleteAsync();

                bTemp = false;
                tmpImageFile = null;
            }
            return true;
        }

        /// <summary>
        /// The three queries check the source type of CurImageInformation and return false when
        /// there is no current item or no storage item.
        /// </summary>
        public bool IsAirGetSource()
        {
            bool retBoolean = false;
            if (CurImageInformation != null && CurImageInformation.MediaStorageItem != null)
            {
                if (CurImageInformation.MediaStorageItem.SourceType == Source_Type.eHG_Media)
                    retBoolean = true;
            }
            return retBoolean;
        }

        public bool IsDlnaSource()
        {
            bool retBoolean = false;
            if (CurImageInformation != null && CurImageInformation.MediaStorageItem != null)
            {
                if (CurImageInformation.MediaStorageItem.SourceType == Source_Type.Dlna_Media)
                    retBoolean = true;
            }
            return retBoolean;
        }

        public bool IsLocalSource()
        {
            bool retBoolean = false;
            if (CurImageInformation != null && CurImageInformation.MediaStorageItem != null)
            {
                if (CurImageInformation.MediaStorageItem.SourceType == Source_Type.Local_Media)
                    retBoolean = true;
            }
            return retBoolean;
        }

        /// <summary>
        /// handle airget source item
        /// </summary>
        protected async void UpdateImageforAirGet(ImageInformation item,string getEnterID)
        {
            Uri playURl = item.WebURL;
            ImageSource _BTimage = null;

            if (ShouldCancelUpdateImage(getEnterID))
                return;

            if (AirGetConfigure.ConfigureDef.SupportResolutionPlus)
            {
                var openStream = await getStreamFromUri(playURl);
                if (ShouldCancelUpdateImage(getEnterID))
                    return;
                _BTimage = await ResolutionPlus.CreateSourceUseImgEffect(openStream, BitmapRotation.None);
            }
            else
            {
                _BTimage = new BitmapImage(playURl);
            }

            EventLogger.Log("The playing item's URL= " + playURl);
            SetImgDisplayViewSource(item, _BTimage, stream,0);
            GC.Collect();

            EventLogger.Log("The image playing item's URL= " + playURl);
        }

        /// <summary>
        /// handle skydrive item
        /// </summary>
        /// <param name="index"></param>
        protected async Task<bool> UpdateImageforSkydrive(ImageInformation item, int index,string getEnterID)
        {
            if (ShouldCancelUpdateImage(getEnterID))
                return true;

            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                await ErrorHandle.TheOnly.ShowError("NetworkIsNotAvailableAgain");
                return false;
            }

            return false;
        }

        /// <summary>
        /// Adds br to the stored rotation in quarter turns, modulo 4 on the enum values (None=0
        /// through Clockwise270Degrees=3). Example: a stored 270 plus a 90 turn gives (3+1)%4=0,
        /// which is None.
        /// </summary>
        public BitmapRotation GetCurImgRotateInfo(BitmapRotation br)
        {
            return (BitmapRotation)(((int)_curImgRotation + (int)br) % 4);
        }

        /// <summary>
        /// Turns the image by br relative to its current rotation. bRotating stays true until the
        /// redraw finishes, but an exception from Rotate leaves it set.
        /// </summary>
        public async Task RotateLorR(BitmapRotation br)
        {
            bRotating = true;
            _curImgRotation = GetCurImgRotateInfo(br);

            await Rotate(_curImgRotation);
            bRotating = false;
        }

        /// <summary>
        /// Redraws the playing item at the absolute rotation br. The enter ID comes from
        /// Session.ShowImageSession rather than the session dictionary; an ID of -1 skips the quit
        /// check before the file is opened.
        /// </summary>
        public async Task Rotate(BitmapRotation br)
        {
            long enterId = Session.ShowImageSession.ApplyforEnterID();

            ImageInformation item = PlayqueueMgr.NoMusicQueue.CurPlayingItem as ImageInformation;

            try
            {
                try
                {
                    if (AirGetConfigure.ConfigureDef.SupportResolutionPlus)
                    {
                        // ResolutionPlus first tries to rebuild from the image it already holds; a
                        // null result means it has none, so the file is opened again below.
                        var source = await ResolutionPlus.ReCreateSourceUseImgEffect(null, br, true);

                        if (source != null)
                        {
                            SetImgDisplayViewSource(item, source, null, enterId);
                        }
                        else
                        {
                            StorageFile file = null;
                            // Local items reuse their StorageFile; other items are streamed from
                            // item.Path. With no storage item, file stays null and OpenReadAsync
                            // throws, which the catch below reports as OpenImageError.
                            if (item.MediaStorageItem != null && item.MediaStorageItem.SourceType == Source_Type.Local_Media)
                                file = (StorageFile)(item.MediaStorageItem as LocalStorageItem).LocalStorageFolder;
                            else if(item.MediaStorageItem != null)
                            {               
                                Uri uripath = new Uri(item.Path);
                                file =
                             await
                                 StorageFile.CreateStreamedFileFromUriAsync(item.Name, uripath,
                                     null);
                            }
                            if (enterId != -1 && Session.ShowImageSession.ShouldbeQuit(enterId))
                                return;
                            var input = await file.OpenReadAsync();
                            source = await ResolutionPlus.CreateSourceUseImgEffect(input, br);
                            SetImgDisplayViewSource(item, source, null, enterId);
                        }
                    }
                    else
                    {
                        StorageFile file = null;

                        if (item.MediaStorageItem != null && item.MediaStorageItem.SourceType == Source_Type.Local_Media)
                            file = (StorageFile)(item.MediaStorageItem as LocalStorageItem).LocalStorageFolder;
                        else if(item.MediaStorageItem != null)
                        {
                            Uri uripath = new Uri(item.Path);
                            file =
                            await StorageFile.CreateStreamedFileFromUriAsync(item.Name, uripath, null);
                        }

                        if (enterId != -1 && Session.ShowImageSession.ShouldbeQuit(enterId))
                            return;

                        IRandomAccessStreamWithContentType newStream = await file.OpenReadAsync();

                        var bitmapDecoder = await BitmapDecoder.CreateAsync(newStream);
                        var transform = new BitmapTransform();
                        transform.Rotation = br;
                        int nH = 0, nW = 0;          
                        bool bReSize = false;
                        // Stored dimensions are preferred; the decoder's own pixel size is used
                        // only when either stored value is zero or less.
                        if (item.Height >0 && item.Width >0)
                        {
                            bReSize = GetDestResolution(item.Height, item.Width, ref nH, ref nW);
                        }
                        else
                        {
                            bReSize = GetDestResolution(bitmapDecoder.PixelHeight, bitmapDecoder.PixelWidth, ref nH, ref nW);
                        }

                        // Scaling happens only when the image is larger than the screen. Otherwise
                        // nH and nW already hold the source size, which the bitmap size below
                        // depends on.
                        if (bReSize)
                        {
                            transform.ScaledHeight = (uint)nH;
                            transform.ScaledWidth = (uint)nW;
                        }

                        // Pixels are read as Bgra8 with EXIF orientation ignored, so only br
                        // decides the final orientation.
                        var pixelData = await bitmapDecoder.GetPixelDataAsync(
                            BitmapPixelFormat.Bgra8,
                            bitmapDecoder.BitmapAlphaMode,
                            transform,
                            ExifOrientationMode.IgnoreExifOrientation,
                            ColorManagementMode.DoNotColorManage
                            );
                        var pixels = pixelData.DetachPixelData();
                        // The bitmap ends up nW pixels wide and nH tall, or nH wide and nW tall
                        // for 90 and 270 degree turns, which matches the rotated pixel data. For
                        // example, a scaled 1066x800 image turned 90 degrees gives an 800x1066
                        // bitmap.
                        int width = nH;
                        int height = nW;

                        if (br == BitmapRotation.Clockwise90Degrees || br == BitmapRotation.Clockwise270Degrees)
                        {
                            width = nW;
                            height = nH;
                        }

                        WriteableBitmap wBitmap = new WriteableBitmap(height, width);
                        var pixelStream = wBitmap.PixelBuffer.AsStream();

                        // The pixel buffer is width times height times 4 bytes for Bgra8, so its
                        // length is the number of bytes to copy.
                        await pixelStream.WriteAsync(pixels, 0, (int)pixelStream.Length);


                        await SetImgDisplayViewSource(item, wBitmap, wBitmap,enterId);

                        newStream.Dispose();
                        newStream = null;
                        file = null;
                        bitmapDecoder = null;
                        transform = null;
                        pixels = null;
                        pixelStream = null;
                        wBitmap = null;
                        newStream = null;
                        wBitmap = null;
                    }
                }
                catch (Exception e)
                {
                    ErrorHandle.TheOnly.ShowError("OpenImageError");
                    EventLogger.Log(e, e.Message);

                    return;
                }
            }
            finally
            {
                item = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Fits source height nSh and width nSw inside the screen while keeping the aspect ratio.
        /// It returns false with the size unchanged when the image already fits, and true when
        /// scaled. Example with a 1600x800 screen: 1000x700 fits and is unchanged; 4000x3000 has sr
        /// 1.333, below the screen ratio 2, so the result is height 800 and width
        /// (int)(800*1.333)=1066.
        /// </summary>
        protected bool GetDestResolution(long nSh, long nSw, ref int nH, ref int nW)
        {

            if ((nSh <= UIUtils.ScreenHeight) && (nSw <= UIUtils.ScreenWidth))
            {
                nH = (int)nSh;
                nW = (int)nSw;
                return false;
            }

            double rate = UIUtils.ScreenWidth / UIUtils.ScreenHeight;
            double sr = (double)nSw / (double)nSh;

            // Images at least as wide as the screen in proportion take the full screen width;
            // taller ones take the full screen height.
            if (rate <= sr)
            {
                nW = (int)UIUtils.ScreenWidth;
                nH = (int)(UIUtils.ScreenWidth / sr);
            }
            else
            {
                nH = (int)UIUtils.ScreenHeight;
                nW = (int)(UIUtils.ScreenHeight * sr);
            }
            return true;
        }
    }
}
