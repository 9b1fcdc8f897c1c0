/*
 * Code-behind for a view that MEF exports under the contract name "SystemSettingsView"; the
 * NonShared policy gives each import its own fresh instance.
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
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("SystemSettingsView")]
    public partial class SystemSettingsView : AnimatedControl
    {
        public SystemSettingsView()
        {
            // Loads the XAML layout; leaving this out leaves the control empty.
            InitializeComponent();
        }
    }
}
