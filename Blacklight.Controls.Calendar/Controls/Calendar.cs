/*
 * Builds the calendar from its CalendarViewModel: a header plus a Week, Month or Day for the
 * current mode. Setting the view model subscribes to its PropertyChanged and to its
 * AppointmentService's events, then asks the service for appointments. When the service reports
 * loaded, created or updated appointments, PopulateContent throws away the header and content and
 * builds new ones. Events from the child views come back to Item_Open, which shows an appointment
 * and submits it, and to Day_Selected, which switches to the chosen day. Header changes go through
 * Header_PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Blacklight.Controls.Calendar.Services;
using Blacklight.Controls.Calendar.ViewModels;
using Blacklight.Controls.Calendar.Views;

namespace Blacklight.Controls.Calendar.Controls
{
    /// <summary>
    /// The month/week/day calendar: a Header over a Day, Week or Month for the CalendarViewModel's
    /// CurrentDisplayMode and CurrentDate. It asks the AppointmentService for appointments when
    /// shown and when the date changes, redraws when they load, are created or are updated, and
    /// hands the appointments the user opens or adds to the service.
    /// </summary>
    public class Calendar : Control
    {
        #region Private Properties
        /// <summary>
        /// Template parts; both stay null until OnApplyTemplate, and loading and drawing do nothing
        /// while ccContent is null.
        /// </summary>
        private ContentControl ccHeader;
        private ContentControl ccContent;
        /// <summary>
        /// Kept apart from the view model so AttachService can still unsubscribe from the old
        /// service after the view model has changed.
        /// </summary>
        private IAppointmentService service;
        #endregion

        #region Constructors
        public Calendar()
        {
            DefaultStyleKey = typeof(Calendar);
            // OnApplyTemplate only draws what is already held; the request to the service waits
            // until the control is loaded.
            Loaded += (sender, e) => LoadAppointments();
        }
        #endregion

        #region Public Properties
        public static readonly DependencyProperty CalendarViewModelProperty = DependencyProperty.Register(
            "CalendarViewModel", typeof(CalendarViewModel), typeof(Calendar),
            new PropertyMetadata(null, (d, e) => ((Calendar)d).OnCalendarViewModelChanged((CalendarViewModel)e.OldValue, (CalendarViewModel)e.NewValue)));

        public CalendarViewModel CalendarViewModel
        {
            get { return (CalendarViewModel)GetValue(CalendarViewModelProperty); }
            set { SetValue(CalendarViewModelProperty, value); }
        }
        #endregion

        #region Public Methods
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ccHeader = (ContentControl)GetTemplateChild("ccHeader");
            ccContent = (ContentControl)GetTemplateChild("ccContent");

            PopulateContent();
        }
        #endregion

        #region Non-Public Methods
        private void OnCalendarViewModelChanged(CalendarViewModel oldValue, CalendarViewModel newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= CalendarViewModel_PropertyChanged;
            }

            if (newValue != null)
            {
                newValue.PropertyChanged += CalendarViewModel_PropertyChanged;
            }

            AttachService(newValue == null ? null : newValue.AppointmentService);
            LoadAppointments();
        }

        private void AttachService(IAppointmentService value)
        {
            // Returning when the service is unchanged stops a second subscription, which would
            // make each service event redraw twice.
            if (service == value)
            {
                return;
            }

            if (service != null)
            {
                service.AppointmentsLoaded -= Service_AppointmentsLoaded;
                service.AppointmentItemCreated -= Service_AppointmentItemCreated;
                service.AppointmentItemUpdated -= Service_AppointmentItemUpdated;
            }

            service = value;

            if (service != null)
            {
                service.AppointmentsLoaded += Service_AppointmentsLoaded;
                service.AppointmentItemCreated += Service_AppointmentItemCreated;
                service.AppointmentItemUpdated += Service_AppointmentItemUpdated;
            }
        }

        /// <summary>
        /// With a service the redraw follows its AppointmentsLoaded; without one it is immediate.
        /// </summary>
        private void LoadAppointments()
        {
            // Before the template is applied there is nowhere to draw; the Loaded handler asks
            // again later.
            if (CalendarViewModel == null || ccContent == null)
            {
                return;
            }

            if (service != null)
            {
                // Only CurrentDate is passed, not the mode or the visible range; the redraw waits
                // for AppointmentsLoaded.
                service.GetAppointments(CalendarViewModel.CurrentDate);
            }
            else
            {
                PopulateContent();
            }
        }

        private void CalendarViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "AppointmentService":
                    AttachService(CalendarViewModel.AppointmentService);
                    LoadAppointments();
                    break;
                case "CurrentDate":
                    LoadAppointments();
                    break;
                case "CurrentDisplayMode":
                case "DayItemHeight":
                    PopulateContent();
                    break;
            }
        }

        private void Service_AppointmentsLoaded(object sender, ApointmentsLoadedEventArgs e)
        {
            if (CalendarViewModel == null)
            {
                return;
            }

            // Both collections are replaced before the redraw, so the views read the new set.
            CalendarViewModel.Appointments = e.Appointments;
            CalendarViewModel.AppointmentValues = e.AppointmentValues;
            PopulateContent();
        }

        private void Service_AppointmentItemCreated(object sender, EventArgs e)
        {
            AppointmentViewModel appointment = sender as AppointmentViewModel;

            // The Contains test stops an appointment that is already in the list, such as one
            // added by the form's Created handler, from being listed twice. The redraw runs either
            // way.
            if (CalendarViewModel != null && appointment != null && !CalendarViewModel.Appointments.Contains(appointment))
            {
                CalendarViewModel.Appointments.Add(appointment);
            }

            PopulateContent();
        }

        private void Service_AppointmentItemUpdated(object sender, EventArgs e)
        {
            PopulateContent();
        }

        private void PopulateContent()
        {
            CalendarViewModel vm = CalendarViewModel;

            if (vm == null || ccContent == null)
            {
                return;
            }

            // The header gets a new HeaderViewModel on each redraw, and Header_PropertyChanged
            // listens to its settings.
            HeaderViewModel headerViewModel = new HeaderViewModel(vm);
            headerViewModel.DateInView = CalendarDates.GetDateInView(vm.CurrentDisplayMode, vm.CurrentDate,
                CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            headerViewModel.CalendarViewModel.PropertyChanged += Header_PropertyChanged;

            if (ccHeader != null)
            {
                ccHeader.Content = new Header() { DataContext = headerViewModel };
            }

            // Work week and full week share the Week control; only the number of dates differs.
            switch (vm.CurrentDisplayMode)
            {
                case CalendarMode.WorkWeek:
                case CalendarMode.FullWeek:
                    WeekViewModel weekViewModel = new WeekViewModel(vm);
                    weekViewModel.CalendarViewModel.TimeSlotWidth = vm.TimeSlotWidth;
                    weekViewModel.CalendarViewModel.DaysOfWeekItemHeight = vm.DaysOfWeekItemHeight;
                    Week week = new Week();
                    // Created and updated appointments both go to Item_Open; DaySelected switches
                    // to the day view.
                    week.AppointmentItemCreated += Item_Open;
                    week.AppointmentItemUpdated += Item_Open;
                    week.DaySelected += Day_Selected;
                    week.DataContext = weekViewModel;
                    ccContent.Content = week;
                    break;
                case CalendarMode.Month:
                    Month month = new Month();
                    // Month has no created event, so it only opens existing appointments and
                    // selects days.
                    month.AppointmentItemUpdated += Item_Open;
                    month.DaySelected += Day_Selected;
                    month.DataContext = vm;
                    ccContent.Content = month;
                    break;
                default:
                    DayView dayView = new DayView();
                    dayView.LoadView();
                    // Day hands these handlers on to its rows and appointments, so they are set
                    // before its template is applied.
                    Day day = new Day();
                    day.AppointmentItemCreated += Item_Open;
                    day.AppointmentItemUpdated += Item_Open;
                    // In day mode the Day works on vm itself, while Week gives each date its own
                    // copy.
                    day.DataContext = new DayViewModel(vm, new TimeSlotViewModel(vm, "Day"), dayView, false);
                    ccContent.Content = day;
                    break;
            }
        }

        /// <summary>
        /// The header works on its own copy of the settings; the calendar takes over its mode and
        /// date.
        /// </summary>
        private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is the header's own settings, which the header buttons change.
            CalendarViewModel copy = (CalendarViewModel)sender;

            if (e.PropertyName == "CurrentDisplayMode")
            {
                // Once the view model reports the change, CalendarViewModel_PropertyChanged
                // redraws for a mode change or reloads for a date change.
                CalendarViewModel.CurrentDisplayMode = copy.CurrentDisplayMode;
            }
            else if (e.PropertyName == "CurrentDate")
            {
                CalendarViewModel.CurrentDate = copy.CurrentDate;
            }
        }

        /// <summary>
        /// The sender is the per-day copy from Week or Month, so a click on the 14th in month view
        /// gives day mode on the 14th.
        /// </summary>
        private void Day_Selected(object sender, EventArgs e)
        {
            // The mode is set before the date.
            CalendarViewModel.CurrentDisplayMode = CalendarMode.Day;
            CalendarViewModel.CurrentDate = ((CalendarViewModel)sender).CurrentDate;
        }

        /// <summary>
        /// A new (sender from a time slot) or existing appointment goes to the service's window, or,
        /// when the service has none, to an AppointmentItem form whose submit is handed to the
        /// service.
        /// </summary>
        private void Item_Open(object sender, EventArgs e)
        {
            AppointmentViewModel appointment = sender as AppointmentViewModel;

            // Without a service there is nowhere to submit, so nothing opens; a sender that isn't
            // an appointment is ignored.
            if (service == null || appointment == null)
            {
                return;
            }

            if (service.HasAppointmentWindow())
            {
                service.ShowAppointmentWindow(appointment);
                return;
            }

            AppointmentItem form = new AppointmentItem() { DataContext = appointment };
            // The popup opens at the mouse, and because StaysOpen is false it closes when the user
            // clicks outside it.
            Popup popup = new Popup() { Child = form, StaysOpen = false, Placement = PlacementMode.MousePoint, IsOpen = true };
            form.Created += (s, args) =>
            {
                popup.IsOpen = false;
                // The appointment is no longer marked as new once it is added to the list and
                // submitted.
                appointment.IsNewAppointment = false;
                CalendarViewModel.Appointments.Add(appointment);
                service.SubmitChanges(appointment);
                PopulateContent();
            };
            form.Updated += (s, args) =>
            {
                popup.IsOpen = false;
                // An existing appointment is already in the list, so it is only submitted and then
                // redrawn.
                service.SubmitChanges(appointment);
                PopulateContent();
            };
        }
        #endregion
    }
}
