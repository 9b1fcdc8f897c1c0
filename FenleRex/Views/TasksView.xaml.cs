/*
 * Code-behind for four WPF views, each deriving from AnimatedControl and exported to MEF under a
 * string contract name equal to its class name. NonShared creation means every import or
 * resolution by that name builds a fresh instance. The constructors only load their XAML layouts.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using FenleRex.Controls;
using CommonServiceLocator;

namespace FenleRex.Views
{
    /// <summary>
    /// Interaction logic for TasksView.xaml
    /// </summary>
    [Export("TasksView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TasksView : AnimatedControl
    {
        public TasksView()
        {
            // Runs once per resolved instance, because the export is NonShared.
            InitializeComponent();
        }
    }
    /// <summary>
    /// Interaction logic for SelectTaskView.xaml
    /// </summary>
    [Export("SelectTaskView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SelectTaskView : AnimatedControl
    {
        public SelectTaskView()
        {
            // Loads this view's own XAML, separate from the other views here.
            InitializeComponent();
        }
    }
    /// <summary>
    /// Interaction logic for SelectOpportunityView.xaml
    /// </summary>
    [Export("SelectOpportunityView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SelectOpportunityView : AnimatedControl
    {
        public SelectOpportunityView()
        {
            // Builds the element tree before any base-class animation code touches it.
            InitializeComponent();
        }
    }
    /// <summary>
    /// Interaction logic for SelectCaseView.xaml
    /// </summary>
    [Export("SelectCaseView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SelectCaseView : AnimatedControl
    {
        public SelectCaseView()
        {
            // Same pattern: a fresh XAML tree for each instance.
            InitializeComponent();
        }
    }
}
