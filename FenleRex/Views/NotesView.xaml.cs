/*
 * Exports the notes screen as the MEF contract "NotesView"; being NonShared, every request creates
 * a separate instance.
 */
using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [Export("NotesView")]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class NotesView : AnimatedControl
    {
        public NotesView()
        {
            this.InitializeComponent();
        }
    }
}
