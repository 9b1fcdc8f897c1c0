/*
 * Code-behind for a MEF-exported view; the NonShared policy means each import of the
 * "CampaignView" contract gets its own instance rather than a shared one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using FenleRex.Controls;
using System.ComponentModel.Composition;

namespace FenleRex.Views
{
    [Export("CampaignView")]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class CampaignView : AnimatedControl
    {
        public CampaignView()
        {
            InitializeComponent();
        }
    }
}
