using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using FenleRex.Controls;


namespace FenleRex.Views
{
    [Export("CurrenciesView"), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CurrenciesView : AnimatedControl
    {
        /// <summary>
        /// Exported as "CurrenciesView" and NonShared; each import gets its own instance.
        /// </summary>
        public CurrenciesView()
        {
            this.InitializeComponent();            
        }
    }
}
