/*
 * Disposes the page's InfoViewModel when the view unloads.
 */
using Killer.MVVM.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views
{
    /// <summary>
    /// Interaction logic for InfoView.xaml
    /// </summary>
    public partial class InfoView : UserControl
    {
        public InfoView()
        {
            InitializeComponent(); 
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // This is an exact type match: a null context, a subclass or any other type is not
            // disposed.
            if (DataContext != null && DataContext.GetType() == typeof(InfoViewModel))
            {
                (DataContext as InfoViewModel).Dispose();
            }
        }
    }
}
