/*
 * Inverts booleans and visibilities in both directions. True and false swap, Visible becomes
 * Collapsed, and Hidden or Collapsed become Visible; any other value passes through.
 */
using System;
using System.Windows.Data;

namespace MelraNix
{
    public class NegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Boolean)
                return !(Boolean)value;
            else if (value is System.Windows.Visibility)
                return (System.Windows.Visibility)value == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            else
                return value;
        }

        /// <summary>
        /// Same mapping as Convert, so a bool round-trips, but Hidden comes back as Collapsed.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Boolean)
                return !(Boolean)value;
            else if (value is System.Windows.Visibility)
                return (System.Windows.Visibility)value == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            else
                return value;
        }
    }
}
