using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    /// <summary>
    /// The change log of a record. Opened from list views in the main region and in home dashlet
    /// regions, so each navigation gets its own instance.
    /// </summary>
    [Export("ChangeLogView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ChangeLogView : AnimatedControl
    {
        public ChangeLogView()
        {
            InitializeComponent();
        }
    }
}
