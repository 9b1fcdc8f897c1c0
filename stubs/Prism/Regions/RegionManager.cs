// Stand-in for Prism 4 (Microsoft.Practices.Prism.Regions), written from the project's callers:
// only the members the FenleRex code calls. Not the original library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Regions")]
[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Commands")]

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }

    public interface IRegionCollection
    {
        /// <summary>The region of that name; throws KeyNotFoundException when there is none.</summary>
        IRegion this[string regionName] { get; }

        bool ContainsRegionWithName(string regionName);

        /// <summary>Registers a region; one of the same name is replaced.</summary>
        void Add(IRegion region);
    }

    /// <summary>
    /// The region manager, and the attached properties that make a ContentControl a region host:
    /// RegionName names the region; RegionManager gives the manager. A host becomes a region when
    /// it has a name and a manager, set on itself or on an element above it in the logical or
    /// visual tree (the shell gets the manager from the bootstrapper). Hosts that cannot find a
    /// manager yet are tried again when they load and whenever Regions is read.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionHostChanged));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null, OnRegionHostChanged));

        private static readonly DependencyProperty HostedRegionProperty = DependencyProperty.RegisterAttached(
            "HostedRegion", typeof(Region), typeof(RegionManager), new PropertyMetadata(null));

        private static readonly List<WeakReference> pendingHosts = new List<WeakReference>();

        private readonly RegionCollection regions;

        public RegionManager()
        {
            regions = new RegionCollection(this);
        }

        public IRegionCollection Regions
        {
            get { return regions; }
        }

        public static string GetRegionName(DependencyObject element)
        {
            return (string)element.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject element, string regionName)
        {
            element.SetValue(RegionNameProperty, regionName);
        }

        public static IRegionManager GetRegionManager(DependencyObject element)
        {
            return (IRegionManager)element.GetValue(RegionManagerProperty);
        }

        public static void SetRegionManager(DependencyObject element, IRegionManager value)
        {
            element.SetValue(RegionManagerProperty, value);
        }

        /// <summary>Makes every waiting host whose manager can now be found a region.</summary>
        public static void UpdateRegions()
        {
            foreach (var reference in pendingHosts.ToList())
            {
                var host = reference.Target as ContentControl;
                if (host == null || TryCreateRegion(host))
                {
                    pendingHosts.Remove(reference);
                }
            }
        }

        private static void OnRegionHostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = d as ContentControl;
            if (host == null || GetRegionName(host) == null)
            {
                return;
            }

            if (!TryCreateRegion(host) && !pendingHosts.Any(r => r.Target == host))
            {
                pendingHosts.Add(new WeakReference(host));
                host.Loaded += OnHostLoaded;
            }
        }

        private static void OnHostLoaded(object sender, RoutedEventArgs e)
        {
            var host = (ContentControl)sender;
            host.Loaded -= OnHostLoaded;
            UpdateRegions();
        }

        /// <summary>True when the host's region exists (made now or before) or it has no name.</summary>
        private static bool TryCreateRegion(ContentControl host)
        {
            var name = GetRegionName(host);
            if (name == null)
            {
                return true;
            }

            var manager = FindRegionManager(host);
            if (manager == null)
            {
                return false;
            }

            var existing = (Region)host.GetValue(HostedRegionProperty);
            if (existing != null && existing.Name == name && existing.RegionManager == manager)
            {
                return true;
            }

            var region = new Region(name, host);
            host.SetValue(HostedRegionProperty, region);
            manager.Regions.Add(region);
            return true;
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            while (element != null)
            {
                var manager = GetRegionManager(element);
                if (manager != null)
                {
                    return manager;
                }

                var parent = LogicalTreeHelper.GetParent(element);
                if (parent == null && (element is Visual || element is System.Windows.Media.Media3D.Visual3D))
                {
                    parent = VisualTreeHelper.GetParent(element);
                }

                element = parent;
            }

            return null;
        }

        private class RegionCollection : IRegionCollection
        {
            private readonly RegionManager owner;
            private readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>();

            public RegionCollection(RegionManager owner)
            {
                this.owner = owner;
            }

            public IRegion this[string regionName]
            {
                get
                {
                    UpdateRegions();
                    IRegion region;
                    if (!regions.TryGetValue(regionName, out region))
                    {
                        throw new KeyNotFoundException("The region manager does not contain the region '" + regionName + "'.");
                    }

                    return region;
                }
            }

            public bool ContainsRegionWithName(string regionName)
            {
                UpdateRegions();
                return regions.ContainsKey(regionName);
            }

            public void Add(IRegion region)
            {
                regions[region.Name] = region;
                region.RegionManager = owner;
            }
        }
    }
}
