using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    /// <summary>
    /// Account picker. NonShared: each navigation that creates it gets its own instance and view model.
    /// </summary>
    [Export("SelectAccountView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SelectAccountView : AnimatedControl
    {
        public SelectAccountView()
        {
            InitializeComponent();
        }
    }
}
