using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for ArcSpedometerComponent.xaml
    /// </summary>
    public partial class ArcSpedometerComponent : UserControl
    {
        /// <summary>
        /// Only ArcValue has a change callback, so a new ArcMax is drawn only after the next
        /// ArcValue change or resize.
        /// </summary>
        public static readonly DependencyProperty ArcValueProperty = DependencyProperty.Register("ArcValue",typeof(double),typeof(ArcSpedometerComponent), new PropertyMetadata(0.0,new PropertyChangedCallback(OnValueChanged)));
        
        public static readonly DependencyProperty ArcMaxProperty = DependencyProperty.Register("ArcMax", typeof(double), typeof(ArcSpedometerComponent), new PropertyMetadata(0.0));



        public double ArcValue {
            get { return (double)this.GetValue(ArcValueProperty);}
            set {    
                this.SetValue(ArcValueProperty, value);
                System.Console.WriteLine("Setting it to "+value.ToString());
            }
        }


        public double ArcMax
        {
            get { return (double)this.GetValue(ArcMaxProperty); }
            set
            {
                this.SetValue(ArcMaxProperty, value);
                System.Console.WriteLine("Setting max to " + value.ToString());
            }
        }


        public ArcSpedometerComponent()
        {
            InitializeComponent();

            // Handle the SizeChanged event to update the spedometer angles
            SizeChanged += OnSizeChanged;
        }

        // Update the spedometer angles when the ArcValue property changes
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ArcSpedometerComponent arcSpedometer = d as ArcSpedometerComponent;
            if (arcSpedometer != null)
            {
                arcSpedometer.UpdateSpedometer();
            }
        }

        // Update the spedometer angles
        public void UpdateSpedometer()
        {
            // Calculate the radius and thickness of the arcs
            double thickness = Math.Max(BackgroundArc.StrokeThickness,SpedometerArc.StrokeThickness);
            // The radius is inset by half the thickest stroke so the stroke stays inside the
            // control, e.g. 200x120 with thickness 10 gives 60 - 5 = 55.
            double radius = Math.Min(ActualWidth, ActualHeight) / 2 - thickness / 2;

            // Calculate the angle of the spedometer based on the value
            double angle = (ArcValue/ArcMax) * 180;

            // Calculate the start and end points of the arcs
            double angleInRadians = (angle-180) * Math.PI / 180.0;
            // The background arc runs between the two ends of the horizontal diameter through the
            // centre.
            Point point1 = new Point(ActualWidth / 2 - radius, ActualHeight / 2);
            Point point2 = new Point(ActualWidth / 2 + radius, ActualHeight / 2);

            // Update the arcs
            BackgroundArcPathFigure.StartPoint = point1;
            BackgroundArcSegment.Point = point2;
            BackgroundArcSegment.Size = new Size(radius, radius);
            BackgroundArcSegment.IsLargeArc = true;

            // The angle is shifted by -180 degrees before the trig, so an angle of 0 gives the left
            // end, 90 the top and 180 the right end of the background arc. ArcMax must be nonzero
            // or the angle becomes infinite or NaN.
            Point progressPoint = new Point(ActualWidth / 2 + radius * Math.Cos(angleInRadians), ActualHeight / 2 + radius * Math.Sin(angleInRadians));
            ProgressArcPathFigure.StartPoint = point1;
            ProgressArc.Point = progressPoint;
            ProgressArc.Size = new Size(radius, radius);
            ProgressArc.IsLargeArc = angle > 180; // Display the progress arc as a large arc if the angle is greater than 180 degrees

            //Needle position
            ProgressNeedle.X1 = ActualWidth / 2;
            // The needle runs from the centre to the same point as progressPoint.
            ProgressNeedle.Y1 = ActualHeight / 2;
            ProgressNeedle.X2 = ActualWidth / 2 + radius * Math.Cos(angleInRadians);
            ProgressNeedle.Y2 = ActualHeight / 2 + radius * Math.Sin(angleInRadians);


        }

        // Update the spedometer angles when the UserControl size changes
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // ActualWidth and ActualHeight are 0 before the first layout, so this call is what
            // sizes the gauge to the control.
            UpdateSpedometer();
        }
    }
}
