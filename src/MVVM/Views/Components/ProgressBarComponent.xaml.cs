/*
 * Helpers for a two-part progress bar that works on a 0–100 value. One converter produces the size
 * string for the filled part and the other produces the size string for the remaining part. Values
 * of 100 or more become star sizes ("100*" and "0*"), so the filled side takes all the space. The
 * control itself only exposes the bound value, which starts at 0.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Killer.MVVM.Views.Components {
    internal class ProgressBarValueToWidthConverter : IValueConverter {
        /// <summary>
        /// Example: 40 gives "40". Any value of 100 or more, such as 120, gives "100*". Below 100,
        /// the number is formatted with the thread's current culture, not the culture argument.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            double val = System.Convert.ToDouble(value);
            if (val >= 100) return "100*";
            return string.Format("{0}", val);
        }

        /// <summary>
        /// One-way only, so a two-way binding that pushes a value back gets a
        /// NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }

    internal class InverseProgressBarValueToWidthConverter : IValueConverter {
        /// <summary>
        /// The complement of the converter above. For example, 40 gives "60" (100 − 40), and any
        /// value of 100 or more gives "0*", so the remainder disappears.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            double val = System.Convert.ToDouble(value);
            if (val >= 100) return "0*";
            return string.Format("{0}", 100 - val);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo Culture) {
            throw new NotSupportedException();
        }
    }

    public partial class ProgressBarComponent : UserControl {
        public static readonly DependencyProperty ProgressBarValueProperty =
            DependencyProperty.Register(
                nameof(ProgressBarValue),
                typeof(double),
                typeof(ProgressBarComponent));

        public double ProgressBarValue {
            get => (double)GetValue(ProgressBarValueProperty);
            set => SetValue(ProgressBarValueProperty, value);
        }

        public ProgressBarComponent() {
            InitializeComponent();

            // Sets the value explicitly, so the bar starts empty as a local value.
            ProgressBarValue = 0;
        }
    }
}
