/*
 * Exported to MEF as "SelectContactView"; the NonShared policy creates a new instance for each
 * import.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using FenleRex.Controls;

namespace FenleRex.Views {
    [Export("SelectContactView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SelectContactView : AnimatedControl {
        public SelectContactView() {
            // Builds the XAML-defined content before the view is used.
            InitializeComponent();
        }
    }
}
