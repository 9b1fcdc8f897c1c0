/*
 * Reads the days-of-week colors and border thicknesses from the "DaysOfWeek" resource dictionary
 * into six settable properties, once, when an instance is constructed.
 */
using System.Windows;
using System.Windows.Media;
using Blacklight.Controls.Base;
using Blacklight.Controls.Helpers;

namespace Blacklight.Controls.Calendar.Views
{
    public class DaysOfWeekView
    {
        public DaysOfWeekView()
        {
            LoadView();
        }

        public Brush CurrentDateBorderBrush { get; set; }
        public Brush CurrentDateBackground { get; set; }
        public Thickness CurrentDateBorderThickness { get; set; }
        public Brush ContentBackground { get; set; }
        public Brush ContentBorderBrush { get; set; }
        public Thickness ContentBorderThickness { get; set; }

        private void LoadView()
        {   
            // change the current date border brush
            ResourceDictionary myResourceDictionary = FunctionExtensions.LoadResourceDictionary("DaysOfWeek");
            // The as casts leave a brush null when its entry is not a Brush. The Thickness casts
            // throw unless the entry holds a Thickness, so the dictionary must define both
            // thickness keys.
            CurrentDateBorderBrush = myResourceDictionary["CurrentDateBorderBrush"] as Brush;
            CurrentDateBackground = myResourceDictionary["CurrentDateBackground"] as Brush;
            CurrentDateBorderThickness = (Thickness)myResourceDictionary["CurrentDateBorderThickness"];

            ContentBackground = myResourceDictionary["ContentBackground"] as Brush;
            ContentBorderBrush = myResourceDictionary["ContentBorderBrush"] as Brush;
            ContentBorderThickness = (Thickness)myResourceDictionary["ContentBorderThickness"];
        }
    }
}
