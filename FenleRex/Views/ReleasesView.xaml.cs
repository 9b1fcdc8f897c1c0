/*
 * Exports the releases screen as the NonShared MEF contract "ReleasesView".
 */
using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [Export("ReleasesView")]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class ReleasesView : AnimatedControl
    {
        public ReleasesView()
        {
            // Named XAML elements stay unset until this call runs.
            this.InitializeComponent();
        }
    }
}
