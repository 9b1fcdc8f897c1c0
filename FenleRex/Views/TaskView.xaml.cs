/*
 * Code-behind for a view exported to MEF as TaskView, with a separate instance created for each
 * import.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FenleRex.Controls;

namespace FenleRex.Views
{
    [Export("TaskView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TaskView : AnimatedControl
    {
        public TaskView()
        {
            // Loads the paired XAML markup.
            InitializeComponent();
        }
    }
}
