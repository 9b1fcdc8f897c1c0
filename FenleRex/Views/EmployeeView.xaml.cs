/*
 * Exports the employee screen under the MEF contract name "EmployeeView", without the NonShared
 * creation policy its sibling views declare.
 */
using FenleRex.Controls;
using System.ComponentModel.Composition;

namespace FenleRex.Views
{
    /// <summary>
    /// Interaction logic for EmployeeView.xaml
    /// </summary>
    [Export("EmployeeView")]
    public partial class EmployeeView : AnimatedControl
    {
        public EmployeeView()
        {
            this.InitializeComponent();
        }
    }
}
