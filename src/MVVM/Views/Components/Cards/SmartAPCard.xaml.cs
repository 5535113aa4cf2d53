/*
 * A WPF card control that exposes a bindable NavigateTo command and disposes its MenuViewModel
 * data context when the control is unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Killer.MVVM.Views.Components.Cards
{
    /// <summary>
    /// Code behind for the SmartAPCard.  Exposes the NavigateTo dependency
    /// property; on unload it disposes of the MenuViewModel.
    /// </summary>
    public partial class SmartAPCard : UserControl
    {
        /// <summary>
        /// Registered with a null default, so NavigateTo stays null until a binding or setter
        /// supplies a command.
        /// </summary>
        public static readonly DependencyProperty NavigateToProperty =
            DependencyProperty.Register("NavigateTo", typeof(ICommand), typeof(SmartAPCard), new PropertyMetadata(null));

        public ICommand NavigateTo
        {
            get => (ICommand)GetValue(NavigateToProperty);
            set => SetValue(NavigateToProperty, value);
        }

        public SmartAPCard()
        {
            InitializeComponent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The exact type comparison means a subclass of MenuViewModel, or any other data
            // context, is not disposed.
            if (DataContext != null && DataContext.GetType() == typeof(ViewModels.MenuViewModel))
            {
                ((ViewModels.MenuViewModel)DataContext).Dispose();
            }
        }
    }
}
