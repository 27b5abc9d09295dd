using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace CoreLib.Common
{
    /// <summary>
    /// Value converter that translates false to <see cref="Visibility.Visible"/> and default to
    /// <see cref="Visibility.Collapsed"/>.
    /// </summary>
    public sealed class BooleanToVisibilityReverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Only a boxed true collapses the element. False, null and non-bool values all show
            // it.
            return value is bool && (bool)value ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// One-way only: a two-way binding reaching this would throw.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new System.NotImplementedException();
        }
    }
}
