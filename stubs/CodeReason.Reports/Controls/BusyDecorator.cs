// Stand-in for the CodeReason.Reports library, written from its one caller (FenleRex's
// ReportViewer): only the members it uses. Not the original library.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CodeReason.Reports.Controls
{
    /// <summary>
    /// Shows its child with a running busy indicator laid over it until IsBusyIndicatorHidden is
    /// set to true.
    /// </summary>
    public class BusyDecorator : Decorator
    {
        public static readonly DependencyProperty IsBusyIndicatorHiddenProperty = DependencyProperty.Register(
            "IsBusyIndicatorHidden", typeof(bool), typeof(BusyDecorator),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure, OnIsBusyIndicatorHiddenChanged));

        private readonly ProgressBar indicator;

        public BusyDecorator()
        {
            indicator = new ProgressBar
            {
                IsIndeterminate = true,
                Width = 150,
                Height = 16,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            AddVisualChild(indicator);
            AddLogicalChild(indicator);
            UpdateIndicator();
        }

        public bool IsBusyIndicatorHidden
        {
            get { return (bool)GetValue(IsBusyIndicatorHiddenProperty); }
            set { SetValue(IsBusyIndicatorHiddenProperty, value); }
        }

        protected override int VisualChildrenCount
        {
            get { return Child == null ? 1 : 2; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return Child == null || index == 1 ? indicator : base.GetVisualChild(0);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var size = base.MeasureOverride(constraint);
            indicator.Measure(constraint);
            return size;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            base.ArrangeOverride(arrangeSize);
            indicator.Arrange(new Rect(arrangeSize));
            return arrangeSize;
        }

        private static void OnIsBusyIndicatorHiddenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BusyDecorator)d).UpdateIndicator();
        }

        private void UpdateIndicator()
        {
            indicator.Visibility = IsBusyIndicatorHidden ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
