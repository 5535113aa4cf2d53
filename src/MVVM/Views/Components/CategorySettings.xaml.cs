/*
 * A category settings panel that creates its own SettingsViewModel as DataContext, resets and
 * reloads category data on request, and disposes that view model when unloaded.
 */
using Killer.DataAccess;
using Killer.MVVM.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for CategorySettings.xaml
    /// </summary>
    public partial class CategorySettings : UserControl
    {
        public CategorySettings()
        {
            InitializeComponent();
            // Assigning DataContext here replaces any context inherited from the parent element.
            DataContext = new SettingsViewModel();
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Data is reset before the list is rebuilt so that the reload shows the reset
            // categories.
            Globals.MainHelper.ResetCategoryData();
            Globals.MainHelper.UpdateCategoryList();

        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null && DataContext.GetType() == typeof(SettingsViewModel))
            {
                (DataContext as SettingsViewModel).Dispose();
            }
        }
    }
}
