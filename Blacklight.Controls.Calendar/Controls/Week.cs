/*
 * Draws a work week or full week from a WeekViewModel. A single TimeSlots column and
 * DaysOfWeekView serve every date. Each date gets a copy of the calendar settings with its own
 * CurrentDate, a weekday tile, a Day of slot rows and an AppointmentItemsPanel stacked in one grid
 * cell. Child events go out through the week's own events with their sender unchanged, and once
 * the time slots are shown the view scrolls to the current hour.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Blacklight.Controls.Calendar.ViewModels;
using Blacklight.Controls.Calendar.Views;

namespace Blacklight.Controls.Calendar.Controls
{
    /// <summary>
    /// A work week or full week (DataContext: WeekViewModel): weekday tiles over one shared time
    /// slot column and a Day column per date, each with its appointments laid over it.
    /// </summary>
    public class Week : Control
    {
        #region Private Properties
        private ContentControl ccTimeSlots;
        private UniformGrid ugDaysOfWeek;
        private UniformGrid ugDays;
        /// <summary>
        /// The outer scroll area for all day columns; TimeSlots_Loaded scrolls it to the current
        /// hour.
        /// </summary>
        private ScrollViewer svContent;
        #endregion

        #region Constructors
        public Week()
        {
            DefaultStyleKey = typeof(Week);
        }
        #endregion

        #region Events
        public event EventHandler AppointmentItemUpdated;
        public event EventHandler AppointmentItemCreated;
        /// <summary>
        /// Raised with the tile's calendar settings (CurrentDate is its day) as sender.
        /// </summary>
        public event EventHandler DaySelected;
        #endregion

        #region Non-Public Methods
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ccTimeSlots = (ContentControl)GetTemplateChild("ccTimeSlots");
            ugDaysOfWeek = (UniformGrid)GetTemplateChild("ugDaysOfWeek");
            ugDays = (UniformGrid)GetTemplateChild("ugDays");
            svContent = (ScrollViewer)GetTemplateChild("svContent");
            // Each day column's own ScrollViewer would take the wheel, so the week scrolls here first.
            svContent.PreviewMouseWheel += (sender, e) => { svContent.ScrollToVerticalOffset(svContent.VerticalOffset - e.Delta); e.Handled = true; };

            PopulateContent();
        }

        private void PopulateContent()
        {
            WeekViewModel vm = DataContext as WeekViewModel;

            if (vm == null)
            {
                return;
            }

            CalendarViewModel calendar = vm.CalendarViewModel;
            DaysOfWeekView daysOfWeekView = new DaysOfWeekView();
            // There are five dates in work week mode, starting on Monday, and seven in full week
            // mode, starting on the culture's first day.
            List<DateTime> dates = CalendarDates.GetVisibleDates(calendar.CurrentDisplayMode, calendar.CurrentDate,
                CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);

            // One TimeSlots column serves the whole week; its ContentLoaded triggers the scroll to
            // the current hour.
            TimeSlots timeSlots = new TimeSlots();
            timeSlots.ContentLoaded += new EventHandler(TimeSlots_Loaded);
            timeSlots.DataContext = vm.TimeSlotViewModel;
            ccTimeSlots.Content = timeSlots;
            // Clearing first keeps a second template application from adding columns beside the
            // old ones.
            ugDaysOfWeek.Children.Clear();
            ugDays.Children.Clear();

            foreach (DateTime date in dates)
            {
                // Each date works on its own copy, so the tile, the slot rows and the appointment
                // panel see that date as CurrentDate without changing the week's settings.
                CalendarViewModel dayCalendar = calendar.Copy();
                dayCalendar.CurrentDate = date;
                dayCalendar.DaysOfWeekItemHeight = calendar.DaysOfWeekItemHeight;

                DayOfWeekItem dayOfWeek = new DayOfWeekItem();
                dayOfWeek.DataContext = new DaysOfWeekViewModel(dayCalendar, daysOfWeekView);
                // Raising DaySelected with the copy makes Calendar switch to day mode on this
                // tile's date.
                dayOfWeek.Selected += (sender, e) => Raise(DaySelected, dayCalendar);
                ugDaysOfWeek.Children.Add(dayOfWeek);

                Day day = new Day();
                // The sender is the new appointment from the slot row, forwarded as it is.
                day.AppointmentItemCreated += (sender, e) => Raise(AppointmentItemCreated, sender);
                day.DataContext = new DayViewModel(dayCalendar, vm.TimeSlotViewModel, vm.WeekView.DayView, true);

                AppointmentItemsPanel itemsPanel = new AppointmentItemsPanel();
                // The panel needs the settings for the slot length and row height when it arranges
                // its children.
                itemsPanel.CalendarViewModel = dayCalendar;

                // Only appointments that start on this date are considered for its column.
                foreach (AppointmentViewModel appointment in CalendarDates.GetAppointments(calendar.Appointments, date))
                {
                    // As in the day view, only appointments within one day are placed.
                    if (appointment.Length == 0)
                    {
                        Appointment appItem = new Appointment(dayCalendar, itemsPanel);
                        appItem.AppointmentItemUpdated += (sender, e) => Raise(AppointmentItemUpdated, sender);
                        appItem.DataContext = appointment;
                        itemsPanel.Children.Add(appItem);
                    }
                }

                // The Day and the panel share one Grid cell, so the appointments lie over the slot
                // rows they cover.
                Grid cell = new Grid();
                cell.Children.Add(day);
                cell.Children.Add(itemsPanel);
                ugDays.Children.Add(cell);
            }
        }

        private void Raise(EventHandler handler, object sender)
        {
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }

        private void TimeSlots_Loaded(object sender, EventArgs e)
        {
            // TimeSlots raises ContentLoaded only when it has items, so Items[0] exists; every
            // label has the same HourHeight.
            TimeSlotItem container = (TimeSlotItem)(sender as TimeSlots).Items[0];
            // Scrolls down by one hour height per hour of the current time, so 40 per hour at
            // 14:xx gives an offset of 560.
            svContent.ScrollToVerticalOffset(container.Height * DateTime.Now.Hour);
        }
        #endregion
    }
}
