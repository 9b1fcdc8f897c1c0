/*
 * Exports the campaigns view to MEF as "CampaignsView"; the NonShared policy gives every import
 * its own new instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using FenleRex.Controls;
using System.ComponentModel.Composition;

namespace FenleRex.Views
{
    [Export("CampaignsView")]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class CampaignsView : AnimatedControl
    {
        public CampaignsView()
        {
            // Builds the element tree from the paired XAML markup.
            InitializeComponent();
        }
    }
}
