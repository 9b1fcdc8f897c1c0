/*
 * Exports the error view to MEF as "ErrorView", leaving sharing to MEF's default Any creation
 * policy.
 */
namespace FenleRex.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using FenleRex.Controls;
    using System.ComponentModel.Composition;

    [Export("ErrorView")]

    public partial class ErrorView : AnimatedControl
    {
        public ErrorView()
        {
            InitializeComponent();
        }
    }
}
