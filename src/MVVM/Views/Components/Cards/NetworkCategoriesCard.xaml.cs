using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Killer.MVVM.Views.Components.Cards
{
    /// <summary>
    /// Code-behind for the NetworkCategoriesCard.  It exposes a NavigateTo
    /// dependency property used for navigation from the card.
    /// </summary>
    public partial class NetworkCategoriesCard : UserControl
    {
        // Dependency property for the navigation command
        public static readonly DependencyProperty NavigateToProperty =
            DependencyProperty.Register("NavigateTo", typeof(ICommand), typeof(NetworkCategoriesCard), new PropertyMetadata(null));

        public ICommand NavigateTo
        {
            // Keep the wrapper to GetValue and SetValue only. XAML and bindings set the value
            // directly and skip this setter.
            get => (ICommand)GetValue(NavigateToProperty);
            set => SetValue(NavigateToProperty, value);
        }

        public NetworkCategoriesCard()
        {
            InitializeComponent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // This disposes the inherited DashboardViewModel of the containing page, which other
            // cards under it share. The match is by exact type.
            if (DataContext != null && DataContext.GetType() == typeof(ViewModels.DashboardViewModel))
            {
                ((ViewModels.DashboardViewModel)DataContext).Dispose();
            }
        }
    }
}
