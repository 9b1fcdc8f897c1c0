/*
 * Code-behind for a XAML view exported to MEF as "BugsView". NonShared makes the container build a
 * new instance for each request.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;
using FenleRex.Controls;
namespace FenleRex.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("BugsView")]
    public partial class BugsView : AnimatedControl
    {
        public BugsView()
        {
            // Builds the content defined in the XAML markup.
            InitializeComponent();
        }
    }
}
