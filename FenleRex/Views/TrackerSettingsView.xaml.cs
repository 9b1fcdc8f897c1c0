/*
 * Code-behind exported to MEF as TrackerSettingsView; its constructor only loads the paired XAML,
 * and sharing is left to the importer.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [Export("TrackerSettingsView")]
    public partial class TrackerSettingsView : AnimatedControl
    {
        public TrackerSettingsView()
        {
            InitializeComponent();
        }
    }
}
