/*
 * Shows a bound integer as text with ToString and parses edited text back with int.Parse, which
 * throws on anything that is not a valid integer.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Blacklight.Controls.Calendar.Converters
{
    public class IntegerToStringConverter : IValueConverter
    {   
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return int.Parse(value.ToString());
        }
    }
}
