using System.Windows;
using System.Windows.Media;
using Blacklight.Controls.Helpers;

namespace Blacklight.Controls.Calendar.Views
{
    /// <summary>
    /// Colours of the calendar header, read from the "Header" theme resources when constructed.
    /// </summary>
    public class HeaderView
    {
        public HeaderView()
        {
            LoadView();
        }

        public Brush Background { get; set; }
        public Brush Foreground { get; set; }

        private void LoadView()
        {
            ResourceDictionary myResourceDictionary = FunctionExtensions.LoadResourceDictionary("Header");
            Background = myResourceDictionary["Background"] as Brush;
            Foreground = myResourceDictionary["Foreground"] as Brush;
        }
    }
}
