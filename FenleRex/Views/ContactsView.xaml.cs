using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    /// <summary>
    /// Contacts list. NonShared: the list can stand in a home dashlet and in the main region at once.
    /// </summary>
    [Export("ContactsView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ContactsView : AnimatedControl
    {
        public ContactsView()
        {
            InitializeComponent();
        }
    }
}
