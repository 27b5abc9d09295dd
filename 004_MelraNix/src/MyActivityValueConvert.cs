/*
 * Formats activity-list values for WPF bindings, picking the conversion by exact match on the
 * string ConverterParameter. Three parameters turn a BatchState into Visibility: progress shows
 * for UnderDo, file size for Success and error text for Fail. Other parameters format the update
 * time or a byte count, or show upload or download parts by TransferType. An unknown or missing
 * parameter returns the value unchanged, and ConvertBack returns an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MelraNix
{
    public class MyActivityValueConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var para = parameter as string;
            if (!String.IsNullOrEmpty(para))
            {
                // Exact comparison, unlike the StartsWith matching in ContactValueConvert, so no
                // suffix is allowed.
                if (para == "UpdateTime")
                {
                    if( value is DateTime)
                    {
                        // The dots are literal; the colon follows the current culture's time
                        // separator.
                        return ((DateTime)value).ToString("yyyy.MM.dd HH:mm");
                    }
                }
                else if (para == "ShowProgress")
                {
                    if( value is BatchState)
                    {
                        if( (BatchState)value == BatchState.UnderDo)
                        {
                            return System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            return System.Windows.Visibility.Collapsed;
                        }
                    }
                }
                else if (para == "ShowFileSize")
                {
                    if( value is BatchState)
                    {
                        if( (BatchState)value == BatchState.Success)
                        {
                            return System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            return System.Windows.Visibility.Collapsed;
                        }
                    }
                }
                else if (para == "ShowErrorString")
                {
                    if( value is BatchState)
                    {
                        if( (BatchState)value == BatchState.Fail)
                        {
                            return System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            return System.Windows.Visibility.Collapsed;
                        }
                    }
                }
                else if (para == "FileSize")
                {
                    // The value's text must parse as a non-negative integer, such as a long
                    // 1048576. Null, negative or non-numeric input makes this throw.
                    return Utils.FormatByteCount(UInt64.Parse(value.ToString()));
                }
                else if (para == "UploadVisible")
                {
                    if (value is LCService.Wcf.Contract.TransferType)
                    {
                        return (LCService.Wcf.Contract.TransferType)value == LCService.Wcf.Contract.TransferType.Upload ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                }
                else if (para == "DownloadVisible")
                {
                    if (value is LCService.Wcf.Contract.TransferType)
                    {
                        return (LCService.Wcf.Contract.TransferType)value == LCService.Wcf.Contract.TransferType.Download ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                }
            }
            // Also reached when a matched branch gets a value of the wrong type.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "";
        }
    }
}
