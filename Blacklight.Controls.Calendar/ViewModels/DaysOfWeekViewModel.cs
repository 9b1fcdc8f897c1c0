/*
 * Bundles what one weekday tile binds to: the shared calendar settings, the view object it belongs
 * to, and the three Active styling values. The constructor only stores the two references and
 * checks neither for null. The brushes stay null and the thickness stays zero on every side until
 * they are set. Each setter returns when the value equals the old one and otherwise raises a
 * change notification.
 */
using System.Windows;
using System.Windows.Media;
using Blacklight.Controls.Base;
using Blacklight.Controls.Calendar.Views;

namespace Blacklight.Controls.Calendar.ViewModels
{
    /// <summary>
    /// View model of one weekday tile above a week: the calendar settings whose CurrentDate is the
    /// tile's day, the theme it takes its brushes from, and the brushes DayOfWeekItem picks.
    /// </summary>
    public class DaysOfWeekViewModel : ViewModelBase
    {
        #region Private Properties
        private CalendarViewModel calendarViewModel;
        private DaysOfWeekView daysOfWeekView;
        private Brush activeBackground;
        private Brush activeBorderBrush;
        private Thickness activeBorderThickness;
        #endregion

        #region Constructors
        public DaysOfWeekViewModel(CalendarViewModel vm, DaysOfWeekView daysOfWeekView)
        {
            this.calendarViewModel = vm;
            this.daysOfWeekView = daysOfWeekView;
        }
        #endregion

        #region Public Properties
        public CalendarViewModel CalendarViewModel
        {
            get { return this.calendarViewModel; }
            set
            {
                if (this.calendarViewModel == value)
                {
                    return;
                }

                this.calendarViewModel = value;
                OnPropertyChanged(() => CalendarViewModel);
            }
        }

        public DaysOfWeekView DaysOfWeekView
        {
            get { return this.daysOfWeekView; }
            set
            {
                if (this.daysOfWeekView == value)
                {
                    return;
                }

                this.daysOfWeekView = value;
                OnPropertyChanged(() => DaysOfWeekView);
            }
        }

        public Brush ActiveBackground
        {
            get { return this.activeBackground; }
            set
            {
                // Brush does not overload equality, so this check compares references: a new brush
                // of the same colour still replaces the old one and notifies.
                if (this.activeBackground == value)
                {
                    return;
                }

                this.activeBackground = value;
                OnPropertyChanged(() => ActiveBackground);
            }
        }

        public Brush ActiveBorderBrush
        {
            get { return this.activeBorderBrush; }
            set
            {
                if (this.activeBorderBrush == value)
                {
                    return;
                }

                this.activeBorderBrush = value;
                OnPropertyChanged(() => ActiveBorderBrush);
            }
        }

        public Thickness ActiveBorderThickness
        {
            get { return this.activeBorderThickness; }
            set
            {
                // Thickness compares its four sides by value, so setting a new Thickness equal to
                // the current one, such as 1 on every side again, raises nothing.
                if (this.activeBorderThickness == value)
                {
                    return;
                }

                this.activeBorderThickness = value;
                OnPropertyChanged(() => ActiveBorderThickness);
            }
        }
        #endregion
    }
}
