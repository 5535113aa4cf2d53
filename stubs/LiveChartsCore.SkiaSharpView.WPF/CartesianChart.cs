// Stand-in for the WPF chart control of LiveChartsCore.SkiaSharpView.WPF (the NuGet package of that
// name is not served here). It holds the series and axes that the views bind and converts between
// pixels and data over the axes' limits; it draws only a transparent background, so that mouse
// clicks on it are hit-tested.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel.Sketches;

namespace LiveChartsCore.SkiaSharpView.WPF
{
    public class CartesianChart : FrameworkElement
    {
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register(nameof(Series), typeof(IEnumerable<ISeries>), typeof(CartesianChart));
        public static readonly DependencyProperty XAxesProperty =
            DependencyProperty.Register(nameof(XAxes), typeof(IEnumerable<ICartesianAxis>), typeof(CartesianChart));
        public static readonly DependencyProperty YAxesProperty =
            DependencyProperty.Register(nameof(YAxes), typeof(IEnumerable<ICartesianAxis>), typeof(CartesianChart));

        public IEnumerable<ISeries> Series
        {
            get => (IEnumerable<ISeries>)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        public IEnumerable<ICartesianAxis> XAxes
        {
            get => (IEnumerable<ICartesianAxis>)GetValue(XAxesProperty);
            set => SetValue(XAxesProperty, value);
        }

        public IEnumerable<ICartesianAxis> YAxes
        {
            get => (IEnumerable<ICartesianAxis>)GetValue(YAxesProperty);
            set => SetValue(YAxesProperty, value);
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
        }

        /// <summary>The chart's core; Update() asks for a redraw, which here is a new layout pass.</summary>
        public ChartCore CoreChart => new ChartCore(this);

        public LvcPointD ScalePixelsToData(LvcPointD point)
        {
            var (xMin, xMax) = Limits(XAxes);
            var (yMin, yMax) = Limits(YAxes);
            return new LvcPointD(
                xMin + point.X / Span(ActualWidth) * (xMax - xMin),
                yMax - point.Y / Span(ActualHeight) * (yMax - yMin));
        }

        public LvcPointD ScaleDataToPixels(LvcPointD point)
        {
            var (xMin, xMax) = Limits(XAxes);
            var (yMin, yMax) = Limits(YAxes);
            return new LvcPointD(
                (point.X - xMin) / Span(xMax - xMin) * ActualWidth,
                (yMax - point.Y) / Span(yMax - yMin) * ActualHeight);
        }

        private static (double min, double max) Limits(IEnumerable<ICartesianAxis> axes)
        {
            var axis = axes?.FirstOrDefault();
            return (axis?.MinLimit ?? 0, axis?.MaxLimit ?? 1);
        }

        private static double Span(double value) => value == 0 ? 1 : value;

        public class ChartCore
        {
            private readonly CartesianChart _chart;

            public ChartCore(CartesianChart chart) => _chart = chart;

            public void Update() => _chart.InvalidateVisual();
        }
    }
}
