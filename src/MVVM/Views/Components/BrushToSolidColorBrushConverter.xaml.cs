/*
 * Passes a brush through a one-way binding as a SolidColorBrush.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Killer.MVVM.Views.Components
{
    public class BrushToSolidColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null stays null; any other brush type, such as a gradient, throws
            // InvalidCastException.
            return (SolidColorBrush)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
