/*
 * Builds the home dashboard: each dashlet switched on in Globals.HomeDashlets becomes a
 * DragDockPanel whose content is a ContentControl registered as a Prism region, and each of those
 * regions is then navigated to its view. OnNavigatedTo drives the work, calling PopulatePanel,
 * which fills the panels collection and the list of region names, and then LoadData, which reads
 * that list. Panels are cached by region name and reused on every later rebuild. The panels
 * collection is what the view binds to through Data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using FenleRex.Helpers;
using FenleRex.Properties;
using Blacklight.Controls.Wpf;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Navigation;
using CommonServiceLocator;

namespace FenleRex.ViewModels
{
    /// <summary>
    /// ViewModel of the home view; it builds the dashboard panels and loads their regions.
    /// </summary>
    public class MainHomeViewModel : INavigationAware
    {
        #region Instance members (fields, constructors, properties)

        /// <summary>
        /// Null in design mode; every method that navigates checks for this and does nothing.
        /// </summary>
        private IRegionManager regionManager;
        /// <summary>
        /// Panels now shown, in the order of Globals.HomeDashlets; rebuilt on each PopulatePanel.
        /// </summary>
        private ObservableCollection<DragDockPanel> panels;
        /// <summary>
        /// Cache of every panel ever created, keyed by region name, so a dashlet switched off and
        /// on again gets back the same panel and region host instead of a new one.
        /// </summary>
        private Dictionary<string, DragDockPanel> controls; 
        /// <summary>
        /// Region names for the current panels, filled by PanelFactory and read by LoadData, so
        /// PopulatePanel must run first.
        /// </summary>
        private List<string> regionNames; 

        /// <summary>
        /// Initializes new instance of MainHomeViewModel
        /// </summary>
        public MainHomeViewModel()
        {
            AddRemoveCommand = new DelegateCommand(ClickAddRemove);
            
            if (!AppHelper.IsInDesignMode)
            {
                regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            }

            panels = new ObservableCollection<DragDockPanel>();
            controls = new Dictionary<string, DragDockPanel>();
            regionNames = new List<string>();

            TrackerHelper.UpdateTracker(AppStrings.Home, AppStrings.index);
        }

        #endregion

        #region public properties

        public ICommand AddRemoveCommand { get; private set; }

        /// <summary>
        /// Exposed as IEnumerable, but the ObservableCollection beneath still raises change events,
        /// so the bound view follows each Clear and Add made by PopulatePanel.
        /// </summary>
        public IEnumerable Data
        {
            get { return panels; }
        }

        public NavigationService NavigationSvc { get; set; }

        #endregion

        #region command execution logic

        private void ClickAddRemove()
        {
            if (regionManager == null)
            {
                return;
            }
            // Opens DashletView in the MainContent region, the same region MainWindowViewModel
            // navigates in.
            regionManager.RequestNavigate("MainContent", "DashletView");
        }

        #endregion

        /// <summary>
        /// Rebuilds panels from scratch. For example, with HomeDashlets holding MyCalls true,
        /// MyTasks false and MyLeads true, panels ends as the calls and leads panels and
        /// regionNames as CallsView and LeadsView.
        /// </summary>
        internal void PopulatePanel()
        {
            // Both lists are cleared, but the controls cache is kept, so panels come back from it
            // rather than being created again.
            panels.Clear();
            regionNames.Clear();
            var home = Globals.HomeDashlets;
            foreach (var item in home)
            {
                // Only entries set to true get a panel; false entries are skipped.
                if (item.Value)
                {
                    // A key with no case in PanelFactory returns null and is left out, and no
                    // region name is recorded for it.
                    var dragDockPanel = PanelFactory(item.Key);
                    if (dragDockPanel != null)
                    {
                        panels.Add(dragDockPanel);
                    }
                }
            }
        }

        /// <summary>
        /// Shared look for every dashlet panel: light gray background and a 15 unit margin.
        /// </summary>
        private DragDockPanel CreateDragDockPanel()
        {
            return new DragDockPanel
            {
                Background = new SolidColorBrush(Colors.LightGray),
                Margin = new System.Windows.Thickness(15)
            };
        }

        /// <summary>
        /// Maps a dashlet key to its panel; every case follows one pattern, differing only in the
        /// region name and the header string. The region name is also the view name that LoadData
        /// later navigates to.
        /// </summary>
        private DragDockPanel PanelFactory(string name)
        {
            DragDockPanel dragDockPanel = null;
            ContentControl contentControl;
            string regionName;

            switch (name)
            {
                case "MyCalendar":
                    regionName = "SimpleCalendarView";
                    // A cached panel still carries its ContentControl and region registration, so
                    // nothing is set up again.
                    if (controls.ContainsKey(regionName))
                    {
                        dragDockPanel = controls[regionName];
                    }
                    else
                    {
                        dragDockPanel = CreateDragDockPanel();
                        contentControl = new ContentControl();
                        // Attaching the region manager and name to the ContentControl turns it
                        // into a Prism region host with that name, which RequestNavigate in
                        // LoadData can then target.
                        RegionManager.SetRegionManager(contentControl, regionManager);
                        RegionManager.SetRegionName(contentControl, regionName);
                        dragDockPanel.Header = AppStrings.MyCalendar;
                        dragDockPanel.Content = contentControl;
                        // Cached before returning so the next PopulatePanel reuses this panel.
                        controls[regionName] = dragDockPanel;
                    }
                    // Recorded whether the panel was cached or newly made, so regionNames always
                    // matches panels one to one.
                    regionNames.Add(regionName);
                    break;

                case "MyAccounts":
                    regionName = "AccountsView";
                    if (controls.ContainsKey(regionName))
                    {
                        dragDockPanel = controls[regionName];
                    }
                    else
                    {
                        dragDockPanel = CreateDragDockPanel();
                        contentControl = new ContentControl();
                        RegionManager.SetRegionManager(contentControl, regionManager);
                        RegionManager.SetRegionName(contentControl, regionName);
                        dragDockPanel.Header = AppStrings.MyAccounts;
                        dragDockPanel.Content = contentControl;
                        controls[regionName] = dragDockPanel;
                    }
                    regionNames.Add(regionName);
                    break;

                case "MyCalls":
                    regionName = "CallsView";
                    if (controls.ContainsKey(regionName))
                    {
                        dragDockPanel = controls[regionName];
                    }
                    else
                    {
                        dragDockPanel = CreateDragDockPanel();
                        contentControl = new ContentControl();
                        RegionManager.SetRegionManager(contentControl, regionManager);
                        RegionManager.SetRegionName(contentControl, regionName);
                        dragDockPanel.Header = AppStrings.MyCalls;
                        dragDockPanel.Content = contentControl;
                        controls[regionName] = dragDockPanel;
                    }
                    regionNames.Add(regionName);
                    break;

                case "MyContacts":
                    regionName = "ContactsView";
                    if (controls.ContainsKey(regionName))
                    {
                        dragDockPanel = controls[regionName];
                    }
                    else
                    {
                        dragDockPanel = CreateDragDockPanel();
                        contentControl = new ContentControl();
                        RegionManager.SetRegionManager(contentControl, regionManager);
                        RegionManager.SetRegionName(contentControl, regionName);
                        dragDockPanel.Header = AppStrings.MyContacts;
                        dragDockPanel.Content = contentControl;
                        controls[regionName] = dragDockPanel;
                    }
                    regionNames.Add(regionName);
                    break;

                case "MyMeetings":
                    regionName = "MeetingsView";
                    if (controls.ContainsKey(regionName))
                    {
                        dragDockPanel = controls[regionName];
                    }
                    else
                    {
                        dragDockPanel = CreateDragDockPanel();
                        contentControl = new ContentControl();
                        RegionManager.SetRegionManager(contentControl, regionManager);
                        RegionManager.SetRegionName(contentControl, regionName);
                        dragDockPanel.Header = AppStrings.MyMeetings;
                        dragDockPanel.Content = contentControl;
                        controls[regionName] = dragDockPanel;
                    }
                    regionNames.Add(regionName);
                    break;

                case "MyTasks":
                    regionName = "TasksView";
                    if (controls.ContainsKey(regionName))
                    {
                        dragDockPanel = controls[regionName];
                    }
                    else
                    {
                        dragDockPanel = CreateDragDockPanel();
                        contentControl = new ContentControl();
                        RegionManager.SetRegionManager(contentControl, regionManager);
                        RegionManager.SetRegionName(contentControl, regionName);
                        dragDockPanel.Header = AppStrings.MyTasks;
                        dragDockPanel.Content = contentControl;
                        controls[regionName] = dragDockPanel;
                    }
                    regionNames.Add(regionName);
                    break;

                case "MyOpportunities":
                    regionName = "OpportunitiesView";
                    if (controls.ContainsKey(regionName))
                    {
                        dragDockPanel = controls[regionName];
                    }
                    else
                    {
                        dragDockPanel = CreateDragDockPanel();
                        contentControl = new ContentControl();
                        RegionManager.SetRegionManager(contentControl, regionManager);
                        RegionManager.SetRegionName(contentControl, regionName);
                        dragDockPanel.Header = AppStrings.MyOpportunities;
                        dragDockPanel.Content = contentControl;
                        controls[regionName] = dragDockPanel;
                    }
                    regionNames.Add(regionName);
                    break;

                case "MyBugs":
                    regionName = "BugsView";
                    if (controls.ContainsKey(regionName))
                    {
                        dragDockPanel = controls[regionName];
                    }
                    else
                    {
                        dragDockPanel = CreateDragDockPanel();
                        contentControl = new ContentControl();
                        RegionManager.SetRegionManager(contentControl, regionManager);
                        RegionManager.SetRegionName(contentControl, regionName);
                        dragDockPanel.Header = AppStrings.MyBugs;
                        dragDockPanel.Content = contentControl;
                        controls[regionName] = dragDockPanel;
                    }
                    regionNames.Add(regionName);
                    break;

                case "MyLeads":
                    regionName = "LeadsView";
                    if (controls.ContainsKey(regionName))
                    {
                        dragDockPanel = controls[regionName];
                    }
                    else
                    {
                        dragDockPanel = CreateDragDockPanel();
                        contentControl = new ContentControl();
                        RegionManager.SetRegionManager(contentControl, regionManager);
                        RegionManager.SetRegionName(contentControl, regionName);
                        dragDockPanel.Header = AppStrings.MyLeads;
                        dragDockPanel.Content = contentControl;
                        controls[regionName] = dragDockPanel;
                    }
                    regionNames.Add(regionName);
                    break;

                case "MyCases":
                    regionName = "CasesView";
                    if (controls.ContainsKey(regionName))
                    {
                        dragDockPanel = controls[regionName];
                    }
                    else
                    {
                        dragDockPanel = CreateDragDockPanel();
                        contentControl = new ContentControl();
                        RegionManager.SetRegionManager(contentControl, regionManager);
                        RegionManager.SetRegionName(contentControl, regionName);
                        dragDockPanel.Header = AppStrings.MyCases;
                        dragDockPanel.Content = contentControl;
                        controls[regionName] = dragDockPanel;
                    }
                    regionNames.Add(regionName);
                    break;

                case "MyCampaigns":
                    regionName = "CampaignsView";
                    if (controls.ContainsKey(regionName))
                    {
                        dragDockPanel = controls[regionName];
                    }
                    else
                    {
                        dragDockPanel = CreateDragDockPanel();
                        contentControl = new ContentControl();
                        RegionManager.SetRegionManager(contentControl, regionManager);
                        RegionManager.SetRegionName(contentControl, regionName);
                        dragDockPanel.Header = AppStrings.MyCampaigns;
                        dragDockPanel.Content = contentControl;
                        controls[regionName] = dragDockPanel;
                    }
                    regionNames.Add(regionName);
                    break;
            }

            // Null when the key matched no case.
            return dragDockPanel;
        }

        /// <summary>
        /// Loads each dashlet's view into its own region, passing OnlyMyItems=1 in the query
        /// string.
        /// </summary>
        private void LoadData()
        {
            if (regionManager == null)
            {
                return;
            }

            foreach (var item in regionNames)
            {
                // Region and view share a name, so CallsView yields a request for
                // CallsView?OnlyMyItems=1 into the region CallsView.
                regionManager.RequestNavigate(item, item + "?OnlyMyItems=1");
            }
        }

        /// <summary>
        /// Returning true lets Prism reuse this existing instance for every navigation to it, so
        /// the controls cache lives on across visits.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Skips the rebuild when the reload parameter equals 0, or when the parameter named by
        /// AppStrings.OnlyMyItems1 equals 1; any other case, including missing parameters, rebuilds
        /// and reloads.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var data = navigationContext.Parameters[AppStrings.reload];
            if (data == "0")
            {
                return;
            }
            data = navigationContext.Parameters[AppStrings.OnlyMyItems1];
            if (data == "1")
            {
                return;
            }
            // PopulatePanel must come before LoadData, since LoadData only reads the region names
            // that PopulatePanel records.
            PopulatePanel();
            LoadData();
        }

    }
}
