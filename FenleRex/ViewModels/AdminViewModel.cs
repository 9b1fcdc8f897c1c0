/*
 * Builds an admin dashboard of four draggable panels, each holding a Prism region, and fills those
 * regions with views on navigation. The constructor gets the region manager from the service
 * locator outside design mode and then calls PopulatePanel. PopulatePanel sets the four region
 * names and builds one panel per name through PanelFactory. The view binds to Data to show the
 * panels. NavigatedTo later calls LoadData, which uses the same four names to navigate each region
 * to its view, so PopulatePanel has to run first.
 */
using System.Collections.ObjectModel;
using Blacklight.Controls.Wpf;
using FenleRex.Base;
using FenleRex.Helpers;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using FenleRex.Properties;

namespace FenleRex.ViewModels
{
    /// <summary>
    /// Admin dashboard that hosts four dockable panels, each showing a Prism region that is filled
    /// on navigation.
    /// </summary>
    public class AdminViewModel : ViewModelBase<AdminViewModel>
    {
        /// <summary>
        /// Observable, so a view bound to Data sees each panel as it is added. Holds four panels
        /// once populated, or none in design mode.
        /// </summary>
        private readonly ObservableCollection<DragDockPanel> panels;
        /// <summary>
        /// Null in the designer; PopulatePanel and LoadData both do nothing while it is null.
        /// </summary>
        private IRegionManager regionManager;

        /// <summary>
        /// Shared prefix of the region names, for example "PanelContent" + "UsersView" gives
        /// "PanelContentUsersView".
        /// </summary>
        string contName = "PanelContent";

        public AdminViewModel()
        {
            panels = new ObservableCollection<DragDockPanel>();
            // In the designer there is no region manager, so the panels stay empty.
            if (!AppHelper.IsInDesignMode)
            {
                regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            }
            PopulatePanel();
        }

        /// <summary>
        /// Returns the collection itself rather than a copy, so later additions reach the binding.
        /// </summary>
        public IEnumerable Data
        {
            get { return panels; }
        }
        
        /// <summary>
        /// The four region names stay null until PopulatePanel sets them, and both PanelFactory and
        /// LoadData read them.
        /// </summary>
        string contName1;
        string contName2;

        string contName3;

        string contName4;
        internal void PopulatePanel()
        {
            // The count check keeps repeated calls from adding a second set of panels.
            if (regionManager != null && panels.Count == 0)
            {
                // Region names are the prefix plus the view name, so each panel has its own
                // region.
                contName1 = contName + "UsersView";
                contName2 = contName + "SystemSettingsView";
                contName3 = contName + "CurrenciesView";
                contName4 = contName + "ReleasesView";

                // The order of these calls is the display order. Each call reads a region name set
                // just above, so those assignments must come first.
                panels.Add(PanelFactory("Users"));
                panels.Add(PanelFactory("SystemSettings"));
                panels.Add(PanelFactory("Currencies"));
                panels.Add(PanelFactory("Releases"));
            }
        }

        private DragDockPanel CreateDragDockPanel()
        {
            return new DragDockPanel
            {
                Background = new SolidColorBrush(Colors.LightGray),
                Margin = new Thickness(15)
            };
        }

        /// <summary>
        /// A name that matches no case returns a plain panel with no header, content or region.
        /// </summary>
        private DragDockPanel PanelFactory(string name)
        {
            var panel = CreateDragDockPanel();
            ContentControl cont;
            switch (name)
            {
                case "Users":
                    cont = new ContentControl();
                    // The region manager and region name are attached to the new control, so
                    // navigation requests for that name reach it.
                    RegionManager.SetRegionManager(cont, regionManager);
                    RegionManager.SetRegionName(cont, contName1);
                    panel.Header = AppStrings.Users;
                    panel.Content = cont;
                    break;
                case "SystemSettings":
                    cont = new ContentControl();
                    RegionManager.SetRegionManager(cont, regionManager);
                    RegionManager.SetRegionName(cont, contName2);
                    panel.Header = AppStrings.SystemSettings;
                    panel.Content = cont;
                    break;
                case "Currencies":
                    cont = new ContentControl();
                    RegionManager.SetRegionManager(cont, regionManager);
                    RegionManager.SetRegionName(cont, contName3);
                    panel.Header = AppStrings.Currencies;
                    panel.Content = cont;
                    break;
                case "Releases":
                    cont = new ContentControl();
                    RegionManager.SetRegionManager(cont, regionManager);
                    RegionManager.SetRegionName(cont, contName4);
                    panel.Header = AppStrings.Releases;
                    panel.Content = cont;
                    break;
            }
            return panel;
        }
        
        /// <summary>
        /// Each navigation target needs its region already registered, which PopulatePanel does in
        /// the constructor.
        /// </summary>
        private void LoadData()
        {
            if (regionManager == null)
                return;

            // Each region receives the view whose name follows the prefix. For example,
            // "PanelContentUsersView" receives "UsersView".
            regionManager.RequestNavigate(contName1, "UsersView");
            regionManager.RequestNavigate(contName2, "SystemSettingsView");
            regionManager.RequestNavigate(contName3, "CurrenciesView");
            regionManager.RequestNavigate(contName4, "ReleasesView");
        }

        protected override void NavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            // A reload value of "0" skips both tracking and navigating the panels again.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
                return;

            // The tracker is updated before the panels navigate, and only when reload is not "0".
            TrackerHelper.UpdateTracker(AppStrings.Administration, AppStrings.index);
            LoadData();
        }
    }
}
