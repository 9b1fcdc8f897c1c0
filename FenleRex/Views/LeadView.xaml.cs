using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using FenleRex.Controls;

namespace FenleRex.Views {
    /// <summary>
    /// Represents a view of leads
    /// </summary>
    [Export( "LeadView" ), PartCreationPolicy( CreationPolicy.NonShared )]
    public partial class LeadView : AnimatedControl {
        /// <summary>
        /// Creates an instance of Views.LeadView
        /// </summary>
        public LeadView() {
            // Loads the XAML layout and creates the named controls; fields such as cboLeadSource
            // are null until this runs.
            this.InitializeComponent();
        }
    }
}
