using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    /// <summary>
    /// Accounts list. NonShared: the list can stand in a home dashlet and in the main region at
    /// once, each with its own view model.
    /// </summary>
    [Export("AccountsView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AccountsView : AnimatedControl
    {
        public AccountsView()
        {
            InitializeComponent();
        }
    }
}
