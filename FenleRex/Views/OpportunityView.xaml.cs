using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    /// <summary>
    /// Opportunity form (add, edit, view, delete). NonShared like the lists it opens from, so a form opened
    /// from a dashlet and one in the main region each have their own view model.
    /// </summary>
    [Export("OpportunityView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OpportunityView : AnimatedControl
    {
        public OpportunityView()
        {
            InitializeComponent();
        }
    }
}
