/*
 * Exports this XAML view to MEF under the contract name "CurrencyView".
 */
using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views {
    [Export("CurrencyView")]
    public partial class CurrencyView : AnimatedControl {
        public CurrencyView() {
            // Loads the paired XAML markup; without it the view is empty.
            InitializeComponent();
        }
    }
}
