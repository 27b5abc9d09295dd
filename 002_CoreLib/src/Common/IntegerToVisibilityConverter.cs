using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
namespace CoreLib.Common
{
    /// <summary>
    /// Value converter that translates a positive integer to <see cref="Visibility.Visible"/> and anything else to
    /// <see cref="Visibility.Collapsed"/>.
    /// </summary>
    public sealed class IntegerToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Only a boxed int counts. A long, a string or null collapses the element even when
            // the number is positive.
            return value is int && (int)value > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new System.NotImplementedException();
        }
    }
}
