/*
 * Code-behind for a view that MEF exports under the contract name CaseView, creating a new
 * instance for every import.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [Export("CaseView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CaseView : AnimatedControl
    {
        public CaseView()
        {
            InitializeComponent();
        }
    }
}
