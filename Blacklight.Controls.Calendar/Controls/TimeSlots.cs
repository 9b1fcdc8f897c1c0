using System;
using System.Windows;
using System.Windows.Controls;
using Blacklight.Controls.Calendar.ViewModels;

namespace Blacklight.Controls.Calendar.Controls
{
    /// <summary>
    /// The column of hour labels (a TimeSlotItem an hour) from a TimeSlotViewModel; ContentLoaded
    /// is raised once the column is shown, so its owner can scroll to the current hour.
    /// </summary>
    public class TimeSlots : ItemsControl
    {
        #region Constructors
        public TimeSlots()
        {
            DefaultStyleKey = typeof(TimeSlots);
            Loaded += new RoutedEventHandler(TimeSlots_Loaded);
        }
        #endregion

        #region Events
        public event EventHandler ContentLoaded;
        #endregion

        #region Non-Public Methods
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PopulateContent();
        }

        private void PopulateContent()
        {
            TimeSlotViewModel vm = DataContext as TimeSlotViewModel;
            Items.Clear();

            if (vm == null)
            {
                return;
            }

            foreach (string label in vm.HourLabels)
            {
                Items.Add(new TimeSlotItem()
                {
                    Content = label,
                    Height = vm.HourHeight,
                    Width = vm.CalendarViewModel.TimeSlotWidth
                });
            }
        }

        private void TimeSlots_Loaded(object sender, RoutedEventArgs e)
        {
            if (Items.Count > 0 && ContentLoaded != null)
            {
                ContentLoaded(this, EventArgs.Empty);
            }
        }
        #endregion
    }

    /// <summary>
    /// One hour label of a TimeSlots column.
    /// </summary>
    public class TimeSlotItem : ContentControl
    {
        public TimeSlotItem()
        {
            DefaultStyleKey = typeof(TimeSlotItem);
        }
    }
}
