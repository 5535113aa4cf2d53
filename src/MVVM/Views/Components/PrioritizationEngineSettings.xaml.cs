/*
 * A settings panel that turns each checkbox or toggle click into a direct call on shared global
 * objects for the prioritization engine, GameFast, DoubleShot and automatic bandwidth testing. A
 * dependency property switches it between a quick-settings layout and a full layout. The quick
 * layout collapses the automatic-bandwidth and priority-list grids. The property's setter and its
 * change callback keep the property value, a private copy and the visibility of those two grids in
 * step. When the control unloads, it disposes its data context, but only if that is a
 * SettingsViewModel.
 */
using Killer.DataAccess;
using Killer.MVVM.ViewModels;
using System.Windows;
using System.Windows.Controls;
using UIUtils;

namespace Killer.MVVM.Views.Components {
    public partial class PrioritizationEngineSettings : UserControl {
        /// <summary>
        /// Registered with a default of true, so a control that is never given a value starts in
        /// the quick-settings layout. The change callback sends every new value back through the
        /// CLR setter, and that is where the grid visibility is updated.
        /// </summary>
        public static readonly DependencyProperty IsQuickSettingsVersionProperty =
            DependencyProperty.Register(
                nameof(IsQuickSettingsVersion),
                typeof(bool?),
                typeof(PrioritizationEngineSettings),
                new PropertyMetadata(true, (d, e) => ((PrioritizationEngineSettings)d).IsQuickSettingsVersion = (bool)e.NewValue));

        private bool _isQuickSettings;

        public PrioritizationEngineSettings() {
            InitializeComponent();
            // At this point the property still holds its default of true unless a style has set
            // it, so both grids normally start collapsed. Later changes made from XAML arrive
            // through the change callback.
            GridAutoBW.Visibility = IsQuickSettingsVersion ? Visibility.Collapsed : Visibility.Visible;
            GridPrioList.Visibility = IsQuickSettingsVersion ? Visibility.Collapsed : Visibility.Visible;
        }

        public bool IsQuickSettingsVersion {
            get => (bool)GetValue(IsQuickSettingsVersionProperty);
            set {
                // Skipped when the change callback calls here, so a binding is not replaced.
                if (IsQuickSettingsVersion != value) SetValue(IsQuickSettingsVersionProperty, value);
                // This is set even when SetValue was skipped, so the private copy follows both
                // direct assignments and callback-driven changes.
                _isQuickSettings = value;
                GridAutoBW.Visibility = _isQuickSettings ? Visibility.Collapsed : Visibility.Visible;
                GridPrioList.Visibility = _isQuickSettings ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void TogglePrioEngine_Click(object sender, RoutedEventArgs e) {
            // GetValueOrDefault turns an indeterminate checkbox state (null) into false. The
            // handlers below do the same.
            Killer.DataAccess.Globals.PriorityTbl.UserSetBWCEnabled(TogglePrioEngine.IsChecked.GetValueOrDefault());
        }

        private void CkbxPrioShowInactive_Click(object sender, RoutedEventArgs e) {
            Killer.DataAccess.Globals.PriorityTbl.SetShowInactive(CkbxPrioShowInactive.IsChecked.GetValueOrDefault());
        }

        private void ToggleGameFast_Click(object sender, RoutedEventArgs e) {
            Globals.GameFastInformation.SetManualEnabled(ToggleGameFast.IsChecked.GetValueOrDefault());
        }

        private void CkbxGameFastAutoEnable_Click(object sender, RoutedEventArgs e) {
            Globals.GameFastInformation.SetAutoEnabled(CkbxGameFastAutoEnable.IsChecked.GetValueOrDefault());
        }

        private void ToggleDoubleShot_Click(object sender, RoutedEventArgs e) {
            Globals.DoubleShotInformation.SetDoubleShotEnabled(ToggleDoubleShot.IsChecked.GetValueOrDefault());
        }

        private void ToggleAutoBW_Click(object sender, RoutedEventArgs e) {
            // Unlike the other handlers, this one casts IsChecked directly instead of falling back
            // to false.
            Globals.MainHelper.setDynamicBWTestingEnabled((bool)ToggleAutoBW.IsChecked);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            // The exact-type comparison means a subclass of SettingsViewModel, or any other data
            // context, is left undisposed.
            if (DataContext != null && DataContext.GetType() == typeof(SettingsViewModel)) {
                (DataContext as SettingsViewModel).Dispose();
            }
        }
    }
}
