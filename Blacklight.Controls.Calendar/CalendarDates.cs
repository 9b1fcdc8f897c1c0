using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Blacklight.Controls.Calendar.ViewModels;

namespace Blacklight.Controls.Calendar
{
    /// <summary>
    /// The dates each display mode shows, how the header steps between them, and which
    /// appointments fall on a date.
    /// </summary>
    public static class CalendarDates
    {
        #region Public Methods
        /// <summary>
        /// Day: the date itself. Work week: the Monday of its week. Full week: the week's first day.
        /// Month: the week's first day on or before the first of the month.
        /// </summary>
        public static DateTime GetFirstVisibleDate(CalendarMode mode, DateTime date, DayOfWeek firstDayOfWeek)
        {
            switch (mode)
            {
                case CalendarMode.WorkWeek:
                    return StartOfWeek(date.Date, DayOfWeek.Monday);
                case CalendarMode.FullWeek:
                    return StartOfWeek(date.Date, firstDayOfWeek);
                case CalendarMode.Month:
                    return StartOfWeek(new DateTime(date.Year, date.Month, 1), firstDayOfWeek);
                default:
                    return date.Date;
            }
        }

        /// <summary>
        /// One day, five, seven, or six full weeks for a month.
        /// </summary>
        public static int GetVisibleDayCount(CalendarMode mode)
        {
            switch (mode)
            {
                case CalendarMode.WorkWeek:
                    return 5;
                case CalendarMode.FullWeek:
                    return 7;
                case CalendarMode.Month:
                    return 42;
                default:
                    return 1;
            }
        }

        public static List<DateTime> GetVisibleDates(CalendarMode mode, DateTime date, DayOfWeek firstDayOfWeek)
        {
            DateTime first = GetFirstVisibleDate(mode, date, firstDayOfWeek);
            return Enumerable.Range(0, GetVisibleDayCount(mode)).Select(i => first.AddDays(i)).ToList();
        }

        /// <summary>
        /// The previous (step -1) or next (step 1) day, week or month.
        /// </summary>
        public static DateTime Move(CalendarMode mode, DateTime date, int step)
        {
            switch (mode)
            {
                case CalendarMode.WorkWeek:
                case CalendarMode.FullWeek:
                    return date.AddDays(7 * step);
                case CalendarMode.Month:
                    return date.AddMonths(step);
                default:
                    return date.AddDays(step);
            }
        }

        /// <summary>
        /// The header text: the long date, the first and last day of a week, or month and year.
        /// </summary>
        public static string GetDateInView(CalendarMode mode, DateTime date, DayOfWeek firstDayOfWeek)
        {
            switch (mode)
            {
                case CalendarMode.WorkWeek:
                case CalendarMode.FullWeek:
                    List<DateTime> dates = GetVisibleDates(mode, date, firstDayOfWeek);
                    return String.Format(CultureInfo.CurrentCulture, "{0:d} - {1:d}", dates.First(), dates.Last());
                case CalendarMode.Month:
                    return date.ToString("Y", CultureInfo.CurrentCulture);
                default:
                    return date.ToString("D", CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// The appointments that start on the date, in order of start time.
        /// </summary>
        public static List<AppointmentViewModel> GetAppointments(IEnumerable<AppointmentViewModel> appointments, DateTime date)
        {
            return appointments.Where(a => a.StartDate.Date == date.Date).OrderBy(a => a.StartTime).ToList();
        }
        #endregion

        #region Private Methods
        private static DateTime StartOfWeek(DateTime date, DayOfWeek firstDayOfWeek)
        {
            return date.AddDays(-(((int)date.DayOfWeek - (int)firstDayOfWeek + 7) % 7));
        }
        #endregion
    }
}
