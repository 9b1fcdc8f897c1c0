/*
 * View exported to MEF as "UsersView"; NonShared creation builds a fresh instance for every import
 * request.
 */
using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("UsersView")]
    public partial class UsersView : AnimatedControl
    {
        public UsersView()
        {
            InitializeComponent();
        }
    }
}
