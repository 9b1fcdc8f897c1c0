/*
 * Shows a calendar and, on each Prism navigation, reads the query parameters to reload
 * appointments for a date, add an appointment, or update appointments. The constructor creates the
 * calendar with an AppointmentService and records a tracker entry. NavigatedTo later casts that
 * same service back from the CalendarViewModel property.
 */
using Blacklight.Controls.Calendar.ViewModels;
using FenleRex.Base;
using FenleRex.Helpers;
using FenleRex.Properties;
using Microsoft.Practices.Prism.Regions;
using System;

namespace FenleRex.ViewModels
{
    public class CrmCalendarViewModel : ViewModelBase<CrmCalendarViewModel>
    {
        private CalendarViewModel calendarViewModel;

        public CrmCalendarViewModel()
        {
            // NavigatedTo only acts while AppointmentService stays an AppointmentService; if
            // another implementation is assigned, its cast gives null and navigation does nothing.
            CalendarViewModel = new CalendarViewModel
            {
                DayItemHeight = 30,
                DaysOfWeekItemHeight = 30,
                AppointmentService = new AppointmentService()
            };

            TrackerHelper.UpdateTracker(AppStrings.Calendar, AppStrings.index);
        }

        public CalendarViewModel CalendarViewModel
        {
            get { return calendarViewModel; }
            set
            {
                calendarViewModel = value;
                // Raises change notification so bound views pick up a replaced calendar.
                OnPropertyChanged(() => CalendarViewModel);
            }
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            #region ForSelectedDate

            string isReload = navigationContext.Parameters[AppStrings.reload];
            // Only the exact string "0" stops here; any other value, including empty, goes on.
            if (isReload == "0") return;
            AppointmentService aService = CalendarViewModel.AppointmentService as AppointmentService;

            if (aService == null) return;
            string messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];
            // With no message type, the "sd" parameter drives a date reload. If it does not
            // convert to a date, neither the current date nor the appointments change.
            if (string.IsNullOrWhiteSpace(messageInfoType))
            {
                string currentCalendarDate = navigationContext.Parameters["sd"];
                DateTime? selectedDat = DateTimeHelper.ConvertToDateTime(currentCalendarDate);
                if (selectedDat != null)
                {
                    CalendarViewModel.CurrentDate = selectedDat.Value;
                    aService.GetAppointments(selectedDat.Value);
                }
            }
            else
            {
                if (messageInfoType == "AppointmentView")
                {
                    string id = navigationContext.Parameters[AppStrings.id];
                    string mode = navigationContext.Parameters[AppStrings.mode];
                    aService.AddAppointment(id, mode);
                }
                else
                {
                    aService.UpdateAppointment();
                }
            }
            #endregion ForSelectedDate
        }
    }
}
