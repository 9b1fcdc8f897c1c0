using System;
using System.Collections.Generic;
using System.Linq;
using Blacklight.Controls.Base;

namespace Blacklight.Controls.Calendar.ViewModels
{
    /// <summary>
    /// The column of hour labels beside a day or a week: one label an hour, each as tall as the
    /// day rows of that hour.
    /// </summary>
    public class TimeSlotViewModel : ViewModelBase
    {
        #region Private Properties
        private CalendarViewModel calendarViewModel;
        private string name;
        #endregion

        #region Constructors
        public TimeSlotViewModel(CalendarViewModel vm, string name)
        {
            this.calendarViewModel = vm;
            this.name = name;
        }
        #endregion

        #region Public Properties
        public CalendarViewModel CalendarViewModel
        {
            get { return this.calendarViewModel; }
            set
            {
                if (this.calendarViewModel == value)
                {
                    return;
                }

                this.calendarViewModel = value;
                OnPropertyChanged(() => CalendarViewModel);
            }
        }

        /// <summary>
        /// "Day" or "Week": the view the column belongs to.
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Height of one hour: the row height times the slots an hour, 22 * 4 = 88 by default.
        /// </summary>
        public double HourHeight
        {
            get { return CalendarViewModel.DayItemHeight * CalendarViewModel.TimeSlotsPerHour; }
        }

        /// <summary>
        /// One short-time label for each hour of the day, from midnight.
        /// </summary>
        public List<string> HourLabels
        {
            get
            {
                return Enumerable.Range(0, (int)CalendarViewModel.HoursPerDay)
                    .Select(h => DateTime.Today.AddHours(h).ToShortTimeString()).ToList();
            }
        }
        #endregion
    }
}
