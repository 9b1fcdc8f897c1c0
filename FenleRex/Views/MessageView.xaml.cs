using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [Export("MessageView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MessageView : AnimatedControl
    {
        /// <summary>
        /// Asked from forms in the main region and in home dashlet regions (and by the reminder), so
        /// each region gets its own instance.
        /// </summary>
        public MessageView()
        {
            InitializeComponent();
        }
    }
}
