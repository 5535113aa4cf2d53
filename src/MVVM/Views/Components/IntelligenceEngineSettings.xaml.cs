/*
 * Settings panel code-behind that writes Wi-Fi analyzer options and the access point service state
 * straight into shared global state and the service config as the user clicks. Each analyzer
 * change follows one order: update Globals.APTable, persist the value with
 * ServiceHelper.SetConfigAttribute, then call updateFilteredColl so the filtered access point list
 * reflects it. The SettingsViewModel used as DataContext is created in the constructor, disposed
 * and cleared on Unloaded, and recreated on Loaded, so each load of the control gets a fresh view
 * model.
 */
using Killer.DataAccess;
using Killer.MVVM.ViewModels;
using System.Windows;
using System.Windows.Controls;
using UIUtils;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for IntelligenceEngineSettings.xaml
    /// </summary>
    public partial class IntelligenceEngineSettings
    {
        public static readonly DependencyProperty IsQuickSettingsVersionProperty =
            DependencyProperty.Register(nameof(IsQuickSettingsVersion), typeof(bool?), typeof(IntelligenceEngineSettings),
                new PropertyMetadata(true));
        private bool _isQuickSettings;

        public IntelligenceEngineSettings()
        {
            InitializeComponent();

            // Set DataContext
            this.DataContext = new SettingsViewModel();
        }

        public bool IsQuickSettingsVersion
        {
            get => (bool)GetValue(IsQuickSettingsVersionProperty);
            set
            {
                SetValue(IsQuickSettingsVersionProperty, value);
                // Writes made through this wrapper are also mirrored into the field.
                _isQuickSettings = value;
            }
        }

        private void ToggleWifiAnalyzerAuth_Click(object sender, RoutedEventArgs e)
        {
            // Update UI-setting
            Globals.APTable.IsWifiAnalyzer_AuthOnlyEnabled = ToggleWifiAnalyzerAuth.IsChecked ?? false;
            // The persisted value is read back from APTable rather than from the checkbox, so
            // config and table hold the same value; an indeterminate checkbox counts as off.
            ServiceHelper.SetConfigAttribute(KUIHelper.CONFIG_WIFIANALYZERAUTH, Globals.APTable.IsWifiAnalyzer_AuthOnlyEnabled);

            // Update filtered access point collection
            Globals.APTable.updateFilteredColl();
        }

        private void ToggleAPS_Click(object sender, RoutedEventArgs e)
        {
            // The toggle is disabled while setKAPSServiceEnabled runs and re-enabled after it
            // returns; a null IsChecked is passed as false.
            ToggleAPS.IsEnabled = false;

            // Set KillerAPService enabled/disabled
            Globals.MainHelper.setKAPSServiceEnabled(ToggleAPS.IsChecked ?? false);

            ToggleAPS.IsEnabled = true;
        }

        private void RBBand24_Click(object sender, RoutedEventArgs e)
        {
            // Only the radio button that became checked acts; each of the three band handlers
            // stores its band in APTable, persists it as an int, then refilters.
            if (RBBand24.IsChecked ?? false)
            {
                Globals.APTable.WifiAnalyzerBandConfig = KUIHelper.BandID.BAND24;
                ServiceHelper.SetConfigAttribute(KUIHelper.CONFIG_WIFIANALYZERBAND, (int)KUIHelper.BandID.BAND24);
                Globals.APTable.updateFilteredColl();
            }
        }

        private void RBBand5_Click(object sender, RoutedEventArgs e)
        {
            if (RBBand5.IsChecked ?? false)
            {
                Globals.APTable.WifiAnalyzerBandConfig = KUIHelper.BandID.BAND5;
                ServiceHelper.SetConfigAttribute(KUIHelper.CONFIG_WIFIANALYZERBAND, (int)KUIHelper.BandID.BAND5);
                Globals.APTable.updateFilteredColl();
            }
        }
        
        private void RBBand6_Click(object sender, RoutedEventArgs e)
        {
            if (RBBand6.IsChecked ?? false)
            {
                Globals.APTable.WifiAnalyzerBandConfig = KUIHelper.BandID.BAND6;
                ServiceHelper.SetConfigAttribute(KUIHelper.CONFIG_WIFIANALYZERBAND, (int)KUIHelper.BandID.BAND6);
                Globals.APTable.updateFilteredColl();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Check if current DataContext is of specific view model type.
            if (this.DataContext != null && this.DataContext.GetType() == typeof(SettingsViewModel))
            {
                ((SettingsViewModel)this.DataContext).Dispose();
                // Clearing DataContext after disposing lets UserControl_Loaded see that a new view
                // model is needed when the control is shown again.
                this.DataContext = null;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Check if current DataContext is of specific view model type.
            if (this.DataContext == null || this.DataContext.GetType() != typeof(SettingsViewModel))
            {
                // The exact-type test keeps the constructor's view model on the first load, while
                // one cleared by Unloaded, or a DataContext of any other type, is replaced.
                this.DataContext = new SettingsViewModel();
            }
        }
    }
}
