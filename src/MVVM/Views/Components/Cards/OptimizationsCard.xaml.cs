using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Killer.MVVM.Views.Components.Cards
{
    /// <summary>
    /// Code-behind for the OptimizationsCard.  The NavigateTo dependency
    /// property holds the navigation command for the card.  The
    /// PrioritizationEngineViewModel is disposed on unload.
    /// </summary>
    public partial class OptimizationsCard : UserControl
    {
        // Define navigation property
        public static readonly DependencyProperty NavigateToProperty =
            DependencyProperty.Register("NavigateTo", typeof(ICommand), typeof(OptimizationsCard), new PropertyMetadata(null));

        public ICommand NavigateTo
        {
            // The default is null, so until a command is bound the card has no navigation action.
            get => (ICommand)GetValue(NavigateToProperty);
            set => SetValue(NavigateToProperty, value);
        }

        public OptimizationsCard()
        {
            InitializeComponent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // DataContext is inherited, so the model disposed here belongs to the enclosing view.
            // Other cards under it see the same instance.
            if (DataContext != null && DataContext.GetType() == typeof(ViewModels.PrioritizationEngineViewModel))
            {
                ((ViewModels.PrioritizationEngineViewModel)DataContext).Dispose();
            }
        }
    }
}
