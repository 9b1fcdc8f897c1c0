// Stand-in for Blacklight.Controls.Wpf.DragDockPanelHost (Blacklight is served by no registry): an
// ItemsControl that lays its DragDockPanels out in an even grid (as many columns as rows, or one more).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Blacklight.Controls.Wpf
{
    public class DragDockPanelHost : ItemsControl
    {
        static DragDockPanelHost()
        {
            ItemsPanelTemplate grid = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(UniformGrid)));
            grid.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(DragDockPanelHost), new FrameworkPropertyMetadata(grid));
        }
    }
}
