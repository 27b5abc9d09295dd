/*
 * Decides whether each element of a grouped hub or main-list item template is shown by checking
 * the bound item's DisplayUIType against the case named in the converter parameter. Convert parses
 * the parameter's suffix as an InfoUIType name. Only when the value is a BindableBase does it
 * switch on that name and return Visibility.Visible or Visibility.Collapsed. Several cases accept
 * more than one display type, so one item can show more than one region. ConvertBack is not
 * supported, so bindings must be one-way.
 */
using System;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml;
 
namespace CoreLib.Common
{
    public sealed class GroupedUIItemVisibilityConvert : IValueConverter
    {
        public enum InfoUIType
        {
            Type_HubDevicesItem_Visibility,
            Type_HubCameraRollItem_Visibility,
            Type_HubTransferItem_Visibility,
            Type_NoItemWarning_Visibility,
            Type_MainPhotoItem_Visibility,
            Type_MainMusicItem_Visibility,
            Type_MainVideoItem_Visibility,
            Type_MainDocumentItem_Visibility,
            Type_MainAllItem_Visibility,
            Type_MainDeviceInfor_Visibility,
            Type_MainQuickStartIcon_Visibility,
            Type_MainContacts_Visibility,
            Type_MainMessages_Visibility,
            Type_MainMediaItem_Visibility,
            Type_MainFolderIcon_Visibility,
            Type_MainCountString_Visibility,
        }

        public GroupedUIItemVisibilityConvert()
        {

        }

        public object Convert(object value, Type targetType, object parameter, string culture)
        {
            string convertParameter = parameter as string;
            // The prefix is skipped by length and never compared. Parsing runs before the type
            // check on value, so a null or unknown parameter throws even when the value is not a
            // BindableBase.
            int pos = "GroupedUIItemVisibilityConvert.InfoUIType.".Length;
            string convertParameter1 = convertParameter.Substring(pos);
            InfoUIType convertType = (InfoUIType)Enum.Parse(typeof(InfoUIType), convertParameter1);

            // A value that is null or not a BindableBase skips the switch and ends at the
            // Collapsed return.
            if (value is BindableBase)
            {
                BindableBase data = value as BindableBase;
                switch (convertType)
                {
                    case InfoUIType.Type_HubDevicesItem_Visibility:
                        // The DeviceInformation test shows device items whatever their
                        // DisplayUIType is; other items need Normal_type.
                        return (data.DisplayUIType == BindableBase.eDisplayUIType.Normal_type || data is DeviceInformation) ? Visibility.Visible : Visibility.Collapsed;

                    case InfoUIType.Type_HubCameraRollItem_Visibility:
                        return (data.DisplayUIType == BindableBase.eDisplayUIType.CameraRoll_type) ? Visibility.Visible : Visibility.Collapsed;

                    case InfoUIType.Type_HubTransferItem_Visibility:
                        return (data.DisplayUIType == BindableBase.eDisplayUIType.Transfer_type) ? Visibility.Visible : Visibility.Collapsed;

                    case InfoUIType.Type_NoItemWarning_Visibility:
                        return (data.DisplayUIType == BindableBase.eDisplayUIType.NoItemWarning_type) ? Visibility.Visible : Visibility.Collapsed;

                    case InfoUIType.Type_MainPhotoItem_Visibility:
                        // Camera-roll items show in the photo template as well as in the hub
                        // camera-roll template of the case above.
                        return (data.DisplayUIType == BindableBase.eDisplayUIType.Photos_type
                            || data.DisplayUIType == BindableBase.eDisplayUIType.CameraRoll_type) ? Visibility.Visible : Visibility.Collapsed;

                    case InfoUIType.Type_MainMusicItem_Visibility:
                        return (data.DisplayUIType == BindableBase.eDisplayUIType.Music_type) ? Visibility.Visible : Visibility.Collapsed;
                   
                    case InfoUIType.Type_MainVideoItem_Visibility:
                        return (data.DisplayUIType == BindableBase.eDisplayUIType.Video_type) ? Visibility.Visible : Visibility.Collapsed;
                   
                    case InfoUIType.Type_MainDocumentItem_Visibility:
                        return (data.DisplayUIType == BindableBase.eDisplayUIType.Doc_type) ? Visibility.Visible : Visibility.Collapsed;
                   
                    // All_type items also match the media case below, but not the folder-icon or
                    // count-string cases.
                    case InfoUIType.Type_MainAllItem_Visibility:
                        return (data.DisplayUIType == BindableBase.eDisplayUIType.All_type) ? Visibility.Visible : Visibility.Collapsed;

                    case InfoUIType.Type_MainDeviceInfor_Visibility:
                        if (data.DisplayUIType == BindableBase.eDisplayUIType.DeviceInfor_type)
                            return Visibility.Visible;
                        else
                            return Visibility.Collapsed;

                    case InfoUIType.Type_MainQuickStartIcon_Visibility:
                        if (data.DisplayUIType == BindableBase.eDisplayUIType.QuickStart_type)
                            return Visibility.Visible;
                        else
                            return Visibility.Collapsed;

                    case InfoUIType.Type_MainMediaItem_Visibility:
                        // Matches video, music, photo and all-items entries; every other display
                        // type stays collapsed.
                        if (data.DisplayUIType == BindableBase.eDisplayUIType.Video_type ||
                            data.DisplayUIType == BindableBase.eDisplayUIType.Music_type ||
                            data.DisplayUIType == BindableBase.eDisplayUIType.Photos_type ||
                            data.DisplayUIType == BindableBase.eDisplayUIType.All_type)
                            return Visibility.Visible;
                        else
                            return Visibility.Collapsed;
 
                    case InfoUIType.Type_MainFolderIcon_Visibility:
                        // This is narrower than the media case: only video and photo entries get
                        // the folder icon, and music and all-items entries do not.
                        if (data.DisplayUIType == BindableBase.eDisplayUIType.Video_type ||
                                data.DisplayUIType == BindableBase.eDisplayUIType.Photos_type )
                             
                            return Visibility.Visible;
                        else
                            return Visibility.Collapsed;   

                    case InfoUIType.Type_MainCountString_Visibility:
                        // Music entries show the count string here even though they get no folder
                        // icon; all-items entries get neither.
                        if (data.DisplayUIType == BindableBase.eDisplayUIType.Video_type ||
                            data.DisplayUIType == BindableBase.eDisplayUIType.Photos_type ||
                            data.DisplayUIType == BindableBase.eDisplayUIType.Music_type)

                            return Visibility.Visible;
                        else
                            return Visibility.Collapsed; 

                    case InfoUIType.Type_MainContacts_Visibility:
                        if (data.DisplayUIType == BindableBase.eDisplayUIType.Contacts_type)
                            return Visibility.Visible;
                        else
                            return Visibility.Collapsed;

                    case InfoUIType.Type_MainMessages_Visibility:
                        if (data.DisplayUIType == BindableBase.eDisplayUIType.Messages_type)
                            return Visibility.Visible;
                        else
                            return Visibility.Collapsed;
                }
            }
            // Every InfoUIType member has a case that returns, so this line is reached only for
            // values that are not a BindableBase.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type typeName, object parameter, string language)
        {
            // Throws on any write-back, so a TwoWay binding through this converter fails as soon
            // as the target changes.
            throw new NotImplementedException();
        }
    }

}
