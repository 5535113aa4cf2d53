using Killer.MVVM.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for CircularSpedometerComponent.xaml
    /// </summary>
    public partial class CircularSpedometerComponent : UserControl
    {
        /// <summary>
        /// SizeChanged is hooked because the arc is computed from ActualWidth and ActualHeight,
        /// which are 0 until layout runs and change on every resize.
        /// </summary>
        public CircularSpedometerComponent()
        {
            InitializeComponent();
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// CircleValue is read as a percentage, where 100 is a full turn. Each change redraws the
        /// arc.
        /// </summary>
        public static readonly DependencyProperty CircleValueProperty =
           DependencyProperty.Register("CircleValue", typeof(double), typeof(CircularSpedometerComponent), new PropertyMetadata(0.0, OnCircleValueChanged));

        public static readonly DependencyProperty CircleMaxProperty =
           DependencyProperty.Register("CircleMax", typeof(float), typeof(CircularSpedometerComponent), new PropertyMetadata(0f));

        public double CircleValue
        {
            get { return (double)GetValue(CircleValueProperty); }
            set
            {
                SetValue(CircleValueProperty, value);
                System.Console.WriteLine("Setting it to " + value.ToString());
            }
        }

        public float CircleMax
        {
            get { return (float)GetValue(CircleMaxProperty); }
            set
            {
                SetValue(CircleMaxProperty, value);
                System.Console.WriteLine("Setting max to " +value.ToString());
            }
        }

        public static void OnCircleValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
                if (d is CircularSpedometerComponent circularSpedometer)
            {
                circularSpedometer.UpdateSpedometer();
            }
        }

        /// <summary>
        /// Redraws the ring and its arc for the current size and value. For example, a 200x100
        /// control with a stroke of 10 gives radius 50 and an arc radius of 45. A value of 25 then
        /// ends the arc at (145, 50), a quarter turn clockwise from the top.
        /// </summary>
        private void UpdateSpedometer()
        {


            // Calculate the adjusted ellipse geometry
            double adjustment = BackgroundCircle.StrokeThickness / 2;
            double radius = Math.Min(ActualWidth, ActualHeight) / 2;
            // The stroke is centred on the path, so the arc is pulled in by half the stroke width
            // to stay inside the ellipse bounds.
            double progressRadius = radius - adjustment;

            // Set the ellipse dimensions
            BackgroundCircle.Width = radius * 2;
            BackgroundCircle.Height = radius * 2;

            // Center the ellipse in the control
            Canvas.SetLeft(BackgroundCircle, (ActualWidth - BackgroundCircle.Width) / 2);
            Canvas.SetTop(BackgroundCircle, (ActualHeight - BackgroundCircle.Height) / 2);

            // Calculate the angle based on the progress percentage
            double percent = CircleValue;
            double progress = percent / 100.0;
            // For example, 75 gives 0.75, which gives 270 degrees, measured clockwise from twelve
            // o'clock. A full turn stops at 359.999 so the start and end points stay apart.
            double angle = Math.Min(progress * 360, 359.999);

            // Convert the angle to radians
            double radians = angle * (Math.PI / 180.0);

            // Set the start point of the figure
            Point startPoint = new Point(ActualWidth / 2, ActualHeight / 2 - progressRadius);

            // Calculate the end point of the arc
            Point endPoint = new Point(
                ActualWidth / 2 + progressRadius * Math.Sin(radians),
                ActualHeight / 2 - progressRadius * Math.Cos(radians)
            );

            // Update the progress path based on the percentage
            Partial_ProgressFigure.StartPoint = startPoint;
            Partial_ProgressArc.Point = endPoint;
            Partial_ProgressArc.Size = new Size(progressRadius, progressRadius);
            // Past 180 degrees the large arc is needed. Otherwise WPF draws the shorter arc
            // between the same two points.
            Partial_ProgressArc.IsLargeArc = angle > 180;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateSpedometer();
        }
    }

    /// <summary>
    /// Maps a ProgressBar value to a sweep angle. 359.999 is used instead of 360 so a full value
    /// still leaves the start and end points apart. With range 0..100, a value of 50 gives
    /// 179.9995.
    /// </summary>
    public class ProgressToCircleAngleConverter : IMultiValueConverter
    { 

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] is the progress value
            // values[1] is the ProgressBar instance

            double progress = (double)values[0];
            // values[1] must be the ProgressBar, because its Maximum and Minimum are read
            // directly.
            ProgressBar progressBar = values[1] as ProgressBar;
            Console.Out.WriteLine("Circle Returns:" + (359.999 * ((progress - progressBar.Minimum) / (progressBar.Maximum - progressBar.Minimum))).ToString());
            return 359.999 * ((progress - progressBar.Minimum) / (progressBar.Maximum - progressBar.Minimum));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
