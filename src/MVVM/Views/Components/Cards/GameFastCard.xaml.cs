using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Killer.MVVM.Views.Components.Cards
{
    /// <summary>
    /// Code behind for the GameFastCard.  Two public fields hold memory values
    /// for the card.
    /// </summary>
    public partial class GameFastCard : UserControl
    {
        // Dependency property for the navigation command
        public static readonly DependencyProperty NavigateToProperty =
            DependencyProperty.Register("NavigateTo", typeof(ICommand), typeof(GameFastCard), new PropertyMetadata(null));

        public ICommand NavigateTo
        {
            get => (ICommand)GetValue(NavigateToProperty);
            set => SetValue(NavigateToProperty, value);
        }

        // Memory values for the card
        public int MemoryFreed;
        /// <summary>
        /// These are plain fields, not dependency properties. They cannot be binding targets and
        /// raise no change notification.
        /// </summary>
        public int TotalMemory;

        public GameFastCard()
        {
            InitializeComponent();
            // default fallback values
            MemoryFreed = 32;
            TotalMemory = 128;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only an exact PrioritizationEngineViewModel is disposed. Unloaded can fire
            // repeatedly, and each time calls Dispose again.
            if (DataContext != null && DataContext.GetType() == typeof(ViewModels.PrioritizationEngineViewModel))
            {
                ((ViewModels.PrioritizationEngineViewModel)DataContext).Dispose();
            }
        }
    }
}
