/*
 * MEF exports this AnimatedControl view under the contract name "BugView", creating a separate
 * instance for every import.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [Export("BugView"), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BugView : AnimatedControl
    {
        public BugView()
        {
            this.InitializeComponent();
        }
    }
}
