/*
 * Turns one audit value into display text for a one-way binding. Null becomes an empty string, and
 * a string matching a case priority key becomes that priority's text. A date string or DateTime
 * can be shifted from UTC to local time and shortened to a date, and anything else passes through.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace FenleRex.Helpers
{
    /// <summary>
    /// Converts old and new values in Audit transaction
    /// </summary>
    public class AuditValueConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts old and new values in Audit transaction
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter,
                                System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            if (value.GetType() == typeof(string))
            {
                string textkey = (string)value;

                // Takes the first pair whose key equals the text exactly; with no match
                // FirstOrDefault yields null and the date checks run.
                string textValue = Globals.CasePriorities.Where(p => p.Key == textkey).
                                                Select(p => p.Value).FirstOrDefault();

                if (textValue != null)
                    return textValue;

                DateTime tempDateTime;
                if (DateTime.TryParse(textkey, out tempDateTime))
                {
                    // Only the exact text Local turns on the UTC to local shift, and parameter
                    // must be non-null since ToString is called on it.
                    if (parameter.ToString().Equals("Local"))
                    {
                        DateTime? localDateTime = DateTimeHelper.ConvertToLocalDateTime(tempDateTime);
                        if (localDateTime.HasValue)
                            value = localDateTime.Value.ToShortDateString();
                    }
                }
                // A string that is not a date, or is not shifted, comes back unchanged, time part
                // included.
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
                // For example 23:30 UTC in a zone two hours ahead becomes 01:30 the next day, so
                // the short date shown is the following day.
                return (dateTime.ToShortDateString()); // auto convert to local format
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
