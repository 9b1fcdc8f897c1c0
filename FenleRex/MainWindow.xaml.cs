/*
 * A WPF user control that MEF exports under the contract name "MainWindow".
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace FenleRex
{
    [Export("MainWindow")]
    public partial class MainWindow : UserControl
    {
        public MainWindow()
        {
            // Builds the control's content from its XAML markup.
            InitializeComponent();
        }
    }
}
