/*
 * Holds the calendar settings the views share: display mode, current date, slot granularity,
 * layout sizes, the appointment lists and the appointment service. Each setter returns early when
 * the value is unchanged; otherwise it stores the value and raises a change notification through
 * OnPropertyChanged. TimeSlotsPerHour and TimeSlotsPerDay are recomputed from MinutesPerHour and
 * HoursPerDay on every read. Other view models take their own instance through Copy, which still
 * shares the lists and the service with the source.
 */
using System;
using System.Collections.Generic;
using Blacklight.Controls.Base;
using Blacklight.Controls.Calendar.Views;
using Blacklight.Controls.Helpers;
using Blacklight.Controls.Calendar.Services;

namespace Blacklight.Controls.Calendar.ViewModels
{    
    public class CalendarViewModel : ViewModelBase
    {
        #region Private Properties
        private CalendarMode currentDisplayMode = CalendarMode.Day;
		/// <summary>
		/// Taken at construction, so it includes the time of day; Day compares only its date part.
		/// </summary>
		private DateTime currentDate = DateTime.Now;
		private MinutesPerHour minutesPerHour = MinutesPerHour.Fifteen;
        private HoursPerDay hoursPerDay = HoursPerDay.TwentyFour;
        /// <summary>
        /// Stays 0 until a value is assigned, unlike the other sizes, which have nonzero defaults.
        /// </summary>
        private double dayItemWidth;
        private double dayItemHeight = 22;
        private double timeSlotWidth = 52;
        private double daysOfWeekItemHeight = 19;
        /// <summary>
        /// Copy hands these list references on, so every copy sees items added to or removed from
        /// them.
        /// </summary>
        private List<AppointmentViewModel> appointments = new List<AppointmentViewModel>();
        private List<AppointmentValue> appointmentValues = new List<AppointmentValue>();
        private IAppointmentService appointmentService;
        #endregion

        #region Constructors
        public CalendarViewModel() { }
        #endregion

        #region Public Properties
        public CalendarMode CurrentDisplayMode
        {
            get { return this.currentDisplayMode; }
            set
            {
                if (this.currentDisplayMode == value)
                {
                    return;
                }

                this.currentDisplayMode = value;
                OnPropertyChanged(() => CurrentDisplayMode);
            }
        }

        public DateTime CurrentDate
        {
            get { return this.currentDate; }
            set
            {
                // DateTime equality compares the full value, so moving to another time on the same
                // day still notifies.
                if (this.currentDate == value)
                {
                    return;
                }

                this.currentDate = value;
                OnPropertyChanged(() => CurrentDate);
            }
        }

        public MinutesPerHour MinutesPerHour
        {
            get { return this.minutesPerHour; }
            set
            {
                if (this.minutesPerHour == value)
                {
                    return;
                }

                this.minutesPerHour = value;
                OnPropertyChanged(() => MinutesPerHour);
            }
        }

        public HoursPerDay HoursPerDay
        {
            get { return this.hoursPerDay; }
            set
            {
                if (this.hoursPerDay == value)
                {
                    return;
                }

                this.hoursPerDay = value;
                OnPropertyChanged(() => HoursPerDay);
            }
        }

        public double DayItemWidth
        {
            get { return this.dayItemWidth; }
            set
            {
                // Doubles are compared exactly, so any tiny difference in width counts as a change
                // and notifies.
                if (this.dayItemWidth == value)
                {
                    return;
                }

                this.dayItemWidth = value;
                OnPropertyChanged(() => DayItemWidth);
            }
        }

        public double DayItemHeight
        {
            get { return this.dayItemHeight; }
            set
            {
                if (this.dayItemHeight == value)
                {
                    return;
                }

                this.dayItemHeight = value;
                OnPropertyChanged(() => DayItemHeight);
            }
        }

        public double TimeSlotWidth
        {
            get { return this.timeSlotWidth; }
            set
            {
                if (this.timeSlotWidth == value)
                {
                    return;
                }

                this.timeSlotWidth = value;
                OnPropertyChanged(() => TimeSlotWidth);
            }
        }

        public int TimeSlotsPerHour
        {
            get
            {
                // Uses integer division of 60 by the minutes value: 15 gives 4, 25 would truncate
                // to 2, and 0 would throw DivideByZeroException. Being computed, it raises no
                // notification of its own when MinutesPerHour changes.
                return (60 / (int)MinutesPerHour);
            }
        }

        public int TimeSlotsPerDay
        {
            get
            {
                // For example, 4 slots per hour times 24 hours gives 96, and Day builds one
                // DayItem per slot.
                return TimeSlotsPerHour * (int)HoursPerDay;
            }
        }

        public double DaysOfWeekItemHeight
        {
            get { return this.daysOfWeekItemHeight; }
            set
            {
                if (this.daysOfWeekItemHeight == value)
                {
                    return;
                }

                this.daysOfWeekItemHeight = value;
                OnPropertyChanged(() => DaysOfWeekItemHeight);
            }
        }

        public List<AppointmentViewModel> Appointments
        {
            get { return this.appointments; }
            set
            {
                // This is a reference comparison. Assigning a different list with the same items
                // still notifies, while adding to or removing from the current list raises
                // nothing.
                if (this.appointments == value)
                {
                    return;
                }

                this.appointments = value;
                OnPropertyChanged(() => Appointments);
            }
        }

        public List<AppointmentValue> AppointmentValues
        {
            get { return this.appointmentValues; }
            set
            {
                if (this.appointmentValues == value)
                {
                    return;
                }

                this.appointmentValues = value;
                OnPropertyChanged(() => AppointmentValues);
            }
        }

        public IAppointmentService AppointmentService
        {
            get { return this.appointmentService; }
            set
            {
                if (this.appointmentService == value)
                {
                    return;
                }

                this.appointmentService = value;
                OnPropertyChanged(() => AppointmentService);
            }
        }
        #endregion
      
        #region Private Methods
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns a new instance carrying this one's values. The lists and the service are
        /// references, so the copy shares them with this instance. TimeSlotWidth and
        /// DaysOfWeekItemHeight are not assigned, so the copy keeps their initial values of 52 and
        /// 19.
        /// </summary>
        public CalendarViewModel Copy()
        {
            return new CalendarViewModel()
            {
                CurrentDate = this.CurrentDate,
                CurrentDisplayMode = this.CurrentDisplayMode,
                MinutesPerHour = this.MinutesPerHour,
                HoursPerDay = this.HoursPerDay,
                DayItemWidth = this.DayItemWidth,
                DayItemHeight = this.DayItemHeight,
                Appointments = this.Appointments,
                AppointmentValues = this.AppointmentValues,
                AppointmentService = this.AppointmentService,
            };
        }
        #endregion
    }

}
