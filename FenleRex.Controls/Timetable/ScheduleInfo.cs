using System.Collections.ObjectModel;
using System.ComponentModel;

namespace FenleRex.Controls.Timetable.Models
{
    /// <summary>
    /// One attendee row of the timetable. Column 0 is the row's own cell and columns 1..96 are the
    /// quarter-hours of the day shown, from ScheduleViewModel.StartHour on. Each column holds a
    /// code: "9" free, "7" busy, "1" start, "8" middle, "2" end, "3" single quarter.
    /// </summary>
    public class ScheduleInfo : INotifyPropertyChanged
    {
        public const int ColumnCount = 97;

        public ScheduleInfo()
        {
            Columns = new ObservableCollection<string>();
            for (int i = 0; i < ColumnCount; i++)
                Columns.Add("9");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }

        private string contactName;
        public string ContactName
        {
            get { return contactName; }
            set { contactName = value; OnPropertyChanged("ContactName"); }
        }

        private bool isOwner;
        public bool IsOwner
        {
            get { return isOwner; }
            set { isOwner = value; OnPropertyChanged("IsOwner"); }
        }

        public ObservableCollection<string> Columns { get; private set; }

        public void ResetColumns(string code)
        {
            for (int i = 0; i < ColumnCount; i++)
                SetColumnValue(i, code);
        }

        /// <summary>
        /// Callers count columns from the grid's first hour, so times before or after the day
        /// shown give indexes outside the row; those are left out.
        /// </summary>
        public void SetColumnValue(int col, string code)
        {
            if (col < 0 || col >= ColumnCount)
                return;
            if (Columns[col] != code)
                Columns[col] = code;
        }

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
