/*
 * MEF exports this control under a string contract name, with a new instance for each import.
 */
using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [Export("ContactView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ContactView : AnimatedControl
    {
        public ContactView()
        {
            // Builds the elements declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
