namespace Blacklight.Controls.Calendar.ViewModels
{
    /// <summary>
    /// An extra value a service hands over with its appointments (ApointmentsLoadedEventArgs);
    /// the calendar only keeps the list.
    /// </summary>
    public class AppointmentValue
    {
    }
}
