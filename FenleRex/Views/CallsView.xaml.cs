/*
 * Code-behind for a view that MEF exports under the contract name "CallsView"; each request
 * creates a new instance, which loads its XAML on construction.
 */
using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    /// <summary>
    /// Interaction logic for CallsView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("CallsView")]
    public partial class CallsView : AnimatedControl
    {
        public CallsView()
        {
            InitializeComponent();
        }
    }
}
