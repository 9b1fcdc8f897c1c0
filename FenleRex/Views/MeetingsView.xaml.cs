/*
 * Exports the meetings screen as the MEF contract "MeetingsView"; NonShared, so each request gets
 * a new instance.
 */
using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [Export("MeetingsView")]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class MeetingsView : AnimatedControl
    {
        public MeetingsView()
        {
            this.InitializeComponent();
        }
    }
}
