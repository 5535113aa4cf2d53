/*
 * Hosts the auto-overclocking settings: a toggle click passes its checked state to ISOHelper, and
 * unloading disposes the view model found in DataContext.
 */
using static Killer.DataAccess.Globals;
using Killer.MVVM.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for AutoOverclockingSettings.xaml
    /// </summary>
    public partial class AutoOverclockingSettings : UserControl
    {
        /// <summary>
        /// Registered as bool? with default true, while the wrapper casts to bool; the field below
        /// only follows assignments made through the wrapper, since bindings and XAML call SetValue
        /// directly.
        /// </summary>
        public static readonly DependencyProperty IsQuickSettingsVersionProperty =
           DependencyProperty.Register("IsQuickSettingsVersion", typeof(bool?), typeof(AutoOverclockingSettings), new PropertyMetadata(true));
        private bool _isQuickSettings;
        public AutoOverclockingSettings()
        {
            InitializeComponent();
        }

        public bool IsQuickSettingsVersion
        {
            get { return (bool)GetValue(IsQuickSettingsVersionProperty); }
            set
            {
                SetValue(IsQuickSettingsVersionProperty, value);
                _isQuickSettings = value;
            }
        }

        private async void ToggleAlwaysOnISO_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) IsChecked is sent as false.
            await ISOHelper.SetAlwaysOnSettingValueAsync(ToggleAlwaysOnISO.IsChecked.GetValueOrDefault());
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Matches the exact type, so a derived view model or any other DataContext is not
            // disposed.
            if (this.DataContext != null && this.DataContext.GetType() == typeof(AutoOverclockingViewModel))
            {
                (this.DataContext as AutoOverclockingViewModel).Dispose();
            }
        }
    }
}
