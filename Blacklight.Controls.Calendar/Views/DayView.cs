using System.Windows;
using System.Windows.Media;
using Blacklight.Controls.Helpers;

namespace Blacklight.Controls.Calendar.Views
{
    /// <summary>
    /// Row borders of a day's time slots, read from the "Day" theme resources by LoadView; a week
    /// overrides them afterwards.
    /// </summary>
    public class DayView
    {
        public Brush ContentBorderBrush { get; set; }
        public Thickness ContentBorderThickness { get; set; }

        public void LoadView()
        {
            ResourceDictionary myResourceDictionary = FunctionExtensions.LoadResourceDictionary("Day");
            ContentBorderBrush = myResourceDictionary["ContentBorderBrush"] as Brush;
            ContentBorderThickness = (Thickness)myResourceDictionary["ContentBorderThickness"];
        }
    }
}
