/*
 * Draws one month from a CalendarViewModel as a 42-cell grid of weekday names and day cells, built
 * once when the template is applied. Calendar makes a new Month for each redraw rather than
 * updating this one. Each cell gets its own copy of the settings dated to that cell, which
 * DaySelected sends to the Calendar; a click on an appointment sends it through
 * AppointmentItemUpdated.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Blacklight.Controls.Calendar.ViewModels;

namespace Blacklight.Controls.Calendar.Controls
{
    /// <summary>
    /// A month (DataContext: CalendarViewModel) as six weeks of day cells, each listing the
    /// appointments that start on it; a click on a day number opens that day, a click on an
    /// appointment opens the appointment.
    /// </summary>
    public class Month : Control
    {
        #region Private Properties
        private UniformGrid ugDaysOfWeek;
        private UniformGrid ugDays;
        #endregion

        #region Constructors
        public Month()
        {
            DefaultStyleKey = typeof(Month);
        }
        #endregion

        #region Events
        public event EventHandler AppointmentItemUpdated;
        /// <summary>
        /// Raised with a copy of the calendar settings whose CurrentDate is the chosen day.
        /// </summary>
        public event EventHandler DaySelected;
        #endregion

        #region Non-Public Methods
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ugDaysOfWeek = (UniformGrid)GetTemplateChild("ugDaysOfWeek");
            ugDays = (UniformGrid)GetTemplateChild("ugDays");

            PopulateContent();
        }

        private void PopulateContent()
        {
            // Without a CalendarViewModel the grids stay as the template left them.
            CalendarViewModel vm = DataContext as CalendarViewModel;

            if (vm == null)
            {
                return;
            }

            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            // The 42 dates start on the culture's first day of the week, on or before the 1st, so
            // a month that starts on a Wednesday with Sunday first begins three days early.
            List<DateTime> dates = CalendarDates.GetVisibleDates(CalendarMode.Month, vm.CurrentDate, format.FirstDayOfWeek);
            // Clearing first keeps a second template application from adding cells to the old
            // ones.
            ugDaysOfWeek.Children.Clear();
            ugDays.Children.Clear();

            // The first seven dates name the weekdays in display order, for example Sun to Sat
            // when Sunday comes first.
            for (int i = 0; i < 7; i++)
            {
                ugDaysOfWeek.Children.Add(new TextBlock()
                {
                    Text = format.GetAbbreviatedDayName(dates[i].DayOfWeek),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(2)
                });
            }

            foreach (DateTime date in dates)
            {
                // The copy carries this cell's date, so DaySelected can send it without changing
                // the calendar's own CurrentDate.
                CalendarViewModel dayCalendar = vm.Copy();
                dayCalendar.CurrentDate = date;

                StackPanel content = new StackPanel();
                TextBlock number = new TextBlock()
                {
                    Text = date.Day.ToString(CultureInfo.CurrentCulture),
                    FontWeight = (date.Date == DateTime.Today) ? FontWeights.Bold : FontWeights.Normal,
                    Cursor = Cursors.Hand
                };
                number.MouseLeftButtonUp += (sender, e) => Raise(DaySelected, dayCalendar);
                content.Children.Add(number);

                // Only appointments that start on this date are listed, ordered by start time; one
                // spanning several days shows on its first day only.
                foreach (AppointmentViewModel appointment in CalendarDates.GetAppointments(vm.Appointments, date))
                {
                    // The TimeSpan is added to today only so it can be formatted as a short time,
                    // such as 9:30 followed by the description.
                    TextBlock text = new TextBlock()
                    {
                        Text = DateTime.Today.Add(appointment.StartTime).ToShortTimeString() + " " + appointment.Description,
                        TextTrimming = TextTrimming.CharacterEllipsis,
                        Cursor = Cursors.Hand,
                        ToolTip = appointment.Description
                    };
                    text.MouseLeftButtonUp += (sender, e) => Raise(AppointmentItemUpdated, appointment);
                    content.Children.Add(text);
                }

                // Cells outside the current month, which lead and trail the grid, get the
                // WhiteSmoke background.
                ugDays.Children.Add(new Border()
                {
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0.5),
                    Background = (date.Month == vm.CurrentDate.Month) ? Brushes.White : Brushes.WhiteSmoke,
                    Padding = new Thickness(2),
                    Child = content
                });
            }
        }

        /// <summary>
        /// With no subscriber the click does nothing.
        /// </summary>
        private void Raise(EventHandler handler, object sender)
        {
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }
        #endregion
    }
}
