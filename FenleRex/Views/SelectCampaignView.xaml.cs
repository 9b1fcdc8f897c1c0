/*
 * Code-behind for the view exported under the "SelectCampaignView" contract; NonShared creation
 * means MEF builds a new instance for each import.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("SelectCampaignView")]
    public partial class SelectCampaignView : AnimatedControl
    {
        public SelectCampaignView()
        {
            this.InitializeComponent();
        }
    }
}
