/*
 * Code-behind exported to MEF as OpportunitiesView; the NonShared policy means each request gets
 * its own control rather than a cached one.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FenleRex.Controls;



namespace FenleRex.Views
{
    [Export("OpportunitiesView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OpportunitiesView : AnimatedControl
    {
        public OpportunitiesView()
        {
            InitializeComponent();
        }
    }
}
