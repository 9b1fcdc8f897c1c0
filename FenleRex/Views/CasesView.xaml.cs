/*
 * View exported to MEF under the contract name "CasesView"; NonShared policy gives each import its
 * own new instance.
 */
using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("CasesView")]
    public partial class CasesView : AnimatedControl
    {
        public CasesView()
        {
            InitializeComponent();
        }
    }
}
