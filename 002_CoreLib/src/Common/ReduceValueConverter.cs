/*
 * Subtracts 35 from a bound double, for one-way bindings only. A value that is not a boxed double
 * makes the cast throw.
 */
using System;
using Windows.UI.Xaml.Data;

namespace CoreLib.Common
{
    public class ReduceValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return (double)value - 35;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
