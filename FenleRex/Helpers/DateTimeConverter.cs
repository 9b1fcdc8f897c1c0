using System;
using System.Linq;
using System.Windows.Data;

namespace FenleRex.Helpers
{
	/// <summary>
	/// Converts datetimes from UTC display format to user's local time format
	/// </summary>
	public class DateTimeConverter : IValueConverter
	{
		#region IValueConverter Members

		/// <summary>
		/// DateTime values to local and string representation
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert(object value, Type targetType
								, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value is shown as an empty string.
			if (value == null)
				return string.Empty;

			if (value.GetType() == typeof(string))
			{
				DateTime tempDateTime;
				if (DateTime.TryParse((string)value, out tempDateTime))
				{
					// parameter is dereferenced, so a binding that reaches this branch without
					// ConverterParameter throws; only the exact text "Local" converts.
					if (parameter.ToString().Equals("Local"))
					{
						DateTime? localDateTime = DateTimeHelper.ConvertToLocalDateTime(tempDateTime);
						if (localDateTime.HasValue)
							value = localDateTime.Value.ToString();
					}
				}
				// Text that does not parse, or is not marked Local, comes back unchanged.
				return value;
			}

			if (value.GetType() == typeof(DateTime))
			{
				DateTime dateTime = (DateTime)value;

				if (parameter.ToString().Equals("Local"))
				{
					DateTime? localDateTime = DateTimeHelper.ConvertToLocalDateTime(dateTime);
					if (localDateTime.HasValue)
						dateTime = localDateTime.Value;
				}
				// The result is formatted with the thread's current culture, not the culture
				// passed in.
				return (dateTime.ToString()); // auto convert to local format
			}

			return value;
		}

		public object ConvertBack(object value, Type targetType
									, object parameter, System.Globalization.CultureInfo culture)
		{
			// The binding is one-way; returning UnsetValue leaves the source untouched.
			return System.Windows.DependencyProperty.UnsetValue;
		}

		#endregion
	}
}
