using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FenleRex.Helpers
{
	/// <summary>
	/// Converts datetimes from UTC to the user's local time of day (short time format); the
	/// time-only counterpart of DateTimeConverter, used by the report viewer.
	/// </summary>
	public class TimeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DateConverter.Format(value, parameter, dateTime => dateTime.ToShortTimeString());
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
