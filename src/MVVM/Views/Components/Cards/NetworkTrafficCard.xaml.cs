using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Killer.MVVM.Views.Components.Cards
{
    /// <summary>
    /// Code-behind for the NetworkTrafficCard.  It exposes the NavigateTo
    /// dependency property used for navigation from the card.
    /// </summary>
    public partial class NetworkTrafficCard : UserControl
    {
        // Dependency property definition for the navigation command
        public static readonly DependencyProperty NavigateToProperty =
            DependencyProperty.Register("NavigateTo", typeof(ICommand), typeof(NetworkTrafficCard), new PropertyMetadata(null));

        public ICommand NavigateTo
        {
            // Only GetValue and SetValue belong here, because bindings bypass this wrapper.
            get => (ICommand)GetValue(NavigateToProperty);
            set => SetValue(NavigateToProperty, value);
        }

        public NetworkTrafficCard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs each time the card leaves the visual tree, which WPF can do several times. Dispose
        /// may therefore be called more than once on the same model.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // If used within the Prioritization engine view model, dispose of it
            if (DataContext != null && DataContext.GetType() == typeof(ViewModels.PrioritizationEngineViewModel))
            {
                ((ViewModels.PrioritizationEngineViewModel)DataContext).Dispose();
            }
        }
    }
}
