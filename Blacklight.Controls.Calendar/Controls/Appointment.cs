using System;
using System.Windows.Controls;
using System.Windows.Input;
using Blacklight.Controls.Calendar.ViewModels;

namespace Blacklight.Controls.Calendar.Controls
{
    /// <summary>
    /// An appointment (its DataContext is an AppointmentViewModel) drawn in an
    /// AppointmentItemsPanel; a click opens it.
    /// </summary>
    public class Appointment : Control
    {
        #region Private Properties
        private CalendarViewModel calendarViewModel;
        private AppointmentItemsPanel itemsPanel;
        #endregion

        #region Constructors
        public Appointment(CalendarViewModel vm, AppointmentItemsPanel itemsPanel)
        {
            DefaultStyleKey = typeof(Appointment);
            this.calendarViewModel = vm;
            this.itemsPanel = itemsPanel;
        }
        #endregion

        #region Public Properties
        public CalendarViewModel CalendarViewModel
        {
            get { return this.calendarViewModel; }
        }

        public AppointmentItemsPanel ItemsPanel
        {
            get { return this.itemsPanel; }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised with the appointment view model as sender when the user opens it.
        /// </summary>
        public event EventHandler AppointmentItemUpdated;
        #endregion

        #region Non-Public Methods
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (AppointmentItemUpdated != null && DataContext is AppointmentViewModel)
            {
                e.Handled = true;
                AppointmentItemUpdated(DataContext, EventArgs.Empty);
            }
        }
        #endregion
    }
}
