using FenleRex.Controls;
using System.ComponentModel.Composition;

namespace FenleRex.Views
{
    [Export("ChangePasswordView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ChangePasswordView : AnimatedControl
    {
        /// <summary>
        /// NonShared: the user form opens it in an admin panel region and My Account in the main
        /// region, so one instance cannot serve both.
        /// </summary>
        public ChangePasswordView()
        {
            this.InitializeComponent();
        }
    }
}
