/*
 * Connects a calendar control to the CRM domain context: it loads one month of calendar entries
 * into view models, opens the matching edit page through Prism region navigation, and refreshes a
 * single appointment after it has been saved. GetAppointments caches by month start. It raises
 * AppointmentsLoaded at once with the current list, and raises it again with a freshly built list
 * when the query returns entries. ShowAppointmentWindow stores the chosen appointment in a shared
 * field. AddAppointment and UpdateAppointment must come after it, because they re-read that item
 * by ID and raise AppointmentItemCreated or AppointmentItemUpdated with it as sender. In design
 * mode no context or region manager is created, so most methods return early.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using Microsoft.Practices.Prism;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using CommonServiceLocator;
using Blacklight.Controls.Calendar.Services;
using Blacklight.Controls.Calendar.ViewModels;
using Microsoft.Practices.Prism.Regions;
using FenleRex.Web.Models;


namespace FenleRex.Helpers
{
    public class AppointmentService : IAppointmentService
    {
        #region "Service"

        private IRegionManager regionManager;
        /// <summary>
        /// Region that every navigation request in this class targets.
        /// </summary>
        private string regionName = "MainContent";
        /// <summary>
        /// Appointment most recently passed to ShowAppointmentWindow; AddAppointment,
        /// UpdateAppointment and the Load*Item methods read and write it, so they do nothing while
        /// it is null.
        /// </summary>
        private AppointmentViewModel app;
        /// <summary>
        /// startDate serves as the cache key and holds the first day of the month last queried;
        /// endDate is used only as the query's upper bound.
        /// </summary>
        private DateTime startDate, endDate;
        /// <summary>
        /// Replaced with a new list rather than cleared, so event args raised earlier keep the old
        /// list.
        /// </summary>
        private List<AppointmentViewModel> list;
        /// <summary>
        /// Nothing in this class adds to valueList; it is handed unchanged to every
        /// AppointmentsLoaded event.
        /// </summary>
        private List<AppointmentValue> valueList;

        #endregion

        #region "Events"

        public event EventHandler AppointmentItemCreated;
        public event EventHandler AppointmentItemUpdated;
        public event EventHandler<ApointmentsLoadedEventArgs> AppointmentsLoaded;
        public event EventHandler<SubmitChangesCompletedEventArgs> SubmitChangesCompleted;

        #endregion

        #region "Constructor"

        public AppointmentService()
        {
            list = new List<AppointmentViewModel>();
            valueList = new List<AppointmentValue>();

            // Design-time instances leave DataContext and regionManager null, and the null checks
            // below depend on that.
            if (!AppHelper.IsInDesignMode)
            {
                DataContext = new CrmDomainContext();
                regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            }
        }

        #endregion

        #region "Properties"

        internal CrmDomainContext DataContext { get; set; }

        #endregion

        #region "Methods"

        #region "Load Appointments"

        /// <summary>
        /// A currentDate of the 17th at 15:30 gives first as the 1st at midnight and last as the
        /// 1st of the following month.
        /// </summary>
        public void GetAppointments(DateTime currentDate)
        {
            DateTime first = new DateTime(currentDate.Year, currentDate.Month, 1);
            DateTime last = first.AddMonths(1);
            ApointmentsLoadedEventArgs loadArgs = new ApointmentsLoadedEventArgs(list, valueList);

            // Same month as the last load, or no context: the cached list is reported and no query
            // is made.
            if (startDate == first || DataContext == null)
            {
                OnAppointmentsLoaded(loadArgs);
                return;
            }
            else
            {
                startDate = first;
                endDate = last;

                // Raised before the query with the previous month's list, so listeners get a
                // result even if the query returns nothing.
                OnAppointmentsLoaded(loadArgs);

                // The month bounds are converted to UTC for the query; AppHelper.CurrentUser must
                // already be set.
                var items = DataContext.GetCalendarInfo(AppHelper.CurrentUser.UserId,
                    DateTimeHelper.ConvertToUtcDateTime(startDate).Value,
                    DateTimeHelper.ConvertToUtcDateTime(endDate).Value);

                if (items == null)
                    return;

                List<CalendarInfo> events = items.ToList();

                // With no entries, the list is not replaced and no second event is raised, yet
                // startDate has already moved, so later calls for this month keep reporting the
                // previous list.
                if (events.Count > 0)
                {
                    list = new List<AppointmentViewModel>();
                    // A new args object is needed because loadArgs still refers to the old list.
                    loadArgs = new ApointmentsLoadedEventArgs(list, valueList);

                    foreach (CalendarInfo ev in events)
                    {
                        AppointmentViewModel evnt = new AppointmentViewModel();
                        evnt.ID = ev.Id;
                        evnt.AppointmentType = ev.AppointmentType;
                        evnt.StartDate = DateTimeHelper.ConvertToLocalDateTime(ev.StartDateTime.Value).Value;
                        evnt.StartTime = evnt.StartDate.TimeOfDay;

                        if (evnt.AppointmentType.Equals("Tasks", StringComparison.OrdinalIgnoreCase))//Tasks
                        {
                            // A task ends at its due date, or one minute after its start when it
                            // has none, so it never has zero length.
                            evnt.EndDate = (ev.DueDate.HasValue) ? DateTimeHelper.ConvertToLocalDateTime(ev.DueDate.Value).Value : evnt.StartDate.AddMinutes(1);
                        }
                        else
                        {
                            // Missing duration parts count as zero: a start of 9:00 with 1 hour
                            // and 30 minutes ends at 10:30, and with neither part set the entry
                            // has zero length.
                            evnt.EndDate = evnt.StartDate.AddHours((ev.DurationHours.HasValue) ? ev.DurationHours.Value : 0).AddMinutes((ev.DurationMinutes.HasValue) ? ev.DurationMinutes.Value : 0);
                        }
                        
                        evnt.EndTime = evnt.EndDate.TimeOfDay;
                        evnt.IsNewAppointment = false;
                        evnt.Description = ev.Description;
                        evnt.Status = ev.Status;

                        list.Add(evnt);
                    }

                    OnAppointmentsLoaded(loadArgs);
                }
            }

        }

        #endregion

        #region "Open Appointment Window"

        public bool HasAppointmentWindow()
        {
            return true;
        }

        private void OnAppointmentsLoaded(ApointmentsLoadedEventArgs e)
        {
            if (AppointmentsLoaded != null)
                AppointmentsLoaded(this, e);
        }

        /// <summary>
        /// The sender is the shared appointment, not the service, and nothing is raised while app
        /// is null.
        /// </summary>
        private void OnAppointmentItemCreated()
        {
            if (AppointmentItemCreated != null && app != null)
                AppointmentItemCreated(app, EventArgs.Empty);
        }

        private void OnAppointmentItemUpdated()
        {
            if (AppointmentItemUpdated != null && app != null)
                AppointmentItemUpdated(app, EventArgs.Empty);
        }

        /// <summary>
        /// New appointments open AppointmentView with a start time; existing ones open the edit
        /// view for Calls, Meetings or Tasks, and any other type does nothing.
        /// </summary>
        public void ShowAppointmentWindow(AppointmentViewModel appointment)
        {
            if (regionManager == null)
                return;

            app = appointment;

            if (app.IsNewAppointment)
            {
                // A StartDate at midnight plus a StartTime of 09:30 gives 09:30 local time, which
                // is then converted to UTC.
                var date = app.StartDate.Add(app.StartTime);
                var utc = date.ToUniversalTime();
                // DateTime.ToString() with no arguments uses the current culture's format, so the
                // receiving view must parse it the same way.
                RedirectToAppointment(utc.ToString());
            }
            else
            {
                switch (app.AppointmentType)
                {
                    case "Calls":
                        ExecuteCommand(app.ID, "CallView");
                        break;
                    case "Meetings":
                        ExecuteCommand(app.ID, "MeetingView");
                        break;
                    case "Tasks":
                        ExecuteCommand(app.ID, "TaskView");
                        break;
                }
            }
        }

        private void RedirectToAppointment(string startDate)
        {
            if (regionManager == null || string.IsNullOrWhiteSpace(startDate))
                return;

            UriQuery query = new UriQuery();
            query.Add("startDate", startDate);
            Uri target = new Uri("AppointmentView" + query.ToString(), UriKind.Relative);
            regionManager.RequestNavigate(regionName, target);
        }

        /// <summary>
        /// Builds a relative URI made of the view name followed by caller, id and mode=Edit query
        /// values.
        /// </summary>
        private void ExecuteCommand(string itemID, string viewSource)
        {
            if (regionManager == null || string.IsNullOrWhiteSpace(itemID))
                return;
            
            UriQuery query = new UriQuery();
            query.Add(AppStrings.caller, "CrmCalendarView");
            query.Add(AppStrings.id, itemID);
            query.Add(AppStrings.mode, "Edit");
            Uri target = new Uri(viewSource + query.ToString(), UriKind.Relative);
            regionManager.RequestNavigate(regionName, target);
        }

        #endregion

        #region "Save Properties"

        /// <summary>
        /// Called once a new item has its ID. The appointment becomes non-new with type set to
        /// mode, and only Calls and Meetings are reloaded and reported; other modes change the
        /// fields but raise no event.
        /// </summary>
        public void AddAppointment(string id, string mode)
        {
            if (DataContext == null || app == null || string.IsNullOrWhiteSpace(id))
                return;

            app.ID = id;
            app.IsNewAppointment = false;
            app.AppointmentType = mode;

            switch (mode)
            {
                case "Calls":
                    LoadCallItem(true);//Is New
                    break;
                case "Meetings":
                    LoadMeetingItem(true);//Is New
                    break;
            }
        }

        public void UpdateAppointment()
        {
            if (DataContext == null || app == null || string.IsNullOrWhiteSpace(app.ID))
                return;

            // Unlike AddAppointment, this also handles Tasks; any other type is ignored.
            switch (app.AppointmentType)
            {
                case "Calls":
                    LoadCallItem(false);
                    break;
                case "Meetings":
                    LoadMeetingItem(false);
                    break;
                case "Tasks":
                    LoadTaskItem();
                    break;
            }
        }

        /// <summary>
        /// Copies the first matching call onto the shared appointment. When no call is found, the
        /// appointment is left as it is and no event is raised.
        /// </summary>
        private void LoadCallItem(bool isNew)
        {
            var item = DataContext.GetCallItem(app.ID);
            if (item == null)
                return;

            var callItem = item.FirstOrDefault();
            if (callItem != null)
            {
                app.StartDate = DateTimeHelper.ConvertToLocalDateTime(callItem.StartDateTime.Value).Value;
                app.StartTime = app.StartDate.TimeOfDay;
                // Same duration rule as in GetAppointments, with missing hours or minutes counted
                // as zero.
                app.EndDate = app.StartDate.AddHours((callItem.DurationHours.HasValue) ? callItem.DurationHours.Value : 0).AddMinutes((callItem.DurationMinutes.HasValue) ? callItem.DurationMinutes.Value : 0);
                app.EndTime = app.EndDate.TimeOfDay;
                app.Description = callItem.Subject;
                app.Status = callItem.Status;

                if (isNew)
                    OnAppointmentItemCreated();
                else
                    OnAppointmentItemUpdated();
            }
        }

        private void LoadMeetingItem(bool isNew)
        {
            var item = DataContext.GetMeetingItem(app.ID);
            if (item == null)
                return;

            var meetingItem = item.FirstOrDefault();
            if (meetingItem != null)
            {
                app.StartDate = DateTimeHelper.ConvertToLocalDateTime(meetingItem.StartDateTime.Value).Value;
                app.StartTime = app.StartDate.TimeOfDay;
                app.EndDate = app.StartDate.AddHours((meetingItem.DurationHours.HasValue) ? meetingItem.DurationHours.Value : 0).AddMinutes((meetingItem.DurationMinutes.HasValue) ? meetingItem.DurationMinutes.Value : 0);
                app.EndTime = app.EndDate.TimeOfDay;
                app.Description = meetingItem.Subject;
                app.Status = meetingItem.Status;

                if (isNew)
                    OnAppointmentItemCreated();
                else
                    OnAppointmentItemUpdated();
            }
        }

        private void LoadTaskItem()
        {
            var item = DataContext.GetTaskItem(app.ID);
            if (item == null)
                return;

            var taskItem = item.FirstOrDefault();
            if (taskItem != null)
            {
                app.StartDate = DateTimeHelper.ConvertToLocalDateTime(taskItem.StartDateTime.Value).Value;
                app.StartTime = app.StartDate.TimeOfDay;
                // Same one-minute fallback as tasks in GetAppointments when there is no due date.
                app.EndDate = (taskItem.DueDateTime.HasValue) ? DateTimeHelper.ConvertToLocalDateTime(taskItem.DueDateTime.Value).Value : app.StartDate.AddMinutes(1);
                app.EndTime = app.EndDate.TimeOfDay;
                app.Description = taskItem.Subject;
                app.Status = taskItem.Status;

                // Tasks always report an update, because AddAppointment never reloads them.
                OnAppointmentItemUpdated();
            }
        }

        /// <summary>
        /// The appointment argument is not used: completion is reported at once with false and
        /// null, and nothing is sent to the context.
        /// </summary>
        public void SubmitChanges(AppointmentViewModel appointment)
        {
            if (SubmitChangesCompleted != null)
                SubmitChangesCompleted(this, new SubmitChangesCompletedEventArgs(false, null));
        }

        #endregion

        #endregion 
    }
}
