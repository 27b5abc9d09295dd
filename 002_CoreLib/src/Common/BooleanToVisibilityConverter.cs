using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace CoreLib.Common
{
    /// <summary>
    /// Value converter that translates true to <see cref="Visibility.Visible"/> and false to
    /// <see cref="Visibility.Collapsed"/>.
    /// </summary>
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Only a boxed true shows the element. Null and non-bool values collapse it.
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only Visible maps back to true. Anything else, including a non-Visibility value,
            // gives false.
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }
    }
}
