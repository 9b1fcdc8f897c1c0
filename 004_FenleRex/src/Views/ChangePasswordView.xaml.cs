using FenleRex.Controls;
using System.ComponentModel.Composition;

namespace FenleRex.Views
{
    [Export("ChangePasswordView")]
    public partial class ChangePasswordView : AnimatedControl
    {
        /// <summary>
        /// No creation policy is set, so MEF may share one instance.
        /// </summary>
        public ChangePasswordView()
        {
            this.InitializeComponent();
        }
    }
}
