using static Killer.DataAccess.Globals;
using Killer.MVVM.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for GameFastImpactCard.xaml
    /// </summary>
    public partial class GameFastImpactCard : UserControl
    {
        /// <summary>
        /// The card sets its own view model, replacing any inherited DataContext, and disposes it
        /// in Unloaded.
        /// </summary>
        public GameFastImpactCard()
        {
            InitializeComponent();
            DataContext = new PrioritizationEngineViewModel();
        }

        private void GamefastToggle_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked is passed as false.
            GameFastInformation.SetManualEnabled(GamefastToggle.IsChecked.GetValueOrDefault());
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext.GetType() == typeof(PrioritizationEngineViewModel))
            {
                (this.DataContext as PrioritizationEngineViewModel).Dispose();
            }
        }
    }
}
