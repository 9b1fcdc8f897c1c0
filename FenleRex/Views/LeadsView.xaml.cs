using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    /// <summary>
    /// Leads list. NonShared: the list can stand in a home dashlet and in the main region at once.
    /// </summary>
    [Export("LeadsView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class LeadsView : AnimatedControl
    {
        public LeadsView()
        {
            InitializeComponent();
        }
    }
}
