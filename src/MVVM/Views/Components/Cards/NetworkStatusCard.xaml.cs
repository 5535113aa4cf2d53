using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Killer.MVVM.Views.Components.Cards
{
    /// <summary>
    /// Code behind for the NetworkStatusCard.  Adds a NavigateTo dependency
    /// property used for navigation from the card.  The MenuViewModel is
    /// disposed on unload.
    /// </summary>
    public partial class NetworkStatusCard : UserControl
    {
        // Define NavigateTo property
        public static readonly DependencyProperty NavigateToProperty =
            DependencyProperty.Register("NavigateTo", typeof(ICommand), typeof(NetworkStatusCard), new PropertyMetadata(null));

        public ICommand NavigateTo
        {
            // The default is null, so the header button has no command until one is set.
            get => (ICommand)GetValue(NavigateToProperty);
            set => SetValue(NavigateToProperty, value);
        }

        public NetworkStatusCard()
        {
            InitializeComponent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Null or any other type, including subclasses of MenuViewModel, is left untouched.
            // Unloaded may be raised more than once, so Dispose can run repeatedly.
            if (DataContext != null && DataContext.GetType() == typeof(ViewModels.MenuViewModel))
            {
                ((ViewModels.MenuViewModel)DataContext).Dispose();
            }
        }
    }
}
