using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    /// <summary>
    /// Add or remove the home page dashlets; the home page navigates here by this name.
    /// </summary>
    [Export("DashletView")]
    public partial class DashletView : AnimatedControl
    {
        public DashletView()
        {
            InitializeComponent();
        }
    }
}
