/*
 * Code-behind for the login user control. MEF exports it by type, so the container can create it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace FenleRex.Views
{
   /// <summary>
   /// Interaction logic for LoginView.xaml
   /// </summary>
  [Export]
   public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
        }     
    }
}
