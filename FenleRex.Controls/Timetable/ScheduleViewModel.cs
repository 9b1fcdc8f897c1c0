using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using FenleRex.Controls.Timetable.Models;

namespace FenleRex.Controls.Timetable.ViewModels
{
    public class ScheduleDeletedEventArgs : EventArgs
    {
        public ScheduleDeletedEventArgs(ScheduleInfo item)
        {
            Item = item;
        }

        public ScheduleInfo Item { get; private set; }
    }

    /// <summary>
    /// State of the timetable control: the rows (Data), the hour the grid starts at, and the
    /// removal of a row by the user, which is reported through ScheduleDeleted.
    /// </summary>
    public class ScheduleViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<ScheduleDeletedEventArgs> ScheduleDeleted;

        private int startHour;
        public int StartHour
        {
            get { return startHour; }
            set
            {
                startHour = value;
                OnPropertyChanged("StartHour");
                OnPropertyChanged("Hours");
            }
        }

        /// <summary>
        /// Labels of the 24 hours shown, from StartHour on, wrapping past midnight.
        /// </summary>
        public IEnumerable<string> Hours
        {
            get
            {
                for (int i = 0; i < 24; i++)
                    yield return ((startHour + i) % 24).ToString("00") + ":00";
            }
        }

        private ObservableCollection<ScheduleInfo> data;
        public ObservableCollection<ScheduleInfo> Data
        {
            get { return data; }
            set { data = value; OnPropertyChanged("Data"); }
        }

        /// <summary>
        /// Takes the row off the timetable and tells the owner, which keeps the attendee list.
        /// </summary>
        public void Delete(ScheduleInfo item)
        {
            if (item == null || data == null || !data.Remove(item))
                return;
            var handler = ScheduleDeleted;
            if (handler != null)
                handler(this, new ScheduleDeletedEventArgs(item));
        }

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
