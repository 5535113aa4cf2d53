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
        /// The card sets its own view model, replacing any inherited DataContext, disposes it
        /// in Unloaded and makes a new one when it loads again.
        /// </summary>
        public GameFastImpactCard()
        {
            InitializeComponent();
            DataContext = new PrioritizationEngineViewModel();
            Loaded += UserControl_Loaded;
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
                this.DataContext = null;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext ??= new PrioritizationEngineViewModel();
        }
    }
}
