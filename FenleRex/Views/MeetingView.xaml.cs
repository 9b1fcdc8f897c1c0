/*
 * Exports the meeting screen under the MEF contract name "MeetingView" as a NonShared part, so
 * each request builds a fresh instance.
 */
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Commands;
using CommonServiceLocator;
using Microsoft.Practices.Prism.MefExtensions;

using System.Windows;


using System.ComponentModel.DataAnnotations;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [Export("MeetingView"), PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class MeetingView : AnimatedControl
    {
        public MeetingView()
        {
            // Builds the controls declared in the XAML markup.
            this.InitializeComponent();
        }
    }
}
