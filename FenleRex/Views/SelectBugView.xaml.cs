/*
 * View exported to MEF as "SelectBugView"; each import receives a separate instance, whose
 * constructor loads its XAML markup.
 */
using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("SelectBugView")]
    public partial class SelectBugView : AnimatedControl
    {
        public SelectBugView()
        {
            InitializeComponent();
        }
    }
}
