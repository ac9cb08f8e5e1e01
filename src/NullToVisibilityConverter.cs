/*
 * Binding converter that shows an element when the bound value is non-null and collapses it
 * otherwise, so the hidden element takes no layout space. ConvertBack returns null.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows;


namespace WPFExplorer
{
    public class NullToVisibilityConverter : IValueConverter
    {

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {           
            if (value!=null)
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

        #endregion
    }
}
