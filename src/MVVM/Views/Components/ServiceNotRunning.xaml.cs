/*
 * A placeholder shown while the background service is unavailable. It runs a spinning-arc
 * storyboard only while the control is visible and stops it on hide or unload. On load, if the
 * service mode read at construction is 3, the main helper reports no service connection, and the
 * disabled-services window has not been shown yet, it swaps in the "disabled" heading, warning
 * text and enable button label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Killer.DataAccess;
using UIUtils;

namespace Killer.MVVM.Views.Components {

    public partial class ServiceNotRunning : UserControl {
        private Storyboard _spinStoryboard;
        /// <summary>
        /// Read once in the constructor, so a service mode change after that is not seen by
        /// CheckForDisabledServicesType.
        /// </summary>
        private int ICNS_type;

        public ServiceNotRunning() {
            InitializeComponent();
            ICNS_type = SharedUIHelper.GetServiceMode();
            // FindResource throws if the SpinArcStoryboard resource cannot be found, so the
            // resource must be defined for this control to construct.
            _spinStoryboard = (Storyboard)FindResource("SpinArcStoryboard");

            // Track visibility changes to manage animation
            IsVisibleChanged += ServiceNotRunning_IsVisibleChanged;
            Loaded += ServiceNotRunning_Loaded;
            Unloaded += (_, __) => StopSpinner();
        }

        private void ServiceNotRunning_Loaded(object sender, RoutedEventArgs e) {
            CheckForDisabledServicesType();
            EnsureSpinnerState();
        }

        private void ServiceNotRunning_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            EnsureSpinnerState();
        }

        private void EnsureSpinnerState() {
            // Only animate when visible, stop when hidden to save resources
            if (IsVisible) {
                StartSpinner();
            } else {
                StopSpinner();
            }
        }

        private void StartSpinner() {
            // Passing true as isControllable is what lets StopSpinner later query and stop this
            // storyboard against the same control.
            _spinStoryboard?.Begin(this, true);
        }

        private void StopSpinner() {
            if (_spinStoryboard != null) {
                try {
                    // The state check skips Stop when the clock is already stopped. Any exception
                    // from querying or stopping is logged as a warning instead of breaking the
                    // hide or unload path.
                    if (_spinStoryboard.GetCurrentState(this) != ClockState.Stopped) {
                        _spinStoryboard.Stop(this);
                    }
                } catch (Exception ex) {
                    StaticLogger.logger.SendWarn("Exception stopping spinner: " + ex.Message);
                }
            }
        }

        public void CheckForDisabledServicesType() {
            try {
                // All four conditions must hold. Otherwise the texts keep their XAML-defined
                // values. Any exception raised during the check is logged as an error and also
                // leaves the texts unchanged.
                if (Globals.MainHelper != null &&
                    !Globals.mainViewModel.ShowedDisabledServicesWindow &&
                    !Globals.MainHelper.isServiceConnected() &&
                    (ICNS_type == 3)) {
                    finishLoadAppHeading.Text = Killer.KStringDB.KStringDB.KillerDisabled;
                    finishLoadAppText.Text = Killer.KStringDB.KStringDB.WarningDisabledServices;
                    finishLoadAppButton.Content = Killer.KStringDB.KStringDB.Enable;
                }
            } catch (Exception ex) {
                StaticLogger.logger.SendError("Error checking service status: " + ex.Message);
            }
        }
    }
}
