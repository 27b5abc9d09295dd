/*
 * Gives media item templates the visibility flags, text and line counts they need from a
 * MediaCommonInformation, and the converter parameter chooses which one. Convert first requires
 * the value to be a MediaCommonInformation. It then strips the parameter's fixed prefix, parses
 * the rest as an InfoType name and switches on it. Most cases read ItemType, IsFile or IsFolder.
 * Several cast the item to ImageInformation, VideoInformation, AudioInformation or
 * ImageGroupInformation to read data specific to that type. The return type differs from case to
 * case (Visibility, string or int), so each binding target must accept what its case produces.
 */
using System;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml;
 
namespace CoreLib.Common
{
    public sealed class MediaInformationConvert : IValueConverter
    {
        public enum InfoType
        {
            Type_Name_Visibility,
            Type_Artist_Visibility,
            Type_Album_Visibility,
            Type_Size_Visibility,
            Type_CreateDate_Visibility,
            Type_Description_Visibility,
            Type_Resolution_Visibility,
            Type_PlayBtn_Visibility,
            Type_Size,
            Type_Duration,
            Type_Resolution,
            Type_FileRegionVisibility,
            Type_FolderRegionVisibility,
            Type_DateRegionVisibility,
            Type_Search_Duration_Visibility,
            Type_Search_DateModified_Visibility,
            Type_DRM_Visibility,
            Type_Name_MusicSub,
            Type_ModifiedYear,
            Type_ModifiedMouth,
            Type_ModifiedTime,
            Type_DurationVisibility,
            Type_NameStrMaxLine
        }

        public MediaInformationConvert()
        {
 
        }

        public object Convert(object value, Type targetType, object parameter, string culture)
        {
            // A value that is not a MediaCommonInformation, including null, skips parsing and ends
            // at the Collapsed return, so the parameter is never checked for such values.
            MediaCommonInformation mediaInfor = value as MediaCommonInformation;
            if (mediaInfor != null)
            {
                string convertParameter = parameter as string;
                // Only the prefix length is used: "MediaInformationConvert.InfoType.Type_Size"
                // becomes "Type_Size". A null parameter throws at Substring, and an unknown name
                // throws in Enum.Parse.
                int pos = "MediaInformationConvert.InfoType.".Length;
                string convertParameter1 = convertParameter.Substring(pos);
                InfoType convertType = (InfoType)Enum.Parse(typeof(InfoType), convertParameter1);

                switch (convertType)
                {
                    case InfoType.Type_Album_Visibility:
                        // The album and artist rows both depend on the music type alone.
                        if (mediaInfor.ItemType == MediaCommonInformation.eItemType.Music_type)
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }

                    case InfoType.Type_Artist_Visibility:
                        if (mediaInfor.ItemType == MediaCommonInformation.eItemType.Music_type)
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }

                    case InfoType.Type_Size_Visibility:
                        // Music_type is not in this list, so music items never show the size row.
                        if (mediaInfor.ItemType == MediaCommonInformation.eItemType.Image_type ||
                            mediaInfor.ItemType == MediaCommonInformation.eItemType.Video_type ||
                            mediaInfor.ItemType == MediaCommonInformation.eItemType.Doc_type )
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }

                    case InfoType.Type_CreateDate_Visibility:
                        // The create date shows for images and documents; video and music are not
                        // included.
                        if (mediaInfor.ItemType == MediaCommonInformation.eItemType.Image_type ||
                            mediaInfor.ItemType == MediaCommonInformation.eItemType.Doc_type)
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }

                    case InfoType.Type_Resolution_Visibility:
                        if (mediaInfor.ItemType == MediaCommonInformation.eItemType.Image_type ||
                            mediaInfor.ItemType == MediaCommonInformation.eItemType.Video_type)
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }

                    case InfoType.Type_Description_Visibility:
                        if (mediaInfor.ItemType == MediaCommonInformation.eItemType.Video_type)
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }

                    case InfoType.Type_Name_Visibility:
                        // Returns Visible for every media item, without looking at it.
                        return Visibility.Visible;

                    case InfoType.Type_PlayBtn_Visibility:
                        // Only IsFolder decides here; the item type is not consulted.
                        if (mediaInfor.IsFolder)
                            return Visibility.Collapsed;
                        else
                            return Visibility.Visible;

                    case InfoType.Type_Size:
                        // Items that are not files get an empty string instead of a formatted
                        // size.
                        if(mediaInfor.IsFile)
                            return Utils.FormatByteCount(mediaInfor.Size);
                        else
                            return "";

                    case InfoType.Type_Resolution:
                         if(mediaInfor.IsFile)
                         {
                            // ItemType decides which subclass to cast to, and the cast throws
                            // InvalidCastException if the object is not that subclass. An image
                            // 1920 wide and 1080 high gives "1920X1080".
                            if(mediaInfor.ItemType == MediaCommonInformation.eItemType.Image_type)
                            {
                                ImageInformation ii = (ImageInformation)mediaInfor;
                                return ii.Width.ToString() + "X" + ii.Height.ToString();
                            }
                            else if(mediaInfor.ItemType == MediaCommonInformation.eItemType.Video_type)
                            {
                                VideoInformation vi = (VideoInformation)mediaInfor;
                                return vi.Width.ToString() + "X" + vi.Height.ToString();
                            }
                             
                        }
                         else
                         {
                            return "";
                         }
                        // A file that is neither an image nor a video breaks out here and gets the
                        // method's final Visibility.Collapsed instead of a string.
                        break;

                    case InfoType.Type_Duration:
                        // Only video and music files get a formatted time; folders and other types
                        // get an empty string. The hour, minute and second components of Duration
                        // are passed separately to Utils.FormatMusicTimeString.
                        if(mediaInfor.ItemType == MediaCommonInformation.eItemType.Video_type)
                        {
                            if (mediaInfor.IsFile)
                            {
                                VideoInformation vi = (VideoInformation)mediaInfor;
                                if (vi != null)
                                {
                                    return Utils.FormatMusicTimeString((int)vi.Duration.Hours, (int)vi.Duration.Minutes, (int)vi.Duration.Seconds, false);
                                }
                                else
                                {
                                    return "";
                                }
                            }
                            else
                            {
                                return "";
                            }

                        }
                        else if (mediaInfor.ItemType == MediaCommonInformation.eItemType.Music_type)
                        {
                            if (mediaInfor.IsFile)
                            {
                                AudioInformation ai = (AudioInformation)mediaInfor;
                                if (ai != null)
                                {
                                    return Utils.FormatMusicTimeString((int)ai.Duration.Hours, (int)ai.Duration.Minutes, (int)ai.Duration.Seconds,false);
                                }
                                else
                                {
                                    return "";
                                }
                            }
                            else
                            {
                                return "";
                            }
                        }
                        else
                        { 
                            return "";
                        }
                        

                    case InfoType.Type_FileRegionVisibility:
                        if (mediaInfor.IsFile)
                            return Visibility.Visible;
                        else
                            return Visibility.Collapsed;

                    case InfoType.Type_FolderRegionVisibility:
                        if (mediaInfor.IsFolder)
                            return Visibility.Visible;
                        else
                            return Visibility.Collapsed;

                    case InfoType.Type_DateRegionVisibility:
                        // The type is recognised by its full name containing
                        // "ImageGroupInformation". Because && short-circuits, the cast and the
                        // read of Grouped happen only after that name test passes.
                        if (mediaInfor.GetType().FullName.Contains("ImageGroupInformation")
                    && ((ImageGroupInformation)mediaInfor).Grouped)
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }
                        

                    case InfoType.Type_Search_Duration_Visibility:
                        // In search results the duration shows for video only, although the
                        // Type_Duration case also produces a time for music.
                        if (mediaInfor.ItemType == MediaCommonInformation.eItemType.Video_type)
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }
                        

                    case InfoType.Type_Search_DateModified_Visibility:
                        if (mediaInfor.ItemType == MediaCommonInformation.eItemType.Image_type)
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }


                    case InfoType.Type_DRM_Visibility:
                        // Visibility depends on IsprContent alone, whatever the item type.
                        if(mediaInfor.IsprContent)
                        {
                            return Visibility.Visible;
                        }
                        else
                        {

                            return Visibility.Collapsed;
                        }

                    case InfoType.Type_Name_MusicSub:
                        {
                            // ItemID plus one is padded to two digits: ItemID 0 gives "01", 8
                            // gives "09" and 9 gives "10". The cast assumes an AudioInformation
                            // and throws for any other item.
                            int id = ((AudioInformation)mediaInfor).ItemID + 1;
                            return string.Format("{0}", id < 10 ? "0" + id.ToString() : id.ToString());
                        }
                    case InfoType.Type_ModifiedYear:
                        // These date formats use the current culture; the culture argument of
                        // Convert is not passed to ToString.
                        return (mediaInfor.DateModified.ToString("yyyy"));
                    case InfoType.Type_ModifiedMouth:
                        // MMM gives the culture's abbreviated month name, and the period is copied
                        // literally after it.
                        return (mediaInfor.DateModified.ToString("MMM."));
                    case InfoType.Type_ModifiedTime:
                        // If DateModified equals the value from Utils.GetdefaultUnknownDate to the
                        // exact tick, the item's own DateYYMMDD string is shown. Otherwise the
                        // date is zero-padded, and "/" becomes the culture's date separator.
                        if (mediaInfor.DateModified.Ticks == Utils.GetdefaultUnknownDate().Ticks)
                        {

                            return mediaInfor.DateYYMMDD;
                        }
                        return (mediaInfor.DateModified.ToString("yyyy/MM/dd"));
                    case InfoType.Type_DurationVisibility:
                        if (mediaInfor.ItemType == MediaCommonInformation.eItemType.Music_type)
                        {
                            // A music item whose Duration is zero hides its duration region, and
                            // every item that is not music hides it too.
                            if(((AudioInformation)mediaInfor).Duration.Equals(TimeSpan.Zero))
                            {
                                return Visibility.Collapsed;
                            }
                            else
                            {
                                return Visibility.Visible;
                            }
                            
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }
                    case InfoType.Type_NameStrMaxLine:
                        // Returns a boxed int, not a Visibility: music names get two lines and
                        // every other item gets one.
                        if (mediaInfor.ItemType == MediaCommonInformation.eItemType.Music_type)
                        {
                            return 2;
                        }
                        else
                        {
                            return 1;
                        }
                   
                }
            }
            // Reached for values that are not media items and through the break in the resolution
            // case; every other InfoType case returns earlier.
            return Windows.UI.Xaml.Visibility.Collapsed;
        }
 
        public object ConvertBack(object value, Type typeName, object parameter, string language)
        {
            // Bindings through this converter must be one-way, because any write-back throws.
            throw new NotImplementedException();
        } 
    }
 
}
