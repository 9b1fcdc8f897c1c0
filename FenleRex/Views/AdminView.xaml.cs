/*
 * User control exported to MEF under the contract name "AdminView", which calls LoadPage each time
 * its Loaded event fires.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace FenleRex.Views
{
    [Export("AdminView")]
    public partial class AdminView : UserControl
    {
        public AdminView()
        {
            InitializeComponent();
            Loaded += (s, e) => LoadPage();
        }

        private void LoadPage()
        {
        }
    }
}
