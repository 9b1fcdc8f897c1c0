using System;
using System.Windows.Controls;
using System.Windows.Input;
using Blacklight.Controls.Calendar.ViewModels;

namespace Blacklight.Controls.Calendar.Controls
{
    /// <summary>
    /// One time slot row of a day; a double click starts a new appointment at the slot's time.
    /// </summary>
    public class DayItem : Control
    {
        #region Constructors
        /// <summary>
        /// startTime is the slot's start in minutes from midnight.
        /// </summary>
        public DayItem(int startTime)
        {
            DefaultStyleKey = typeof(DayItem);
            StartTime = startTime;
        }
        #endregion

        #region Public Properties
        public int StartTime { get; private set; }
        #endregion

        #region Events
        /// <summary>
        /// Raised with the new appointment as sender.
        /// </summary>
        public event EventHandler AppointmentItemCreated;
        #endregion

        #region Non-Public Methods
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            DayViewModel vm = DataContext as DayViewModel;

            if (vm == null || AppointmentItemCreated == null)
            {
                return;
            }

            // The date part and the time part are kept apart, as the appointment services expect.
            DateTime date = vm.CalendarViewModel.CurrentDate.Date;
            AppointmentViewModel appointment = new AppointmentViewModel()
            {
                IsNewAppointment = true,
                StartDate = date,
                StartTime = TimeSpan.FromMinutes(StartTime),
                EndDate = date,
                EndTime = TimeSpan.FromMinutes(StartTime + (int)vm.CalendarViewModel.MinutesPerHour),
            };

            e.Handled = true;
            AppointmentItemCreated(appointment, EventArgs.Empty);
        }
        #endregion
    }
}
