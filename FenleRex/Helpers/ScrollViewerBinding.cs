/*
 * Lets XAML bind a ScrollViewer's vertical and horizontal scroll positions through two attached
 * double properties that follow scrolling both ways. When either property changes on a
 * ScrollViewer, the viewer is scrolled at once if its ScrollBar is already cached in a private
 * attached property. Until then, a LayoutUpdated handler is hooked so the template's bars can be
 * searched for after layout. Once found, a bar is cached, the viewer is scrolled to the stored
 * offset, and the bar's ValueChanged writes user scrolling back into the attached property.
 * FindAllDescendantsOfType walks the visual tree to locate the bars.
 */
namespace FenleRex.Helpers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    public static class ScrollViewerBinding
    {
        /// <summary>
        /// Set and bound on a ScrollViewer; on any other element the change callback ignores the
        /// value. The default 0.0 is what gets applied when a bar is found before any value has
        /// been set.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached(
                "VerticalOffset",
                typeof(double),
                typeof(ScrollViewerBinding),
                new PropertyMetadata(0.0, OnVerticalOffsetPropertyChanged));

        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.RegisterAttached(
                "HorizontalOffset",
                typeof(double),
                typeof(ScrollViewerBinding),
                new PropertyMetadata(0.0, OnHorizontalOffsetPropertyChanged));

        /// <summary>
        /// Per-viewer cache of the vertical bar. While it is null, offset changes are deferred
        /// rather than applied, and only GetScrollBarsForScrollViewer fills it.
        /// </summary>
        private static readonly DependencyProperty VerticalScrollBarProperty =
            DependencyProperty.RegisterAttached(
                "VerticalScrollBar",
                typeof(ScrollBar),
                typeof(ScrollViewerBinding),
                new PropertyMetadata(null));

        private static readonly DependencyProperty HorizontalScrollBarProperty =
            DependencyProperty.RegisterAttached(
                "HorizontalScrollBar",
                typeof(ScrollBar),
                typeof(ScrollViewerBinding),
                new PropertyMetadata(null));

        public static double GetVerticalOffset(DependencyObject depObj)
        {
            return (double)depObj.GetValue(VerticalOffsetProperty);
        }

        public static void SetVerticalOffset(DependencyObject depObj, double value)
        {
            depObj.SetValue(VerticalOffsetProperty, value);
        }

        public static double GetHorizontalOffset(DependencyObject depObj)
        {
            return (double)depObj.GetValue(HorizontalOffsetProperty);
        }

        public static void SetHorizontalOffset(DependencyObject depObj, double value)
        {
            depObj.SetValue(HorizontalOffsetProperty, value);
        }

        /// <summary>
        /// Before a bar is cached, the new value is not applied here; each such change adds a
        /// LayoutUpdated handler that retries the search, and the stored value is applied when the
        /// bar turns up. After caching, the handler's check makes it do nothing and later changes
        /// scroll directly.
        /// </summary>
        private static void OnVerticalOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sv = d as ScrollViewer;
            if (sv != null)
            {
                if (sv.GetValue(VerticalScrollBarProperty) == null)
                {
                    sv.LayoutUpdated += (s, ev) =>
                    {
                        if (sv.GetValue(VerticalScrollBarProperty) == null)
                        {
                            GetScrollBarsForScrollViewer(sv);
                        }
                    };
                }
                else
                {
                    // Also reached when the bar's ValueChanged handler writes the offset back into
                    // the attached property.
                    sv.ScrollToVerticalOffset((double)e.NewValue);
                }
            }
        }

        /// <summary>
        /// Same deferral and direct scrolling as the vertical callback, using the horizontal offset
        /// and cache.
        /// </summary>
        private static void OnHorizontalOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sv = d as ScrollViewer;
            if (sv != null)
            {
                if (sv.GetValue(HorizontalScrollBarProperty) == null)
                {
                    sv.LayoutUpdated += (s, ev) =>
                    {
                        if (sv.GetValue(HorizontalScrollBarProperty) == null)
                        {
                            GetScrollBarsForScrollViewer(sv);
                        }
                    };
                }
                else
                {
                    sv.ScrollToHorizontalOffset((double)e.NewValue);
                }
            }
        }

        /// <summary>
        /// Searches for both orientations whichever property triggered it, so one search can cache
        /// both bars. For each bar found, the offset stored so far is applied (a bound value of 120
        /// set before layout is scrolled to now), and later bar movement is copied into the
        /// attached property.
        /// </summary>
        private static void GetScrollBarsForScrollViewer(ScrollViewer scrollViewer)
        {
            var scrollBar = GetScrollBar(scrollViewer, Orientation.Vertical);
            if (scrollBar != null)
            {
                scrollViewer.SetValue(VerticalScrollBarProperty, scrollBar);
                scrollViewer.ScrollToVerticalOffset(GetVerticalOffset(scrollViewer));
                scrollBar.ValueChanged += (s, e) => { SetVerticalOffset(scrollViewer, e.NewValue); };
            }

            scrollBar = GetScrollBar(scrollViewer, Orientation.Horizontal);
            if (scrollBar != null)
            {
                scrollViewer.SetValue(HorizontalScrollBarProperty, scrollBar);
                scrollViewer.ScrollToHorizontalOffset(GetHorizontalOffset(scrollViewer));
                scrollBar.ValueChanged += (s, e) => { scrollViewer.SetValue(HorizontalOffsetProperty, e.NewValue); };
            }
        }

        private static ScrollBar GetScrollBar(FrameworkElement fe, Orientation orientation)
        {
            // Returns null when no bar of this orientation is found, which leaves the cache empty.
            // When more than one is found, for example when the content holds a nested
            // ScrollViewer, the bar from the viewer's own template is preferred.
            var bars = fe.FindAllDescendantsOfType<ScrollBar>().Where(s => s.Orientation == orientation).ToList();
            return bars.FirstOrDefault(s => s.TemplatedParent == fe) ?? bars.FirstOrDefault();
        }

        /// <summary>
        /// Depth-first over the visual tree, returning matches in child order; an element with no
        /// children yields an empty list. With limitDepthToType true a match's own children are not
        /// searched, so a ScrollBar's inner parts are skipped. Only FrameworkElement children that
        /// have children of their own are descended into.
        /// </summary>
        public static List<T> FindAllDescendantsOfType<T>(this FrameworkElement fe, bool limitDepthToType = true) where T : class
        {
            var results = new List<T>();
            var count = VisualTreeHelper.GetChildrenCount(fe);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(fe, i);
                var item = child as T;
                if (item != null)
                {
                    results.Add(item);
                    if (limitDepthToType)
                    {
                        continue;
                    }
                }

                var feChild = child as FrameworkElement;
                if (feChild != null && VisualTreeHelper.GetChildrenCount(feChild) > 0)
                {
                    results.AddRange(FindAllDescendantsOfType<T>(feChild));
                }
            }
            return results;
        }
    }
}
