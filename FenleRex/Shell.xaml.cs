/*
 * Code-behind for the main window. Export without a contract name lets MEF supply it by type.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using FenleRex.Helpers;

namespace FenleRex
{
    /// <summary>
    /// Interaction logic for Shell.xaml
    /// </summary>
    [Export]
    public partial class Shell : Window
    {
        public Shell()
        {
            InitializeComponent();
        }
    }
}
