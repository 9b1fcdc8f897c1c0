using System;
using System.Collections.Generic;
using Blacklight.Controls.Calendar.ViewModels;

namespace Blacklight.Controls.Calendar.Services
{
    /// <summary>
    /// The appointments a service loaded, which the calendar takes over as its lists.
    /// </summary>
    public class ApointmentsLoadedEventArgs : EventArgs
    {
        public ApointmentsLoadedEventArgs(List<AppointmentViewModel> appointments, List<AppointmentValue> appointmentValues)
        {
            Appointments = appointments;
            AppointmentValues = appointmentValues;
        }

        public List<AppointmentViewModel> Appointments { get; private set; }
        public List<AppointmentValue> AppointmentValues { get; private set; }
    }
}
