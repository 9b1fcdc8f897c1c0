/*
 * Code-behind for a WPF user control that MEF exports under the string contract name
 * "CrmCalendarView". Its constructor only builds the layout declared in XAML. With no creation
 * policy attribute, the importer decides whether instances are shared.
 */
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using CommonServiceLocator;
using FenleRex.Controls;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.Views
{
    /// <summary>
    /// Interaction logic for CrmCalendarView.xaml
    /// </summary>
    [Export("CrmCalendarView")]
    public partial class CrmCalendarView : UserControl
    {
        public CrmCalendarView()
        {
            // Loads the compiled XAML, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
