/*
 * Holds the references one day column needs: the calendar settings, the column of hour labels
 * beside it, the row borders it draws with, and whether it sits inside a week. Each property
 * setter leaves an equal value alone and otherwise stores it and then raises a change notification
 * through the base class. Copy gives a second view model built on the same objects.
 */
using Blacklight.Controls.Base;
using Blacklight.Controls.Calendar.Views;

namespace Blacklight.Controls.Calendar.ViewModels
{
    /// <summary>
    /// View model of one day column: the calendar settings whose CurrentDate is the day, its time
    /// slot column, its look, and whether it stands in a week (which draws slots and appointments
    /// itself).
    /// </summary>
    public class DayViewModel : ViewModelBase
    {
        #region Private Properties
        private CalendarViewModel calendarViewModel;
        private TimeSlotViewModel timeSlotViewModel;
        private DayView dayView;
        private bool isInWeekView;
        #endregion

        #region Constructors
        public DayViewModel(CalendarViewModel vm, TimeSlotViewModel timeSlotViewModel, DayView dayView, bool isInWeekView)
        {
            // The constructor writes the fields directly, so no change notification is raised
            // while the view model is being built.
            this.calendarViewModel = vm;
            this.timeSlotViewModel = timeSlotViewModel;
            this.dayView = dayView;
            this.isInWeekView = isInWeekView;
        }
        #endregion

        #region Public Properties
        public CalendarViewModel CalendarViewModel
        {
            get { return this.calendarViewModel; }
            set
            {
                // Setting the value it already holds returns here, so bindings are not told of a
                // change that did not happen.
                if (this.calendarViewModel == value)
                {
                    return;
                }

                this.calendarViewModel = value;
                // The field is stored before the notification, so a listener that reads the
                // property back gets the new value.
                OnPropertyChanged(() => CalendarViewModel);
            }
        }

        public TimeSlotViewModel TimeSlotViewModel
        {
            get { return this.timeSlotViewModel; }
            set
            {
                if (this.timeSlotViewModel == value)
                {
                    return;
                }

                this.timeSlotViewModel = value;
                OnPropertyChanged(() => TimeSlotViewModel);
            }
        }

        public DayView DayView
        {
            get { return this.dayView; }
            set
            {
                if (this.dayView == value)
                {
                    return;
                }

                this.dayView = value;
                OnPropertyChanged(() => DayView);
            }
        }

        public bool IsInWeekView
        {
            get { return this.isInWeekView; }
            set
            {
                if (this.isInWeekView == value)
                {
                    return;
                }

                this.isInWeekView = value;
                OnPropertyChanged(() => IsInWeekView);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A new view model over the same calendar settings, time slot column and look.
        /// </summary>
        public DayViewModel Copy()
        {
            // The copy shares the same settings, time slot and look objects, so a change made
            // inside one of them shows in both. Assigning a new object to a property of the copy
            // leaves the original untouched.
            return new DayViewModel(CalendarViewModel, TimeSlotViewModel, DayView, IsInWeekView);
        }
        #endregion
    }
}
