using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Killer.MVVM.Views.Components.Cards
{
    /// <summary>
    /// This code‑behind is for the AllTrafficCard.xaml file.  It exposes two
    /// dependency properties: NavigateTo (a navigation command) and
    /// LineGraphObject (a chart object the card can display).
    /// </summary>
    public partial class AllTrafficCard : UserControl
    {
        // Define the NavigateTo dependency property.  This is an ICommand used
        // for navigation from the card.
        public static readonly DependencyProperty NavigateToProperty =
            DependencyProperty.Register("NavigateTo", typeof(ICommand), typeof(AllTrafficCard), new PropertyMetadata(null));

        public ICommand NavigateTo
        {
            get => (ICommand)GetValue(NavigateToProperty);
            set => SetValue(NavigateToProperty, value);
        }

        // Define the LineGraphObject property.
        public static readonly DependencyProperty LineGraphObjectProperty =
            DependencyProperty.Register("LineGraphObject", typeof(object), typeof(AllTrafficCard), new PropertyMetadata(null));

        /// <summary>
        /// Typed as object, so any chart value is accepted without type checks. The default is
        /// null.
        /// </summary>
        public object LineGraphObject
        {
            get => GetValue(LineGraphObjectProperty);
            set => SetValue(LineGraphObjectProperty, value);
        }

        // Constructor
        public AllTrafficCard()
        {
            InitializeComponent();
        }

        // When the user control is unloaded dispose of the view model
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only an exact DashboardViewModel is disposed, not a subclass. DataContext is
            // inherited, so this disposes the containing page's model. WPF can raise Unloaded more
            // than once, so Dispose may run repeatedly.
            if (DataContext != null && DataContext.GetType() == typeof(ViewModels.DashboardViewModel))
            {
                ((ViewModels.DashboardViewModel)DataContext).Dispose();
            }
        }
    }
}
