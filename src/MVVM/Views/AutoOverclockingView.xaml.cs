/*
 * Code-behind for the auto-overclocking page. It recolours the benchmark panel from the view
 * model's OCInfo, and starts or stops the shared Globals.ISOHelper work as the page shows or
 * hides. Button clicks are passed on to that same helper. The handler on OCInfo is attached when
 * the DataContext changes, and detached on the next change and on unload. Other visibility events
 * only drive display state: a blur behind the popup blanket, and a spinner that exists only while
 * the loading grid is visible.
 */
using Killer.DataAccess;
using Killer.KStringDB;
using Killer.MVVM.Views.Components.Cards;
using Killer.MVVM.Views.Components.Generic;
using Killer.MVVM.ViewModels;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views
{
    /// <summary>
    /// Interaction logic for AutoOverclockingView.xaml
    /// </summary>
    public partial class AutoOverclockingView : UserControl
    {
        public AutoOverclockingView()
        {
            InitializeComponent();

            // Visibility, not Loaded, is what starts and stops the helper's polling for this page.
            IsVisibleChanged += UserControl_IsVisibleChanged;
            DataContextChanged += AutoOverclockingView_DataContextChanged;
        }

        private void AutoOverclockingView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old view model's OCInfo is shared, so the handler is taken off it first.
            if (e.OldValue is AutoOverclockingViewModel oldContext)
                oldContext.OCInfo.PropertyChanged -= OCInfo_PropertyChanged;
            // A cleared DataContext returns before recolouring, so the panel keeps its last brush.
            if (DataContext is null)
                return;

            AutoOverclockingViewModel dataContext = DataContext as AutoOverclockingViewModel;
            if (dataContext != null)
            {
                dataContext.OCInfo.PropertyChanged += OCInfo_PropertyChanged;
            }

            // Recolour at once, so the panel matches the new view model's current values without
            // waiting for a change event.
            AdjustBenchmarkPanelBackground();
        }

        private void OCInfo_PropertyChanged(object d, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Only these two properties affect the panel colour; every other change is ignored.
            if (args.PropertyName.Equals("MarkDifference") || args.PropertyName.Equals("LastBenchmarkScore"))
                AdjustBenchmarkPanelBackground();
        }

        /// <summary>
        /// Picks a gradient resource from LastBenchmarkScore and MarkDifference. For example, score
        /// 0 with difference 0 gives NoScore, score 1200 with difference -50 gives Decrease, and
        /// score 1200 with difference 0 gives the default.
        /// </summary>
        private void AdjustBenchmarkPanelBackground()
        {
            // The default stays in place when the DataContext is not this view model.
            string backgroundResource = "OverclockingCardBackground";

            AutoOverclockingViewModel dataContext = DataContext as AutoOverclockingViewModel;
            if (dataContext != null) 
            { 
                int markDifference = dataContext.OCInfo.MarkDifference;
                if (dataContext.OCInfo.LastBenchmarkScore <= 0)
                {
                    if (markDifference > 0)
                        backgroundResource = "OverclockingCardBackground";
                    else
                        backgroundResource = "OverclockingCardNoScoreBackground";
                }
                else
                {
                    if(markDifference == 0)
                        backgroundResource = "OverclockingCardBackground";
                    else if (markDifference > 0)
                        backgroundResource = "OverclockingCardIncreasedBackground";
                    else
                        backgroundResource = "OverclockingCardDecreaseBackground";
                }
            }
            // If the resource is missing or is not a LinearGradientBrush, the result is null and
            // the background is cleared.
            BenchmarkPanel.Background = Application.Current.TryFindResource(backgroundResource) as System.Windows.Media.LinearGradientBrush;
        }

        /// <summary>
        /// When shown, the page is initialised only if the service client starts. When hidden,
        /// polling stops first and the benchmarking event is then unregistered.
        /// </summary>
        private async void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // Only a return of 0 leads on to page initialisation; any other value skips it.
                if(await Globals.ISOHelper.InitializeHelperSvcClientAsync() == 0)
                    await Globals.ISOHelper.InitializePageAsync();
            }
            else
            {
                await Globals.ISOHelper.StopPollingDataAsync();
                await Globals.ISOHelper.UnregisterBenchmarkingEventAsync();
            }
        }

        private async void OverclockingButton_Click(object sender, RoutedEventArgs e)
        {
            var toggleButton = (sender as System.Windows.Controls.Primitives.ToggleButton);
            // A null IsChecked (indeterminate state) sends no toggle.
            if (toggleButton.IsChecked != null)
            {
                await Globals.ISOHelper.ToggleISOAsync((bool)toggleButton.IsChecked);
            }
        }

        private async void RunBenchmark_Click(object sender, RoutedEventArgs e)
        {
            await Globals.ISOHelper.GetBenchmarkDataAsync();
        }

        private void PopupBlanket_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A new blur effect is made each time: radius 5 while the blanket is visible, 0
            // otherwise.
            ContentGrid.Effect = new System.Windows.Media.Effects.BlurEffect
            {
                Radius = (bool)e.NewValue ? 5 : 0,
                KernelType = System.Windows.Media.Effects.KernelType.Gaussian
            };
        }

        private void SystemDetails_Click(object sender, RoutedEventArgs e)
        {
            SystemDetails.Visibility = SystemDetails.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            // The bottom border is always set to the opposite of the details panel, and the button
            // text follows the panel's new state.
            BottomBorder.Visibility = SystemDetails.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            (sender as Button).Content = SystemDetails.Visibility == Visibility.Visible ? KStringDB.KStringDB.SystemDetailsOpened : KStringDB.KStringDB.SystemDetailsClosed;
        }

        private void LoadingGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // A fresh spinner is added each time the grid shows; Clear removes every child of
                // the grid when it hides.
                LoadingGrid.Children.Add(new DonutSpinnerControl() { Width = 50, Height = 50 });
            }
            else
            {
                LoadingGrid.Children.Clear();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Shell execution lets the system's default handler open the download centre target.
            Process.Start(new ProcessStartInfo(KStringDB.KStringDB.DownloadCenter_NoTranslation) { UseShellExecute = true });
        }

        private void GoToSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            var window = (MainWindow)Application.Current.MainWindow;
            window.ShowQuickSettings();
        }

        private void DismissButton_Click(object sender, RoutedEventArgs e)
        {
            Globals.ISOHelper.CloseAlwaysOnToolTip();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // This is an exact type match, so a subclass or any other context is left alone. The
            // view model is disposed first, and then this view's handler is detached.
            if(DataContext != null && DataContext.GetType() == typeof(AutoOverclockingViewModel))
            {
                (DataContext as AutoOverclockingViewModel).Dispose();
                // OCInfo outlives the page, so the view's own handler comes off it as well.
                (DataContext as AutoOverclockingViewModel).OCInfo.PropertyChanged -= OCInfo_PropertyChanged;
            }
        }
    }
}
