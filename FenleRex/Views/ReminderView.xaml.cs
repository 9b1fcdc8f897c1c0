/*
 * Code-behind exported to MEF as ReminderView; with no creation policy set, the importing side
 * decides whether one instance is shared.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FenleRex.Controls;


namespace FenleRex.Views
{
    [Export("ReminderView")]
    public partial class ReminderView : AnimatedControl
    {
        public ReminderView()
        {
            InitializeComponent();
        }
    }
}
