using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    /// <summary>
    /// Account form (add, edit, view, delete). NonShared like the lists it opens from, so a form opened
    /// from a dashlet and one in the main region each have their own view model.
    /// </summary>
    [Export("AccountView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AccountView : AnimatedControl
    {
        public AccountView()
        {
            InitializeComponent();
        }
    }
}
