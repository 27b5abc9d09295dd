/*
 * Builds the search and file-type filters used to query photos, music and videos from the system
 * file index. Each ref method sets an AQS UserSearchFilter on the given QueryOptions and adds the
 * supported extensions for that kind. The parameterless overloads return those extensions as a new
 * list.
 */
using System.Collections.Generic;
using Windows.Storage.Search;

namespace CoreLib
{
    public class MediaFileFilter
    {
        /// <summary>
        /// Shared by all callers. FilterPhoto and FilterMusic overwrite it; FilterVideo leaves it
        /// alone.
        /// </summary>
        static string aqsfilterName;

        public static void FilterPhoto(ref QueryOptions queryOptions)
        {
            aqsfilterName = "System.Kind:picture AND System.Size:>0";
            queryOptions.UserSearchFilter = aqsfilterName;
            foreach (string supportExt in Constant.SupportPhotoExtList)
            {
                queryOptions.FileTypeFilter.Add(supportExt);
            }
        }

        public static List<string> FilterPhoto()
        {
            List<string> list = new List<string>();
            foreach (string supportExt in Constant.SupportPhotoExtList)
            {
                list.Add(supportExt);
            }
            return list;
        }

        public static void FilterMusic(ref QueryOptions queryOptions)
        {
            // The .pcm clause is appended to the base music filter. With mp3 allowed, the result
            // is "System.Kind:music AND System.Media.Duration:>0 AND System.Size:>0 OR
            // System.FileExtension:.pcm".
            aqsfilterName = string.Format("{0} OR System.FileExtension:.pcm", Strfilter());
            queryOptions.UserSearchFilter = aqsfilterName;
            foreach (string supportExt in Constant.SupportMusicExtList)
            {
                // Extensions are added, not replaced, so options that already hold entries keep
                // them.
                queryOptions.FileTypeFilter.Add(supportExt);
            }
        }

        public static List<string> FilterMusic()
        {
            List<string> list = new List<string>();
            foreach (string supportExt in Constant.SupportMusicExtList)
            {
                list.Add(supportExt);
            }
            return list;
        }

        public static string Strfilter()
        {
            // When the configuration disables mp3, an extra clause excludes that extension. Both
            // variants skip zero-size and zero-duration files.
            if (AirGetConfigure.ConfigureDef.bDisableMp3)
            {
                return "System.Kind:music AND System.FileExtension:<>.mp3 AND System.Media.Duration:>0 AND System.Size:>0";
            }
            return "System.Kind:music AND System.Media.Duration:>0 AND System.Size:>0";
        }

        public static void FilterVideo(ref QueryOptions queryOptions)
        {
            queryOptions.UserSearchFilter = StrfilterForVideo();
            foreach (string supportExt in Constant.SupportVedioExtList)
            {
                queryOptions.FileTypeFilter.Add(supportExt);
            }
        }

        public static List<string> FilterVideo()
        {
            List<string> list = new List<string>();
            foreach (string supportExt in Constant.SupportVedioExtList)
            {
                list.Add(supportExt);
            }
            return list;
        }

        public static string StrfilterForVideo()
        {
            return "System.Kind:video AND System.Size:>0 AND System.Media.Duration:>0";
        }
    }
}
