/*
 * Exported to MEF as "SelectUserView"; the NonShared policy creates a new instance for each
 * import.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using FenleRex.Controls;

namespace FenleRex.Views {
    [Export("SelectUserView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SelectUserView : AnimatedControl {
        public SelectUserView() {
            // Builds the XAML-defined content before the view is used.
            InitializeComponent();
        }
    }
}
