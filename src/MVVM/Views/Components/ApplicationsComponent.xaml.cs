/*
 * Row-level handlers for a list of applications: each handler takes the ApplicationModel from the
 * sender's DataContext and passes the user's new pinned, blocked, priority or bandwidth-limit
 * value to Globals.ApplicationTbl. Slider ValueChanged handlers pass through IsUserChange first,
 * while the bandwidth sliders also send their current value when the left mouse button is
 * released. The reset button clears service data, hides inactive entries, clears pending updates
 * and then reloads the list. On unload, a PrioritizationEngineViewModel DataContext is disposed.
 */
using Killer.DataAccess;
using Killer.MVVM.Models;
using Killer.MVVM.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for ApplicationsComponent.xaml
    /// </summary>
    public partial class ApplicationsComponent : UserControl
    {
        public ApplicationsComponent()
        {
            InitializeComponent();
        }

        private void PinnedButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton button = (ToggleButton)sender;

            ApplicationModel application = (ApplicationModel)button.DataContext;

            // IsChecked is a nullable bool, so an indeterminate (null) state is sent as false.
            Globals.ApplicationTbl.UserUpdatedPinned(application, button.IsChecked.GetValueOrDefault());

        }


        /// <summary>
        /// The sliders are bound two-way, so their values also change when a row is shown or the
        /// service reports new values; only a change the user makes on the slider (mouse or
        /// keyboard on it) is sent as the user's rule.
        /// </summary>
        private static bool IsUserChange(Slider slider)
        {
            return slider.IsMouseCaptureWithin || slider.IsKeyboardFocusWithin;
        }

        private void PrioritySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = (Slider)sender;
            if (!IsUserChange(slider))
            {
                return;
            }

            ApplicationModel application = (ApplicationModel)slider.DataContext;

            // The cast truncates toward zero, so a slider value of 2.7 is sent as priority 2.
            Globals.ApplicationTbl.UserUpdatedPriority(application, (int)e.NewValue);
        }

        private void UploadBWLimit_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = (Slider)sender;
            if (!IsUserChange(slider))
            {
                return;
            }

            ApplicationModel application = (ApplicationModel)slider.DataContext;

            // The boolean picks the direction: false in the upload handler, true in the download
            // handler.
            Globals.ApplicationTbl.UserUpdatedBWLimit(application,false, (int)e.NewValue);
        }

        private void DownloadBWLimit_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = (Slider)sender;
            if (!IsUserChange(slider))
            {
                return;
            }

            ApplicationModel application = (ApplicationModel)slider.DataContext;

            Globals.ApplicationTbl.UserUpdatedBWLimit(application, true, (int)e.NewValue);
        }

        private void BlockedToggleButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton button = (ToggleButton)sender;

            ApplicationModel application = (ApplicationModel)button.DataContext;

            Globals.ApplicationTbl.UserUpdatedBlocked(application, button.IsChecked.GetValueOrDefault());
        }

        private void ResetAppsButton_Click(object sender, RoutedEventArgs e)
        {
            // Service data is reset before the pending flags are cleared and the list is rebuilt,
            // so the reload reads the reset state.
            Globals.MainHelper.ResetServiceData();
            Globals.PriorityTbl.SetShowInactive(false);
            Globals.ApplicationTbl.ResetUpdatePending();
            Globals.MainHelper.UpdateApplicationList();
        }

        /// <summary>
        /// These mouse-up handlers skip IsUserChange and always send the slider's current value, so
        /// the final value of a drag may reach UserUpdatedBWLimit a second time after ValueChanged
        /// already sent it.
        /// </summary>
        private void Slider_ULPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Slider slider = (Slider)sender;

            ApplicationModel application = (ApplicationModel)slider.DataContext;
            Globals.ApplicationTbl.UserUpdatedBWLimit(application, false, (int)slider.Value);
        }

        private void Slider_DLPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Slider slider = (Slider)sender;

            ApplicationModel application = (ApplicationModel)slider.DataContext;
            Globals.ApplicationTbl.UserUpdatedBWLimit(application, true, (int)slider.Value);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The exact-type check means a subclass of PrioritizationEngineViewModel would not be
            // disposed.
            if (DataContext != null && DataContext.GetType() == typeof(PrioritizationEngineViewModel))
            {
                (DataContext as PrioritizationEngineViewModel).Dispose();
                return;
            }
        }
    }
}
