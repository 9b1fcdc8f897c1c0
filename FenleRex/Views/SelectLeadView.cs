/*
 * A WPF view exported through MEF as "SelectLeadView"; NonShared gives each import its own
 * instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FenleRex.Controls;
using CommonServiceLocator;
using System.ComponentModel.Composition;


namespace FenleRex.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("SelectLeadView")]
    public partial class SelectLeadView : AnimatedControl
    {
        public SelectLeadView()
        {
            // Builds the view's content from its paired XAML.
            InitializeComponent();
        }
    }
}
