/*
 * ArcComponent exposes value, maximum, label text and icon brush name as dependency properties for
 * its XAML to bind to. ProgressToAngleConverter turns a ProgressBar's progress into an angle from
 * 0 to 179.999 degrees. WPF bindings and styles set dependency properties through SetValue
 * directly, so the console writes in the CLR setters run only when code assigns the properties.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for ArcComponent.xaml
    /// </summary>
    public partial class ArcComponent : UserControl
    {
        /// <summary>
        /// The default must be a float literal (0f) because the property is registered as float; a
        /// double default would make registration fail.
        /// </summary>
        public static readonly DependencyProperty ArcValueProperty = DependencyProperty.Register("ArcValue", typeof(float), typeof(ArcComponent), new PropertyMetadata(0f));

        public static readonly DependencyProperty ArcMaxProperty = DependencyProperty.Register("ArcMax", typeof(float), typeof(ArcComponent), new PropertyMetadata(0f));
        public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register("LabelText", typeof(string), typeof(ArcComponent), new PropertyMetadata(null));
        public static readonly DependencyProperty IconBrushNameProperty = DependencyProperty.Register("IconBrushName", typeof(string), typeof(ArcComponent), new PropertyMetadata(null));


        public ArcComponent()
        {
            InitializeComponent();
        }

        public float ArcValue
        {
            get { return (float)GetValue(ArcValueProperty); }
            set {
                this.SetValue(ArcValueProperty,value);
                System.Console.WriteLine("Setting it to " + value.ToString());
            }
        }


        public float ArcMax
        {
            get { return (float)GetValue(ArcMaxProperty); }
            set
            {
                this.SetValue(ArcMaxProperty, value);
                System.Console.WriteLine("Setting max to " + value.ToString());
            }
        }

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set
            {
                this.SetValue(LabelTextProperty, value);
            }
        }
        public string IconBrushName
        {
            get { return (string)GetValue(IconBrushNameProperty); }
            set
            {
                this.SetValue(IconBrushNameProperty, value);
            }
        }

    }

    public class ProgressToAngleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] must be a boxed double and values[1] a ProgressBar; any other type makes
            // the cast throw or leaves bar null.
            double progress = (double)values[0];
            ProgressBar bar = values[1] as ProgressBar;

            // Minimum is subtracted from progress, so a range of 20 to 120 with progress 70 also
            // gives about 89.9995.
            return 179.999 * ((progress - bar.Minimum) / (bar.Maximum - bar.Minimum));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so any binding using this converter must be
            // one-way.
            throw new NotSupportedException();
        }
    }
}
