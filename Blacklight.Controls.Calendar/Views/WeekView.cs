/*
 * Builds the week styling: a DayView loaded with its own layout, then the current-date border and
 * the DayView content border taken from the "Week" resource dictionary.
 */
using System.Windows;
using System.Windows.Media;
using Blacklight.Controls.Base;
using Blacklight.Controls.Helpers;

namespace Blacklight.Controls.Calendar.Views
{
    public class WeekView
    {
        public WeekView()
        {
            LoadView();
        }

        public Brush CurrentDateBorderBrush { get; set; }
        public Thickness CurrentDateBorderThickness { get; set; }
        public DayView DayView { get; set; }

        private void LoadView()
        {
            // load the day view layout
            DayView = new DayView();
            DayView.LoadView();

            // change the current date border brush
            ResourceDictionary myResourceDictionary = FunctionExtensions.LoadResourceDictionary("Week");
            CurrentDateBorderBrush = myResourceDictionary["CurrentDateBorderBrush"] as Brush;
            CurrentDateBorderThickness = (Thickness)myResourceDictionary["CurrentDateBorderThickness"];
            // These are assigned after DayView.LoadView, so the Week values are the last ones
            // written to the DayView's content border here.
            DayView.ContentBorderThickness = (Thickness)myResourceDictionary["ContentBorderThickness"];
            DayView.ContentBorderBrush = myResourceDictionary["ContentBorderBrush"] as Brush;
        }
    }
}
