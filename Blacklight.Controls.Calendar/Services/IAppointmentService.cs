using System;
using Blacklight.Controls.Calendar.ViewModels;

namespace Blacklight.Controls.Calendar.Services
{
    /// <summary>
    /// The source of the calendar's appointments: the calendar asks it for a date's appointments
    /// and hands it the appointments the user opens, adds or changes.
    /// </summary>
    public interface IAppointmentService
    {
        /// <summary>
        /// Raised with the appointment as sender once a new one is stored.
        /// </summary>
        event EventHandler AppointmentItemCreated;
        /// <summary>
        /// Raised with the appointment as sender once a changed one is reloaded.
        /// </summary>
        event EventHandler AppointmentItemUpdated;
        event EventHandler<ApointmentsLoadedEventArgs> AppointmentsLoaded;
        event EventHandler<SubmitChangesCompletedEventArgs> SubmitChangesCompleted;

        /// <summary>
        /// Loads the appointments around the date and answers with AppointmentsLoaded.
        /// </summary>
        void GetAppointments(DateTime currentDate);
        /// <summary>
        /// True when the service opens its own window for an appointment; otherwise the calendar
        /// edits it in place and calls SubmitChanges.
        /// </summary>
        bool HasAppointmentWindow();
        void ShowAppointmentWindow(AppointmentViewModel appointment);
        void SubmitChanges(AppointmentViewModel appointment);
    }
}
