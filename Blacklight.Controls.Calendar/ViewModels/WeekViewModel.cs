/*
 * Pairs a week's own copy of the calendar settings with a WeekView styling object and a
 * TimeSlotViewModel built from that same copy.
 */
using Blacklight.Controls.Base;
using Blacklight.Controls.Calendar.Views;
using Blacklight.Controls.Helpers;

namespace Blacklight.Controls.Calendar.ViewModels
{    
    public class WeekViewModel : ViewModelBase
    {
        #region Private Properties
        private CalendarViewModel calendarViewModel;
        private WeekView weekView;
        private TimeSlotViewModel timeSlotViewModel;
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves all three properties null until they are assigned.
        /// </summary>
        public WeekViewModel() { }

        public WeekViewModel(CalendarViewModel vm)
        {
            // vm must not be null. Unlike HeaderViewModel, this constructor has no null check, so
            // a null vm throws here.
            this.calendarViewModel = vm.Copy();
            this.weekView = new WeekView();
            // Receives the copy made above rather than vm, so the week and its time slots share
            // one CalendarViewModel instance.
            this.timeSlotViewModel = new TimeSlotViewModel(this.calendarViewModel, "Week");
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

                // This setter does not touch TimeSlotViewModel, which keeps the instance it was
                // given at construction.
                this.calendarViewModel = value;
                OnPropertyChanged(() => CalendarViewModel);
            }
        }

        public WeekView WeekView
        {
            get { return this.weekView; }
            set
            {
                if (this.weekView == value)
                {
                    return;
                }

                this.weekView = value;
                OnPropertyChanged(() => WeekView);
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
        #endregion
    }
}
