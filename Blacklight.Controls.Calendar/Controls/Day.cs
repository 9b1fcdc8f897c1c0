/*
 * Lays out one day as a column of time slots with its appointments on top. Once the template is
 * applied, PopulateContent reads the DayViewModel from DataContext and builds one DayItem per
 * slot. Outside week view it also adds a TimeSlots ruler and an AppointmentItemsPanel that holds
 * the day's appointments. The items are wired to whatever handlers this control's events hold at
 * that moment, so handlers must be attached before the template is applied.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Blacklight.Controls.Calendar.ViewModels;
using Blacklight.Controls.Base;
using Blacklight.Controls.Calendar.Views;
using Blacklight.Controls.Calendar.Services;
using Blacklight.Controls.Helpers;

namespace Blacklight.Controls.Calendar.Controls
{
    public class Day : ItemsControl
    {
		#region Private Properties
		private ContentControl ccTimeSlots;
		private ContentControl ccAppointments;
		private ScrollViewer svContent;
		#endregion

		#region Constructors
		public Day()
        {
            DefaultStyleKey = typeof(Day);
        }
        #endregion

        #region Public Properties
        #endregion

        #region Events
		public event EventHandler AppointmentItemUpdated;	
		public event EventHandler AppointmentItemCreated;
        #endregion

        #region Public Methods
        #endregion

        #region Non-Public Methods
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
			// ccTimeSlots is checked before use below. Outside week view, ccAppointments and
			// svContent are used without a check, so the template must supply them.
			ccTimeSlots = (ContentControl)GetTemplateChild("ccTimeSlots");
			ccAppointments = (ContentControl)GetTemplateChild("ccAppointments");
			svContent = (ScrollViewer)GetTemplateChild("svContent");
            
            PopulateContent();
        }

        private void PopulateContent()
        {
            DayViewModel vm = (DayViewModel)DataContext;
            ObservableCollection<DayItem> timeSlots = new ObservableCollection<DayItem>();
            int startTime = 0;

            if (ccTimeSlots != null)
            {
                // In week view the ruler is cleared. Otherwise, once it has loaded,
                // TimeSlots_Loaded scrolls to the current hour.
                if (!vm.IsInWeekView)
                {
                    TimeSlots content = new TimeSlots();
                    content.ContentLoaded += new EventHandler(TimeSlots_Loaded);
                    content.DataContext = vm.TimeSlotViewModel;
                    ccTimeSlots.Content = content;
                }
                else
                    ccTimeSlots.Content = null;
            }

			// Each slot starts (int)MinutesPerHour minutes after the previous one. With a value of
			// 15 the starts run 0, 15, 30 and so on.
			for (int i = 0; i < vm.CalendarViewModel.TimeSlotsPerDay; i++)
			{
				DayItem item = new DayItem(startTime);
				// Every DayItem gets its own result of vm.Copy() rather than the shared view
				// model.
				item.DataContext = vm.Copy();
				item.AppointmentItemCreated += AppointmentItemCreated;
				timeSlots.Add(item);
				startTime += (int)vm.CalendarViewModel.MinutesPerHour;
			}

			ItemsSource = timeSlots;

			if (!vm.IsInWeekView)
			{
				AppointmentItemsPanel itemsPanel = new AppointmentItemsPanel();
				itemsPanel.CalendarViewModel = vm.CalendarViewModel;

				foreach (Blacklight.Controls.Calendar.ViewModels.AppointmentViewModel appointment in vm.CalendarViewModel.Appointments)
				{
					DateTime sd = appointment.StartDate;
	
					// Only the date parts are compared, so an appointment at any time on
					// CurrentDate qualifies. Among those, only ones with Length 0 are placed on
					// the panel.
					if (sd.Date == vm.CalendarViewModel.CurrentDate.Date)
					{
						if (appointment.Length == 0)
						{
							Appointment appItem = new Appointment(vm.CalendarViewModel, itemsPanel);
							appItem.AppointmentItemUpdated += AppointmentItemUpdated;
							appItem.DataContext = appointment;
							itemsPanel.Children.Add(appItem);
						}
					}
				}
				
				ccAppointments.Content = itemsPanel;
			}
        }

		private void TimeSlots_Loaded(object sender, EventArgs e)
		{
			// The scroll offset is the first item's Height times the current hour, so TimeSlots
			// must hold at least one item. For example, a height of 22 at 14:40 scrolls to 308.
			TimeSlotItem container = (TimeSlotItem)(sender as TimeSlots).Items[0];
			double height = container.Height;
			// set vertical offset to display at the current time of day
			svContent.ScrollToVerticalOffset(height * DateTime.Now.Hour);
		}
        #endregion
    }
}
