/*
 * One object acts as region manager, region collection, single region and navigation service. A
 * view model that asks the service locator for IRegionManager and then navigates ends up appending
 * the target's original text to Navigated. Use has to run before the view model resolves the
 * manager. NavigateTo hands a relative URI to OnNavigatedTo, with this object as the navigation
 * service.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.Tests
{
    /// <summary>Region manager, region and navigation service in one; records each navigation.</summary>
    class FakeRegions : IRegionManager, IRegionCollection, IRegion, IRegionNavigationService
    {
        public readonly List<string> Navigated = new List<string>();
        IRegionCollection IRegionManager.Regions => this;
        public IRegion this[string regionName] => this;
        /// <summary>
        /// Only "MainContent" exists, yet any name passed to the indexer returns this same object.
        /// </summary>
        public bool ContainsRegionWithName(string regionName) => regionName == "MainContent";
        public void Add(IRegion region) { }
        public string Name => "MainContent";
        public IRegionManager RegionManager { get { return this; } set { } }
        public IEnumerable<object> ActiveViews => new object[0];
        public IRegionNavigationService NavigationService => this;
        public void Add(object view, string viewName) { }
        public object GetView(string viewName) => null;
        public void Activate(object view) { }
        public IRegion Region => this;
        /// <summary>
        /// OriginalString keeps the text still escaped as it was built; tests unescape it where
        /// needed.
        /// </summary>
        public void RequestNavigate(Uri target) { Navigated.Add(target.OriginalString); }

        /// <summary>Hands a navigation to a view model as the region would.</summary>
        public void NavigateTo(INavigationAware viewModel, string uri)
        {
            viewModel.OnNavigatedTo(new NavigationContext(this, new Uri(uri, UriKind.Relative)));
        }

        /// <summary>Makes a new instance the region manager that the service locator hands out.</summary>
        public static FakeRegions Use()
        {
            var regions = new FakeRegions();
            // Each call replaces the provider, so only the newest instance is handed out.
            ServiceLocator.SetLocatorProvider(() => new Locator(regions));
            return regions;
        }

        class Locator : ServiceLocatorImplBase
        {
            readonly FakeRegions regions;
            public Locator(FakeRegions regions) { this.regions = regions; }
            /// <summary>
            /// Only IRegionManager resolves; every other type gives null.
            /// </summary>
            protected override object DoGetInstance(Type serviceType, string key) => serviceType == typeof(IRegionManager) ? regions : null;
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new object[0];
        }
    }
}
