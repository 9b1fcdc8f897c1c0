using System.Windows;
using System.Windows.Controls;
using FenleRex.Controls.Timetable.Models;
using FenleRex.Controls.Timetable.ViewModels;

namespace FenleRex.Controls.Timetable
{
    /// <summary>
    /// Shows the attendees of a call or meeting against the quarter-hours of the day.
    /// </summary>
    public partial class TimetableView : UserControl
    {
        public TimetableView()
        {
            InitializeComponent();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as ScheduleViewModel;
            var item = ((FrameworkElement)sender).DataContext as ScheduleInfo;
            if (vm != null)
                vm.Delete(item);
        }
    }
}
