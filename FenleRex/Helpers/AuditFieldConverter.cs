using System;
using System.Windows.Data;

namespace FenleRex.Helpers
{
    /// <summary>
    /// Converts the internal audit field name to user's friendly name
    /// </summary>
    public class AuditFieldConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts internal field name to friendly text
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter,
                                System.Globalization.CultureInfo culture)
        {
            string friendlyText;
            // The cast throws if a non-string is bound, and a null key makes the dictionary lookup
            // throw.
            if (Globals.AuditFields.TryGetValue((string)value, out friendlyText))
                return friendlyText;
            else
                return value; // use as is
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            // Audit text is display-only, so nothing is written back.
            return System.Windows.DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
