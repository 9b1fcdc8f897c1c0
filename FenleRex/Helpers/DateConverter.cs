using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FenleRex.Helpers
{
	/// <summary>
	/// Converts datetimes from UTC to the user's local date (short date format); the date-only
	/// counterpart of DateTimeConverter, used by the report viewer.
	/// </summary>
	public class DateConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Format(value, parameter, dateTime => dateTime.ToShortDateString());
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}

		/// <summary>
		/// The rules of DateTimeConverter: null gives an empty string; a DateTime, or text that parses
		/// as one, is made local when the parameter is "Local" and then formatted; any other value
		/// comes back unchanged.
		/// </summary>
		internal static object Format(object value, object parameter, Func<DateTime, string> format)
		{
			if (value == null)
				return string.Empty;

			DateTime dateTime;
			if (value is DateTime)
				dateTime = (DateTime)value;
			else if (!(value is string) || !DateTime.TryParse((string)value, out dateTime))
				return value;

			if (parameter.ToString().Equals("Local"))
			{
				DateTime? localDateTime = DateTimeHelper.ConvertToLocalDateTime(dateTime);
				if (localDateTime.HasValue)
					dateTime = localDateTime.Value;
			}
			return format(dateTime);
		}
	}
}
