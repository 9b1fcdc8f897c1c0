/*
 * Lays out one day's appointment controls over its time slot rows. MeasureOverride asks for a
 * height of slots per day times row height. ArrangeOverride first assigns each appointment, in
 * start order, a slot range and a column, then gives every column an equal share of the width. The
 * CalendarViewModel supplies the slot length and row height and must be set before layout, or
 * nothing is placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Blacklight.Controls.Calendar.ViewModels;

namespace Blacklight.Controls.Calendar.Controls
{
    /// <summary>
    /// Lays a day's appointments over its time slot rows: each from its start slot down as many
    /// rows as it covers; appointments that overlap share the width side by side.
    /// </summary>
    public class AppointmentItemsPanel : Panel
    {
        #region Public Properties
        public CalendarViewModel CalendarViewModel { get; set; }
        #endregion

        #region Non-Public Methods
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                // Children are measured without limits; their real size comes only from the Rect
                // given in ArrangeOverride.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            // Width 0 lets the parent decide the width; height covers all rows, for example 96
            // slots of 20 gives 1920.
            return new Size(0, CalendarViewModel == null ? 0 : CalendarViewModel.TimeSlotsPerDay * CalendarViewModel.DayItemHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (CalendarViewModel == null)
            {
                return finalSize;
            }

            int minutes = (int)CalendarViewModel.MinutesPerHour;
            double rowHeight = CalendarViewModel.DayItemHeight;
            // Each appointment goes into the first column whose last appointment has ended.
            List<int> columnEnds = new List<int>();
            // Each entry holds the child, its start slot, its slot count and its column.
            List<Tuple<FrameworkElement, int, int, int>> placed = new List<Tuple<FrameworkElement, int, int, int>>();

            foreach (FrameworkElement child in InternalChildren.OfType<FrameworkElement>()
                .Where(c => c.DataContext is AppointmentViewModel)
                .OrderBy(c => ((AppointmentViewModel)c.DataContext).StartTime))
            {
                AppointmentViewModel appointment = (AppointmentViewModel)child.DataContext;
                int start = appointment.GetStartSlot(minutes);
                int count = appointment.GetSlotCount(minutes);
                // A column is free once its last slot end is at or before this start. With A at
                // slots 4 to 8, B at 6 to 8 and C at 8 to 9, A takes column 0, B opens column 1,
                // and C reuses column 0.
                int column = columnEnds.FindIndex(end => end <= start);

                if (column < 0)
                {
                    column = columnEnds.Count;
                    columnEnds.Add(0);
                }

                // Stores where this appointment ends, so later appointments test against it.
                columnEnds[column] = start + count;
                placed.Add(Tuple.Create(child, start, count, column));
            }

            // The column count is the largest over the whole day, not per overlap, so every
            // appointment gets the same width; Math.Max avoids dividing by zero when there are
            // none.
            double width = finalSize.Width / Math.Max(1, columnEnds.Count);

            foreach (var item in placed)
            {
                // x is the column times its width, y is the start slot times the row height, and
                // the height covers the slot count.
                item.Item1.Arrange(new Rect(item.Item4 * width, item.Item2 * rowHeight, width, item.Item3 * rowHeight));
            }

            return finalSize;
        }
        #endregion
    }
}
