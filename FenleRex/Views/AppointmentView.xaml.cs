/*
 * Code-behind for a view that MEF exports under the contract name "AppointmentView"; the
 * constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Commands;
using FenleRex.Controls;
using System.ComponentModel.Composition;

namespace FenleRex.Views
{
    [Export("AppointmentView")]
    public partial class AppointmentView : AnimatedControl
    {
        public AppointmentView()
        {
            // Builds the XAML-defined content; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
