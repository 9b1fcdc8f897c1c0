using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [Export("MessageView")]
    public partial class MessageView : AnimatedControl
    {
        /// <summary>
        /// Without a creation policy, MEF may share one instance among importers.
        /// </summary>
        public MessageView()
        {
            InitializeComponent();
        }
    }
}
