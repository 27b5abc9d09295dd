/*
 * Turns bound values into display text, visibility flags or an avatar image, and the converter
 * parameter chooses which conversion runs. Convert removes a fixed prefix from the parameter,
 * parses what is left as an InfoUIType name and switches on that name. Each case casts value
 * straight to the type it expects, so a value of the wrong type throws. ConvertBack is not
 * supported, so bindings can only use this converter one way.
 */
using System;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
 
namespace CoreLib.Common
{
    public sealed class BindingPropertyConvert : IValueConverter
    {
        public enum InfoUIType
        {
            Type_Memory_String,
            Type_AvailableStorage_String,
            Type_BatteryStatus_String,
            Type_CountWithbrackets,
            Type_CountplusWithbrackets,
            Type_MsgDate,
            Type_MsgTime,
			Type_UnreadMessageCount_Visibility,
			Type_MsgReceivedContent_Visibility,
			Type_MsgSentContent_Visibility,
			Type_MsgFailedContent_Visibility,
            Type_ContactAvatarFromUri
        }

        public BindingPropertyConvert()
        {

        }

        public object Convert(object value, Type targetType, object parameter, string culture)
        {
            string convertParameter = parameter as string;
            // Only the length of the prefix is skipped; its text is never compared.
            // "BindingPropertyConvert.InfoUIType.Type_MsgDate" becomes "Type_MsgDate". A null
            // parameter throws at Substring, and a name that is not an InfoUIType member makes
            // Enum.Parse throw.
            int pos = "BindingPropertyConvert.InfoUIType.".Length;
            string convertParameter1 = convertParameter.Substring(pos);
            InfoUIType convertType = (InfoUIType)Enum.Parse(typeof(InfoUIType), convertParameter1);

            switch (convertType)
            {
                case InfoUIType.Type_Memory_String:
                    // Unboxing to UInt64 works only when value is a boxed ulong; a boxed int or
                    // long throws InvalidCastException.
                    return string.Format("{0}: {1}", AppResouceLibrary.ResourceLib.GetString("Memory"), Utils.FormatByteCount((UInt64)value));

                case InfoUIType.Type_AvailableStorage_String:
                    return string.Format("{0}: {1}", AppResouceLibrary.ResourceLib.GetString("AvailableStorage"), Utils.FormatByteCount((UInt64)value));

				case InfoUIType.Type_BatteryStatus_String:
					return string.Format("{0}%",value);

				case InfoUIType.Type_CountWithbrackets:
					return string.Format("({0})",value);
				case InfoUIType.Type_CountplusWithbrackets:
					// Caps the count shown: 42 gives "(42)", 500 gives "(500)" and 501 gives
					// "(500+)".
					if ((int)value <= 500)
						return string.Format("({0})", value);
					else if ((int)value > 500)
						return string.Format("(500+)");
					break;
				case InfoUIType.Type_MsgDate:
					if (value is DateTime)
					{
						// Month and day have no leading zeros, and "/" is replaced by the current
						// culture's date separator.
						return ((DateTime)value).ToString("yyyy/M/d");
					}
					else
					{
						return "1970/1/1";
					}
                case InfoUIType.Type_MsgTime:
                    if (value is DateTime)
                    {

                        return ((DateTime)value).ToString("HH:mm");
                    }
                    else
                    {
                        return "0:00 AM";
                    }
                          

				case InfoUIType.Type_UnreadMessageCount_Visibility:
					// value must be a boxed int; a count of zero or less collapses the element.
					return ((int)value > 0) ? Visibility.Visible : Visibility.Collapsed;

				case InfoUIType.Type_MsgReceivedContent_Visibility:
					return ((bool)value) ? Visibility.Visible : Visibility.Collapsed;
	
				case InfoUIType.Type_MsgSentContent_Visibility:
					// The mapping is reversed from the received and failed cases: true collapses
					// the element.
					return ((bool)value) ? Visibility.Collapsed : Visibility.Visible;

				case InfoUIType.Type_MsgFailedContent_Visibility:
					return ((bool)value) ? Visibility.Visible : Visibility.Collapsed;

                case InfoUIType.Type_ContactAvatarFromUri:
                    if (value == null)
                        return Constant.AvatarImg;
                    else if (value is Uri)
                    {
                        // Appending the current tick count makes the URI string different on every
                        // call. Values that are neither null nor a Uri give null.
                        return new BitmapImage(new Uri(value.ToString() + "&t=" + DateTime.Now.Ticks));
                    }
                    else
                        return null;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type typeName, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }

}
