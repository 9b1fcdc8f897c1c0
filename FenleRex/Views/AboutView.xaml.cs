/*
 * Exports this view to MEF under contract name "AboutView", letting composition resolve it by
 * name.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [Export("AboutView")]
    public partial class AboutView : AnimatedControl
    {
        public AboutView()
        {
            // Loads the paired XAML markup into this control.
            InitializeComponent();
        }
    }
}
