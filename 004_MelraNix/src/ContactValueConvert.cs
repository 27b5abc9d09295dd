/*
 * Turns contact, message and call-log values into images, text and Visibility for WPF bindings.
 * The conversion is chosen by which known name the string ConverterParameter starts with, tested
 * in order with StartsWith, so trailing text after a name is allowed; the avatar branch uses it. A
 * missing or empty parameter, or one matching no name, returns the value unchanged. ConvertBack
 * returns an empty string for any input.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace MelraNix
{
    public class ContactValueConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var para = parameter as string;
            if (!String.IsNullOrEmpty(para))
            {
                // The text after AvatarUriToImage names the fallback image. Example: parameter
                // AvatarUriToImageSmall with no Uri loads Resource/Image/Default/avatar_Small.png.
                if (para.StartsWith("AvatarUriToImage"))
                {
                    var s = value as Uri;
                    if (s != null)
                    {
                        return new BitmapImage(Utils.GetUriWithTimestamp(s));
                    }
                    else
                    {
                        // The pack URI is built from the executing assembly's name, so the image
                        // resolves among this assembly's resources.
                        return new BitmapImage(
                            new Uri(String.Format(
                                "pack://application:,,,/{0};component/Resource/Image/Default/avatar_{1}.png",
                                Assembly.GetExecutingAssembly().GetName().Name,
                                para.Replace("AvatarUriToImage", "")))
                        );
                    }
                }
                else if (para.StartsWith("PhoneTypeString"))
                {
                    // These two branches use as-casts, so a value of another type reaches the
                    // helper as null.
                    return AddContactCell.GetGrpNameByType(value as CoreLib.PhoneItem);
                }
                else if (para.StartsWith("EmailTypeString"))
                {
                    return AddContactCell.GetGrpNameByEmailType(value as CoreLib.EmailItem);
                }
                else if (para.StartsWith("IsItemEnable"))
                {
                    // Values that are not SkypeActionInfo count as enabled.
                    if (value is SkypeActionInfo)
                    {
                        return ((SkypeActionInfo)value).IsEnabled;
                    }
                    else
                    {
                        return true;
                    }
                }
                else if (para.StartsWith("MessageTime"))
                {
                    if (value is DateTime)
                    {
                        var dtime = (DateTime)value;
                        // Today shows only the time, this year month and day, older dates the full
                        // date. Without a format provider, the current culture supplies the ':'
                        // and '/' separators.
                        if (dtime.Date == DateTime.Now.Date)
                        {
                            return dtime.ToString("HH:mm");
                        }
                        else if (dtime.Year == DateTime.Now.Year)
                        {
                            return dtime.ToString("MM/dd");
                        }
                        else
                        {
                            return dtime.ToString("yyyy/MM/dd");
                        }
                    }
                    else
                    {
                        // Non-DateTime input yields this fixed text in both message-time branches.
                        return "0:00 AM";
                    }
                }
                else if (para.StartsWith("MsgLongFormatTime"))
                {
                    if (value is DateTime)
                    {
                        var dtime = (DateTime)value;
                        return dtime.ToString("yyyy/MM/dd HH:mm");
                    }
                    else
                    {
                        return "0:00 AM";
                    }
                }
                else if (para.StartsWith("ShowUnreadMsgCount"))
                {
                    if (value is Int32)
                    {
                        // Hidden, not Collapsed, keeps the badge's layout space when the count is
                        // zero, negative or not an Int32.
                        return ((int)value > 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    }
                    return System.Windows.Visibility.Hidden;

                }
                else if (para.StartsWith("Value2Visibility"))
                {
                    // Booleans map directly and strings count as true when non-empty; any other
                    // value, null included, collapses.
                    if (value is Boolean)
                    {
                        return (Boolean)value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else if (value is String)
                    {
                        return !String.IsNullOrEmpty(value as String) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        return System.Windows.Visibility.Collapsed;
                    }
                }
                else if (para.StartsWith("Value2NegationVisibility"))
                {
                    // Mirror of Value2Visibility, except that a value of any other type, null
                    // included, is Visible.
                    if (value is Boolean)
                    {
                        return !(Boolean)value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else if (value is String)
                    {
                        return String.IsNullOrEmpty(value as String) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        return System.Windows.Visibility.Visible;
                    }
                }
                else if (para.StartsWith("CallLogName"))
                {
                    // Null, non-string and empty values all show the localized Unknown text.
                    if (value is String)
                    {
                        if (!String.IsNullOrEmpty((string)value))
                        {
                            return value;
                        }
                        return MainWindow.GetResourceString("Unknown");
                    }
                    else
                    {
                        return MainWindow.GetResourceString("Unknown");
                    }
                }
                else if (para.StartsWith("CallLogDuration"))
                {
                    string ret = "";
                    try
                    {
                        var log = value as CoreLib.CallLogItem;
                        if (log == null)
                        {
                            return ret;
                        }
                        // Missed calls show the Missed text whatever their duration.
                        if (log.Type == Gallaria.DLNAWinRT.CALL_TYPE.CALL_TYPE_MISSED)
                        {
                            ret = MainWindow.GetResourceString("Missed");
                        }
                        else if (log.Duration.TotalSeconds >= 0)
                        {
                            // Hours are folded into minutes: 1 h 5 min 7 s gives 65:07. A negative
                            // duration leaves the result empty.
                            ret = String.Format("{0:00}:{1:00}", log.Duration.Hours * 60 + log.Duration.Minutes, log.Duration.Seconds);
                        }
                    }
                    catch
                    {
                        // Any exception while reading the log yields an empty string instead of
                        // failing the binding.
                        ret = "";
                    }
                    return ret;
                }
                else if (para.StartsWith("CallLogTime"))
                {
                    if (value is DateTime)
                    {
                        var dtime = (DateTime)value;
                        return dtime.ToString("HH:mm");
                    }
                    else
                    {
                        return "";
                    }
                }
                else if (para.StartsWith("CallLogDate"))
                {
                    if (value is DateTime)
                    {
                        // Month comes first; the '/' is the current culture's date separator.
                        return ((DateTime)value).ToString("MM/dd/yyyy");
                    }
                    else
                    {
                        return "";
                    }
                }
                else if (para.StartsWith("ShowCalloutlogo"))
                {
                    if (value is Gallaria.DLNAWinRT.CALL_TYPE)
                    {
                        // Only outgoing calls show the call-out logo; other call types and
                        // non-CALL_TYPE values collapse it.
                        return (Gallaria.DLNAWinRT.CALL_TYPE)value == Gallaria.DLNAWinRT.CALL_TYPE.CALL_TYPE_OUTGOING ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        return System.Windows.Visibility.Collapsed;
                    }
                }
                else if (para.StartsWith("ShowMissedlogo"))
                {
                    if (value is Gallaria.DLNAWinRT.CALL_TYPE)
                    {
                        return (Gallaria.DLNAWinRT.CALL_TYPE)value == Gallaria.DLNAWinRT.CALL_TYPE.CALL_TYPE_MISSED ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        return System.Windows.Visibility.Collapsed;
                    }
                }
            }
            // Reached only when the parameter is missing, empty or starts with none of the names
            // above.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "";
        }
    }
}
