/*
 * Code-behind for a XAML view exported to MEF as "UserView", with no creation policy set, so MEF's
 * default sharing applies.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [Export("UserView")]
    public partial class UserView : AnimatedControl
    {
        public UserView()
        {
            InitializeComponent();
        }
    }
}
