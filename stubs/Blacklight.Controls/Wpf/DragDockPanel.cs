// Stand-in for Blacklight.Controls.Wpf.DragDockPanel (Blacklight is served by no registry): a panel with
// a header bar and content, shown by a DragDockPanelHost. Its default template is in Themes/Generic.xaml.
using System.Windows;
using System.Windows.Controls;

namespace Blacklight.Controls.Wpf
{
    public class DragDockPanel : HeaderedContentControl
    {
        static DragDockPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DragDockPanel), new FrameworkPropertyMetadata(typeof(DragDockPanel)));
        }
    }
}
