/*
 * Binding converter that shows an element only for a positive int and collapses it for zero or
 * negative values.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows;


namespace WPFExplorer
{
    public class NumToVisibilityConverter : IValueConverter
    {

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed as int, so a null or non-int value throws.
            int  num=(int)value;
            if (num > 0)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }            
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
