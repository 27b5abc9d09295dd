using AirGetConfigure;
using CoreLib.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Search;
using Windows.UI.Xaml.Media.Imaging;
using Windows.ApplicationModel;

namespace CoreLib
{
    /// <summary>
    /// Builds a VideoInformation record for one local video file, or returns null when the video is
    /// DRM protected, is MPEG-2 without MPEG-2 support enabled, or reading it throws.
    /// </summary>
    public class Video2UI
    {
        /// <summary>
        /// With bGetAsyncInfo false, no properties are read, so protected or MPEG-2 files are not
        /// filtered and size, title and duration stay unset.
        /// </summary>
        public static async Task<VideoInformation> SetVideoItem(StorageFile fileItem, bool isFile = true, bool bGetAsyncInfo = true)
        {
            VideoInformation Info = null;
            try
            {
                if (fileItem != null)
                {
                    VideoProperties InfoVideo = null;
                    if (bGetAsyncInfo)
                    {
                        InfoVideo = await fileItem.Properties.GetVideoPropertiesAsync();

                        List<string> propertiesKeyList = new List<string>();
                        propertiesKeyList.Add("System.DRM.IsProtected");
                        propertiesKeyList.Add("System.Video.Compression");
                        var readProperties = await InfoVideo.RetrievePropertiesAsync(propertiesKeyList);

                        // A missing key leaves result null, and Convert.ToBoolean(null) is false,
                        // so a file without the DRM property counts as unprotected.
                        object result = false;
                        readProperties.TryGetValue("System.DRM.IsProtected", out result);
                        if (Convert.ToBoolean(result))
                        {
                            return Info;
                        }

                        result = string.Empty;
                        readProperties.TryGetValue("System.Video.Compression", out result);
                        // The compression value is compared as a string against the MPEG-2 format
                        // constant; a null value skips the check.
                        if (result != null && result.ToString().Equals(Constant.MFVideoFormat_MPEG2))
                        {
                            if (!ConfigureDef.bMpeg2Support)
                            {
                                return Info;
                            }
                        }
                    }

                    Info = new VideoInformation();
                    Local2UI.SetLocalMediaInfo(ref Info, fileItem, isFile, false);

                    if (bGetAsyncInfo)
                    {
                        // The "as" cast yields null if SetBasicProperties returns another type,
                        // and the next line would then throw into the catch, which returns null.
                        Info = await Local2UI.SetBasicProperties(fileItem, Info) as VideoInformation;
                        Info.Title = Utils.GetFileNameWithoutExtension(fileItem.Name);
                        // Rebuilding from hours, minutes and seconds drops fractions and days: 1
                        // day 2:03:04.900 becomes 02:03:04.
                        Info.Duration = new TimeSpan(InfoVideo.Duration.Hours, InfoVideo.Duration.Minutes, InfoVideo.Duration.Seconds);
                        Info.Width = InfoVideo.Width;
                        Info.Height = InfoVideo.Height;
                        InfoVideo = null;
                    }
                    else
                    {
                        Info.bBasicInfoRetrieved = Info.bAdvancedInfoRetried = false;
                    }
                    InfoVideo = null;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed; callers only see a null result.
                EventLogger.Log("Video2UI class SetSpecificItem function got an exception = " + ex.Message);
            }
            return Info;
        }

    }

}
