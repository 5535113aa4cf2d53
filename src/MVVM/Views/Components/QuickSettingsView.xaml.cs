/*
 * A quick-settings panel that holds one settings grid per main view and shows only the grid that
 * matches the view currently selected in the global menu view model. While the panel is visible,
 * it listens for CurrentViewType changes on that menu view model and re-runs the grid selection
 * for each one. It stops listening when the panel is hidden, so the subscription only exists
 * during visibility.
 */
using Killer.DataAccess;
using Killer.MVVM.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components {
    /// <summary>
    /// Interaction logic for QuickSettingsView.xaml
    /// </summary>
    public partial class QuickSettingsView : UserControl {
        public QuickSettingsView() {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Only CurrentViewType changes matter here. Other property notifications from the menu are
        /// ignored.
        /// </summary>
        private void MenuViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName.Equals(nameof(MenuViewModel.CurrentViewType))) {
                SetActiveTab();
            }
        }

        /// <summary>
        /// shows the settings grid that matches the current view
        /// </summary>
        public void SetActiveTab() {
            // While the global main view model is unset, the grids keep their current visibility.
            if(Globals.mainViewModel != null) {
                    string viewType = Globals.mainViewModel.MenuViewModel.CurrentViewType.Name;
                // Matching is done on the view model's simple type name string, so renaming one of
                // these view model classes silently hides its grid. If the name matches none of
                // the eight, every grid is hidden. Hidden (not Collapsed) keeps each grid's layout
                // space reserved.
                GridDashboardSettings.Visibility = viewType.Equals("DashboardViewModel") ? Visibility.Visible : Visibility.Hidden;
                GridPrioritizationSettings.Visibility = viewType.Equals("PrioritizationEngineViewModel") ? Visibility.Visible : Visibility.Hidden;
                GridStatisticsSettings.Visibility = viewType.Equals("StatisticsViewModel") ? Visibility.Visible : Visibility.Hidden;
                GridDoubleShotSettings.Visibility = viewType.Equals("DoubleShotViewModel") ? Visibility.Visible : Visibility.Hidden;
                GridIntelligenceSettings.Visibility = viewType.Equals("IntelligenceEngineViewModel") ? Visibility.Visible : Visibility.Hidden;
                GridGameFastSettings.Visibility = viewType.Equals("GameFastViewModel") ? Visibility.Visible : Visibility.Hidden;
                GridBluetoothSettings.Visibility = viewType.Equals("BlueToothViewModel") ? Visibility.Visible : Visibility.Hidden;
                GridAIOCSettings.Visibility = viewType.Equals("AutoOverclockingViewModel") ? Visibility.Visible : Visibility.Hidden;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // Subscribing on becoming visible and unsubscribing on becoming hidden keeps the
            // handler count at one, because these events alternate. SetActiveTab runs right after
            // subscribing so the panel reflects the view that was selected while it was hidden.
            if ((bool)e.NewValue) {
                UIUtils.AccessibilityHelper.FocusFirstFocusableChild(this);
                Globals.mainViewModel.MenuViewModel.PropertyChanged += MenuViewModel_PropertyChanged;
                SetActiveTab();
            } else {
                Globals.mainViewModel.MenuViewModel.PropertyChanged -= MenuViewModel_PropertyChanged;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            // Disposes only a data context of exactly type MainViewModel.
            if (DataContext != null && DataContext.GetType() == typeof(MainViewModel)) {
                (DataContext as MainViewModel).Dispose();
            }
        }
    }
}
