using Killer.MVVM.ViewModels;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using UIUtils;

namespace Killer.MVVM.Views
{
    /// <summary>
    /// Interaction logic for CollapsedMenu.xaml
    /// </summary>
    public partial class CollapsedMenu : UserControl
    {
        public CollapsedMenu()
        {
            InitializeComponent();
        }

        private void NavBarItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Handling the tunnelling event keeps the item's own MouseDown handlers from being
            // invoked unless they were registered for handled events.
            e.Handled = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Disposes only when the DataContext is exactly MenuViewModel; derived types are left
            // alone.
            if (this.DataContext != null && this.DataContext.GetType() == typeof(MenuViewModel))
            {
                ((MenuViewModel)this.DataContext).Dispose();
            }
        }
    }

    /// <summary>
    /// True when the menu's current view type is the view model type given as the parameter, so
    /// the entry for the page on show is highlighted.
    /// </summary>
    public class CurrentViewTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
