/*
 * Code-behind for the dashboard view. When the control unloads, it disposes its data context if
 * that is exactly a DashboardViewModel, so the view model's resources are released together with
 * the view.
 */
using System.Windows;
using System.Windows.Controls;
using Killer;
using Killer.MVVM.ViewModels;

namespace Killer.MVVM.Views
{
    /// <summary>
    /// Interaction logic for DashboardView.xaml
    /// </summary>
    public partial class DashboardView : UserControl
    {
        public DashboardView()
        {
            InitializeComponent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext.GetType() == typeof(DashboardViewModel))
            {
                ((DashboardViewModel)this.DataContext).Dispose();
            }
        }
    }
}
