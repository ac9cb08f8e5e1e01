/*
 * Binding converter that turns a Size into "WxH" text with fractions truncated; for example,
 * 1920.7 by 1080 gives "1920x1080". A zero width gives an empty string.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows;

namespace WPFExplorer
{
    public class SizeToStringConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // The value is unboxed as Size, so a null value throws.
            Size s = (Size)value;

            if (s.Width != 0)
            {
                return (int)s.Width + "x" + (int)s.Height;
            }
            else
            {
                return "";
            }
            
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
