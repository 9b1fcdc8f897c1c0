/*
 * Code-behind exported to MEF as "EmployeesView" with no creation policy, so MEF's default Any
 * policy lets the container share one instance.
 */
using System.ComponentModel.Composition;
using FenleRex.Controls;

namespace FenleRex.Views
{
    /// <summary>
    /// Interaction logic for EmployeesView.xaml
    /// </summary>
    [Export("EmployeesView")]
    public partial class EmployeesView : AnimatedControl
    {
        public EmployeesView()
        {
            InitializeComponent();
        }
    }
}
