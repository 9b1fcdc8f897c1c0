/*
 * Code-behind exported to MEF under "ReleaseView"; NonShared creation means every resolution of
 * that contract yields a new view.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using FenleRex.ViewModels;
using FenleRex.Controls;
using System.Windows.Controls.Primitives;

namespace FenleRex.Views
{
    /// <summary>
    /// Interaction logic for ReleaseView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ReleaseView")]
    public partial class ReleaseView : AnimatedControl
    {
        public ReleaseView()
        {
            // Loads ReleaseView.xaml's markup, so code that needs named elements must come after
            // this call.
            InitializeComponent();
        }
    }
}
