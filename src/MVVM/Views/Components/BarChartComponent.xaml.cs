/*
 * A chart host with one untyped BarChartObject dependency property; with no metadata it defaults
 * to null and accepts any bound object.
 */
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for BarChartComponent.xaml
    /// </summary>
    public partial class BarChartComponent : UserControl
    {

        public static readonly DependencyProperty BarChartObjectProperty = DependencyProperty.Register("BarChartObject", typeof(object), typeof(BarChartComponent));
        public object BarChartObject
        {
            get
            {
                return GetValue(BarChartObjectProperty);
            }
            set
            {
                SetValue(BarChartObjectProperty, value);
            }
        }


        public BarChartComponent()
        {
            InitializeComponent();
        }
    }
}
