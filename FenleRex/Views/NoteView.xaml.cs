/*
 * Code-behind exported to MEF as "NoteView"; the NonShared policy makes each import or lookup
 * build a separate instance.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using FenleRex.ViewModels;
using FenleRex.Controls;
using System.Windows.Controls.Primitives;

namespace FenleRex.Views
{
    /// <summary>
    /// Interaction logic for NoteView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("NoteView" )]
    public partial class NoteView : AnimatedControl
    {
        public NoteView()
        {
            // Builds the elements declared in NoteView.xaml; named XAML fields stay null until
            // this runs.
            InitializeComponent();
        }
    }
}
