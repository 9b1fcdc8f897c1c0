/*
 * Code-behind for the registration user control. It is exported to MEF under the string contract
 * "RegistrationView", so imports must use that exact name.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace FenleRex.Views
{
    /// <summary>
    /// Interaction logic for RegistrationView.xaml
    /// </summary>
    [Export("RegistrationView")]
    public partial class RegistrationView : UserControl
    {
        public RegistrationView()
        {
            InitializeComponent();
        }

    }
}
