using System;
using Windows.UI.Xaml.Data;

namespace CoreLib.Common
{
    /// <summary>
    /// Value converter that translates true to false and vice versa.
    /// </summary>
    public sealed class BooleanNegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Anything that is not a bool, including null, yields true. ConvertBack uses the same
            // rule because negation is its own inverse.
            return !(value is bool) || !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return !(value is bool) || !(bool)value;
        }
    }
}
