/*
 * Hooks the header's template buttons to changes of CurrentDate or CurrentDisplayMode on the
 * HeaderViewModel's settings, which the Calendar then takes over.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Blacklight.Controls.Calendar.ViewModels;

namespace Blacklight.Controls.Calendar.Controls
{
    /// <summary>
    /// The calendar's header: the date in view, previous/today/next and the mode buttons. The
    /// buttons change the header's copy of the calendar settings (HeaderViewModel), and the
    /// calendar follows that copy.
    /// </summary>
    public class Header : Control
    {
        #region Constructors
        public Header()
        {
            DefaultStyleKey = typeof(Header);
        }
        #endregion

        #region Public Methods
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Move keeps the mode: a week mode steps 7 days, and month mode uses AddMonths, so 31
            // January plus one month gives the last day of February.
            Hook("btnPrevious", vm => vm.CurrentDate = CalendarDates.Move(vm.CurrentDisplayMode, vm.CurrentDate, -1));
            Hook("btnNext", vm => vm.CurrentDate = CalendarDates.Move(vm.CurrentDisplayMode, vm.CurrentDate, 1));
            Hook("btnToday", vm => vm.CurrentDate = DateTime.Today);
            Hook("btnDay", vm => vm.CurrentDisplayMode = CalendarMode.Day);
            Hook("btnWorkWeek", vm => vm.CurrentDisplayMode = CalendarMode.WorkWeek);
            Hook("btnWeek", vm => vm.CurrentDisplayMode = CalendarMode.FullWeek);
            Hook("btnMonth", vm => vm.CurrentDisplayMode = CalendarMode.Month);
        }
        #endregion

        #region Non-Public Methods
        private void Hook(string partName, Action<CalendarViewModel> action)
        {
            // A template without this part leaves the button unhooked and raises no error.
            Button button = GetTemplateChild(partName) as Button;

            if (button == null)
            {
                return;
            }

            button.Click += (sender, e) =>
            {
                // DataContext is read at click time, so it may be set after the template is
                // applied, and a new one is picked up.
                HeaderViewModel vm = DataContext as HeaderViewModel;

                if (vm != null && vm.CalendarViewModel != null)
                {
                    // The change goes to the header's settings; Calendar.Header_PropertyChanged
                    // passes it on to the calendar.
                    action(vm.CalendarViewModel);
                }
            };
        }
        #endregion
    }
}
