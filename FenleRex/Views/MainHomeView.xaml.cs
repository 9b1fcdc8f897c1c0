/*
 * Code-behind for the home user control. It is exported under the contract name "MainHomeView",
 * which imports must request.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace FenleRex.Views
{
    /// <summary>
    /// Interaction logic for MainHomeView.xaml
    /// </summary>
    [Export("MainHomeView")]
    public partial class MainHomeView : UserControl
    {
        public MainHomeView()
        {
            InitializeComponent();
        }
    }
}
