/*
 * Holds shared values for the whole app: size units, default and icon bitmaps, layout thresholds
 * and supported file extension and MIME lists. It also has two helpers that pick a default image
 * and one that fills the list of task types for the current source. Every member is static, and
 * many are public mutable fields rather than constants, so a change made anywhere is seen
 * everywhere. The bitmap fields are built once in the static initializer from package URIs
 * relative to _baseUri.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml.Media.Imaging;
using AirGetConfigure;
using Windows.UI.Xaml.Shapes;
using Windows.Storage;
using Windows.UI.Core;
using CoreLib.Common;
using Windows.UI;
using Windows.UI.Xaml.Media;

using Windows.Graphics.Imaging;
using Windows.System;


namespace CoreLib
{
    public static class Constant
    {
        /// <summary>
        /// Units are in bytes; GB is 1024^3 = 1,073,741,824, which still fits in int (max
        /// 2,147,483,647).
        /// </summary>
        public const int KB = 1024;
        public const int MB = 1024 * 1024;
        public const int GB = 1024 * 1024 * 1024;
        /// <summary>
        /// TB needs long: 1024L makes the multiplication 64-bit, giving 1,099,511,627,776, which
        /// would overflow int.
        /// </summary>
        public const long TB = 1024L * GB;

        /// <summary>
        /// Returns one of the shared static BitmapImage references rather than a new object, so
        /// every caller shows the same instance; Doc_type and any unlisted type both fall back to
        /// FileImg.
        /// </summary>
        public static BitmapSource GetdefaultImage(MediaCommonInformation.eItemType itemType)
        {
            switch (itemType)
            {
                case MediaCommonInformation.eItemType.Image_type:
                    return PhotoImg;

                case MediaCommonInformation.eItemType.Music_type:
                    return MusicImg;

                case MediaCommonInformation.eItemType.Video_type:
                    return VideoImg;
                case MediaCommonInformation.eItemType.Doc_type:
                    return FileImg;
                case MediaCommonInformation.eItemType.Folder_type:
                    return FolderImg;
                default:
                    return FileImg;

            }
        }

        /// <summary>
        /// Maps a play-queue type to a package-relative image path; image, video and music queues
        /// each get their default, and any other queue type keeps the initial empty string.
        /// </summary>
        public static string GetdefaultImagePath(MediaLibraryDef.ePlayQueueType itemType)
        {
            string defaultImage = "";
            if (itemType == MediaLibraryDef.ePlayQueueType.Image_Queue)
            {
                defaultImage = "Images/default/photo_default.png";
            }
            else if (itemType == MediaLibraryDef.ePlayQueueType.Video_Queue)
            {
                defaultImage = "Images/default/video_default.png";

            }
            else if (itemType == MediaLibraryDef.ePlayQueueType.Music_Queue)
            {
                defaultImage = "Images/default/music_default.png";

            }
            return defaultImage;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, so calling it twice on the same list
        /// adds duplicates. The order is fixed: DOC, IMAGE, VIDEO and MUSIC, TV, ALL. For example,
        /// with source eHG_Media and bIncludingAll true, the list gains DOC, IMAGE, VIDEO, MUSIC,
        /// ALL; TV is skipped because the source is neither Dlna_Media nor All_Media.
        /// </summary>
        public static void LoadSupportedTaskList(List<MediaLibraryDef.eTaskType> taskTypeList, bool bIncludingAll = true)
        {
            if (CoreLib.StatesMgr.TheOnly.CurSourceType == MediaLibraryDef.Source_Type.eHG_Media) taskTypeList.Add(MediaLibraryDef.eTaskType.TYPE_DOC);
            taskTypeList.Add(MediaLibraryDef.eTaskType.TYPE_IMAGE);
            // Passing false limits the result to images plus the entries that depend on the
            // source.
            if (bIncludingAll)
            {
                taskTypeList.Add(MediaLibraryDef.eTaskType.TYPE_VIDEO);
                taskTypeList.Add(MediaLibraryDef.eTaskType.TYPE_MUSIC);
            }

            // TV needs both the configuration flag and a DLNA or all-sources view.
            if (ConfigureDef.SuooprtTV && (CoreLib.StatesMgr.TheOnly.CurSourceType == MediaLibraryDef.Source_Type.Dlna_Media || CoreLib.StatesMgr.TheOnly.CurSourceType == MediaLibraryDef.Source_Type.All_Media))
            {
                taskTypeList.Add(MediaLibraryDef.eTaskType.TYPE_TV);
            }

            // ALL is added last, and only when the current source is not All_Media.
            if (CoreLib.StatesMgr.TheOnly.CurSourceType != MediaLibraryDef.Source_Type.All_Media) taskTypeList.Add(MediaLibraryDef.eTaskType.TYPE_ALL);

        }


        //Misc--------------
        public static bool FJPremierOrTL { get { return ConfigureDef.SupportDlna ? true : false; } }

        //Layout---------------------

        public static bool DisableForFJSTD { get { return false; } }
        /// <summary>
        /// The layout values are plain static doubles rather than const, so they can be reassigned
        /// at run time and every reader sees the new value.
        /// </summary>
        public static double PLAYBACKSMALLSIZE = 672;
        public static double PLAYBACKMIDDLESIZE = 1024;
        public static double APPBARDMCORMUSICBOUND = 806;
        public static double STANDARDSMALLSIZE = 360;
        public static double STANDARDMIDDLESIZE = 520;
        public static double APPBARNOMUSICORDMCBOUND = 380;
        public static double APPBARSELECTMODEDMCORMUSICBOUND = 966;
        public static double PLAYBACKAPPBARVIDEOBOUND = 1024;
        public static double PLAYBACKAPPBARIMAGELOCAL = 680;
        public static double PLAYBACKAPPBARIMAGENOTLOCAL = 500;
        public static double PLAYBACKAPPBARMUSICSELECTIONMODE = 360;
        public static double PLAYBACKAPPBARMUSIC = 1024;

        public static double DMCVIDEOBOUND = 690;
        public static double DMCIMAGEBOUND = 520;
        public static double DMCMUSICBOUND = 850;

        public static double DMRBOUND = 360;
        public static double MAINWINDOWLOGOBOUND = 700;
        public static double NORMALMODEUIBOUND = 1024;
        public static double MOBILELINKSMALLSIZE = 672;
        public static double MOBILELINKMIDDLESIZE = 1024;
        public static double MOBILELINKFULLSCREENSIZE = 1366;


        //for check internet state--------
        public static DateTime _TerminateTime = new DateTime(2015, 10, 15);


        //for playback
        public static String BadPhotoPlaybackImage = "ms-appx:/images/skin/common/photo_fail.png";

        //icons for toast
        public static Uri _baseUri = new Uri("ms-appx:///");
        /// <summary>
        /// These initializers use _baseUri, and static fields initialize in declaration order, so
        /// _baseUri must stay above them; if it moved below, it would still be null here and the
        /// Uri constructor would throw.
        /// </summary>
        public static Uri InComingMsgToastUri = new Uri(_baseUri, "Images/Product/logo/msgIncomingPic.png");
        public static Uri InComingCallToastUri = new Uri(_baseUri, "Images/Product/logo/phoneIncomingPic.png");


        //默认图片
        public static BitmapImage AvatarImg = new BitmapImage(new Uri(_baseUri, "Images/default/default_avatar.png"));
        /// <summary>
        /// Each default bitmap is created once when the class initializes and is shared by every
        /// user; GetdefaultImage hands out these same instances.
        /// </summary>
        public static BitmapImage FolderImg = new BitmapImage(new Uri(_baseUri, "Images/default/folder_default.png"));
        public static BitmapImage MusicImg = new BitmapImage(new Uri(_baseUri, "images/default/music_default.png"));
        public static BitmapImage PhotoImg = new BitmapImage(new Uri(_baseUri, "images/default/photo_default.png"));
        public static BitmapImage VideoImg = new BitmapImage(new Uri(_baseUri, "images/default/video_default.png"));
        public static BitmapImage FileImg = new BitmapImage(new Uri(_baseUri, "images/default/file_default.png"));

        //CallLog Icon
        public static BitmapImage incommingImg = new BitmapImage(new Uri(_baseUri, "Images/Product/logo/callLog-incoming.png"));
        public static BitmapImage outgoingImg = new BitmapImage(new Uri(_baseUri, "Images/Product/logo/callLog-outGoing.png"));
        public static BitmapImage missedImg = new BitmapImage(new Uri(_baseUri, "Images/Product/logo/callLog-missed.png"));

        //HomePage--------------------------
        public static BitmapImage bgfileimg = new BitmapImage(new Uri(_baseUri, "Images/Skin/common/files_bg.png")); //files_bg.png
        /// <summary>
        /// Home page entries come in pairs: a bg* background image and a matching _* logo image for
        /// each feature.
        /// </summary>
        public static BitmapImage _fileimg = new BitmapImage(new Uri(_baseUri, "Images/Product/logo/files.png"));

        public static BitmapImage bgvideoimg = new BitmapImage(new Uri(_baseUri, "Images/Skin/common/videos_bg.png"));//videos_bg.png
        public static BitmapImage _videoimg = new BitmapImage(new Uri(_baseUri, "Images/Product/logo/videos.png"));

        public static BitmapImage bgcameraimg = new BitmapImage(new Uri(_baseUri, "Images/Skin/common/camera_bg.png"));
        public static BitmapImage _cameraimg = new BitmapImage(new Uri(_baseUri, "Images/Product/logo/camera.png")); 

        public static BitmapImage bgmusicimg = new BitmapImage(new Uri(_baseUri, "Images/Skin/common/music_bg.png"));
        public static BitmapImage _musicimg = new BitmapImage(new Uri(_baseUri, "Images/Product/logo/music.png")); 
        
        public static BitmapImage bgAppimg = new BitmapImage(new Uri(_baseUri, "Images/Skin/common/apps_bg.png"));
        public static BitmapImage _appimg = new BitmapImage(new Uri(_baseUri, "Images/Product/logo/apps.png")); 

        public static BitmapImage bgcontactimg = new BitmapImage(new Uri(_baseUri, "Images/Skin/common/Contacts_bg.png"));
         public static BitmapImage _contactimg = new BitmapImage(new Uri(_baseUri, "Images/Product/logo/contacts.png")); 

        public static BitmapImage bgcalllogimg = new BitmapImage(new Uri(_baseUri, "Images/Skin/common/calllogs_bg.png"));
         public static BitmapImage _calllogimg = new BitmapImage(new Uri(_baseUri, "Images/Product/logo/calllogs.png")); 

        public static BitmapImage bgMsgimg = new BitmapImage(new Uri(_baseUri, "Images/Skin/common/messages_bg.png"));
        public static BitmapImage _msgimg = new BitmapImage(new Uri(_baseUri, "Images/Product/logo/messages.png")); 
        
        public static BitmapImage bgScreenMirroring = new BitmapImage(new Uri(_baseUri, "Images/Skin/common/screensharing_bg.png"));
         public static BitmapImage _screenmirroringimg = new BitmapImage(new Uri(_baseUri, "Images/Product/logo/screensharing.png")); 

        public static string Manufacture = "gallaRia";
        public static string OSVersion = "6.2";
        /// <summary>
        /// 19 is the Android API level for version 4.4, as the name states.
        /// </summary>
        public static int AndroidOsVersion4_4 = 19;

        // Check requestinfo retrying
        public static bool isRetrying = false;

        /// <summary>
        /// Entries are lowercase and include the leading dot; the add* lists further down hold
        /// narrower sets.
        /// </summary>
        public static string[] SupportVedioExtList =
        {
            ".mpe", ".tts", ".mpv2",
            ".mpeg",".mpg",
            ".m2ts",".m2t",".mts",".ts",
            ".3g2",".3gp2",
            ".3gp", ".3gpp",
            ".m4v",
            ".mp4",
            ".mov",
            ".asf",
            ".wmv",".avi"
        };
        public static string[] SupportMusicExtList =
        {
            ".m4a",".wma",".aac",".adts",
            ".mp3",
            ".wav"
        };
        public static string[] SupportPhotoExtList =
        {
            ".jpg",".jpeg",".jpe",
            ".png",
            ".bmp",".dib",
            ".jxr",".wdp",
            ".gif",
            ".ico",
            ".tiff",".tif",
            ".jfif"
        };
        /// <summary>
        /// Ten MIME types: Office Open XML and legacy Office formats, PDF, plain text, RTF and CSV.
        /// </summary>
        public static string[] SUPPORT_MIME_TYPE = { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", 
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", 
            "application/vnd.openxmlformats-officedocument.presentationml.presentation", 
            "application/msword", 
            "application/vnd.ms-excel", 
            "application/vnd.ms-powerpoint", 
            "application/pdf", 
            "text/plain", 
            "text/rtf", 
            "text/csv" };
        /// <summary>
        /// Covers more than the MIME list; for example, .xps and .html are here but have no MIME
        /// entry there.
        /// </summary>
        public static string[] SupportDocumentExtList =
        {
            ".doc",".dot",".docx",
            ".xls",".xlsx",
            ".ppt",".pptx",
            ".pdf",
            ".txt",
            ".rtf",".csv",".xps",
            ".html",".htm"
        };

        /// <summary>
        /// addVidExt, addAudExt and addImgExt are each a subset of the matching Support list above.
        /// </summary>
        public static string[] addVidExt = { ".3gp", ".mp4", ".mov" };
        public static string[] addAudExt = { ".m4a", ".aac", ".mp3", ".wav" };
        public static string[] addImgExt = { ".jpg", ".gif", ".png" };
        /// <summary>
        /// Unlike the three lists above, this one is not a subset: .vcf, .zip and .rar appear here
        /// but not in SupportDocumentExtList.
        /// </summary>
        public static string[] addDocExt = 
        { 
            ".doc",			
            ".docx",    
            ".xls",    
            ".xlsx",
            ".ppt",
            ".pptx",
            ".pdf",
            ".txt",			
            ".rtf",    
            ".html",    
            ".htm",    
            ".vcf",
            ".csv",
            ".zip",    
            ".rar"
        };



        //added for split tak of getting data
        public static int SlideShowStart = 2;
        public static int SlideShowEnd = 10;
        public static int DataSeperateGettingPerAmount = 100;
        
        //新视频编码
        public static string MFVideoFormat_MPEG2 = "{E06D8026-DB46-11CF-B4D1-00805F6CBBEA}";


        //DLNA
        // Configure an UPnP GID to always retrieve the same one from the media server
        public static string LocalGUID = "314cd7d4-d68c-4514-b37d-16465cbea6bc";

        //package name for direct download 
        public static string MobilePackageName = "com.gallaria.pconnect.tsb";
        public static string AndoridMobilePackageURl = "https://play.google.com/store/apps/details?id=com.gallaria.pconnect.tsb";
        public static string iOSMobilePackageURl = "https://itunes.apple.com/jp/app/gallaria-truelink+-phone/id908926392?mt=8";
        public static string MessageClickHereURl = @"http://www.vendor.example/intouch/phone-app/V1-Manual/fq.html";
    }

}
