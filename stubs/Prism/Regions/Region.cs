// Stand-in for Prism 4 (Microsoft.Practices.Prism.Regions), written from the project's callers:
// only the members the FenleRex code calls. Not the original library.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegion
    {
        string Name { get; }

        IRegionManager RegionManager { get; set; }

        IEnumerable<object> ActiveViews { get; }

        IRegionNavigationService NavigationService { get; }

        /// <summary>Adds a view under a name; the first view of a region is also activated.</summary>
        void Add(object view, string viewName);

        /// <summary>The view added under that name, or null.</summary>
        object GetView(string viewName);

        /// <summary>Shows the view (already added) as the host's Content.</summary>
        void Activate(object view);
    }

    public interface IRegionNavigationService
    {
        IRegion Region { get; }

        void RequestNavigate(Uri target);
    }

    /// <summary>Implemented by a view, or by its DataContext, to take part in navigation.</summary>
    public interface INavigationAware
    {
        /// <summary>True when this existing view should be reused for the navigation.</summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri)
        {
            NavigationService = navigationService;
            var text = uri.OriginalString;
            var at = text.IndexOf('?');
            Parameters = new UriQuery(at < 0 ? null : text.Substring(at + 1));
        }

        public IRegionNavigationService NavigationService { get; private set; }

        /// <summary>The query of the target (url-decoded); a missing key gives null.</summary>
        public UriQuery Parameters { get; private set; }
    }

    public static class RegionManagerExtensions
    {
        public static void RequestNavigate(this IRegionManager regionManager, string regionName, string source)
        {
            RequestNavigate(regionManager, regionName, new Uri(source, UriKind.RelativeOrAbsolute));
        }

        /// <summary>Navigates the named region; a region that does not exist is left alone.</summary>
        public static void RequestNavigate(this IRegionManager regionManager, string regionName, Uri source)
        {
            if (regionManager.Regions.ContainsRegionWithName(regionName))
            {
                regionManager.Regions[regionName].NavigationService.RequestNavigate(source);
            }
        }
    }

    /// <summary>
    /// A single-active region over a ContentControl host: the active view is the host's Content.
    /// Navigation to "ViewName?k=v" reuses a view of the region added under that name or of that
    /// type whose INavigationAware (view first, then its DataContext) accepts the target, else gets
    /// a new one from the service locator by its MEF export name; then it calls OnNavigatedFrom on
    /// the view being left, activates the target and calls OnNavigatedTo on it and its DataContext.
    /// As in Prism, a failed navigation does not throw; it is written to the trace.
    /// </summary>
    public class Region : IRegion, IRegionNavigationService
    {
        private readonly ContentControl host;
        private readonly List<KeyValuePair<string, object>> views = new List<KeyValuePair<string, object>>();
        private object activeView;

        public Region(string name, ContentControl host)
        {
            Name = name;
            this.host = host;
        }

        public string Name { get; private set; }

        public IRegionManager RegionManager { get; set; }

        public IEnumerable<object> ActiveViews
        {
            get { return activeView == null ? new object[0] : new[] { activeView }; }
        }

        public IRegionNavigationService NavigationService
        {
            get { return this; }
        }

        IRegion IRegionNavigationService.Region
        {
            get { return this; }
        }

        public void Add(object view, string viewName)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            if (viewName != null && views.Any(v => v.Key == viewName))
            {
                throw new InvalidOperationException("The region '" + Name + "' already holds a view named '" + viewName + "'.");
            }

            views.Add(new KeyValuePair<string, object>(viewName, view));

            var element = view as DependencyObject;
            if (element != null && Microsoft.Practices.Prism.Regions.RegionManager.GetRegionManager(element) == null)
            {
                Microsoft.Practices.Prism.Regions.RegionManager.SetRegionManager(element, RegionManager);
            }

            if (activeView == null)
            {
                Activate(view);
            }
        }

        public object GetView(string viewName)
        {
            return views.Where(v => v.Key == viewName).Select(v => v.Value).FirstOrDefault();
        }

        public void Activate(object view)
        {
            if (!views.Any(v => v.Value == view))
            {
                throw new ArgumentException("The view is not in the region '" + Name + "'.", "view");
            }

            activeView = view;
            host.Content = view;
        }

        public void RequestNavigate(Uri target)
        {
            try
            {
                Navigate(target);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Navigation of region '{0}' to '{1}' failed: {2}", Name, target, ex);
            }
        }

        private void Navigate(Uri target)
        {
            var context = new NavigationContext(this, target);
            var text = target.OriginalString;
            var at = text.IndexOf('?');
            var viewName = at < 0 ? text : text.Substring(0, at);

            var view = views
                .Where(v => v.Key == viewName || v.Value.GetType().Name == viewName || v.Value.GetType().FullName == viewName)
                .Select(v => v.Value)
                .FirstOrDefault(v => IsNavigationTarget(v, context));

            if (view == null)
            {
                view = ServiceLocator.Current.GetInstance<object>(viewName);
                if (!views.Any(v => v.Value == view))
                {
                    Add(view, views.Any(v => v.Key == viewName) ? null : viewName);
                }
            }

            var leaving = activeView;
            if (leaving != null && leaving != view)
            {
                Notify(leaving, a => a.OnNavigatedFrom(context));
            }

            Activate(view);
            Notify(view, a => a.OnNavigatedTo(context));
        }

        private static bool IsNavigationTarget(object view, NavigationContext context)
        {
            var aware = view as INavigationAware ?? DataContextOf(view) as INavigationAware;
            return aware == null || aware.IsNavigationTarget(context);
        }

        private static void Notify(object view, Action<INavigationAware> call)
        {
            var aware = view as INavigationAware;
            if (aware != null)
            {
                call(aware);
            }

            var dataContext = DataContextOf(view);
            aware = dataContext as INavigationAware;
            if (aware != null && dataContext != view)
            {
                call(aware);
            }
        }

        private static object DataContextOf(object view)
        {
            var element = view as FrameworkElement;
            return element == null ? null : element.DataContext;
        }
    }
}
