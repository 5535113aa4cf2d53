/*
 * Network traffic panel whose three filter lists feed a PrioritizationEngineViewModel: each
 * selection change stores the chosen value as text on the view model and then reloads the traffic
 * data. The dependency properties let the parent hand in values and a navigation command for the
 * XAML to bind.
 */
using Killer.MVVM.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Killer.MVVM.Views.Components
{


    public partial class CustomNetworkTrafficView : UserControl
    {
        /// <summary>
        /// These three take any object and have no metadata, so they default to null until the
        /// parent sets them.
        /// </summary>
        public static readonly DependencyProperty DownloadUpProperty =
        DependencyProperty.Register("DownloadUp", typeof(object), typeof(CustomNetworkTrafficView));

        public static readonly DependencyProperty DownloadDownProperty =
            DependencyProperty.Register("DownloadDown", typeof(object), typeof(CustomNetworkTrafficView));

        public static readonly DependencyProperty LineVisualProperty =
            DependencyProperty.Register("LineVisual", typeof(object), typeof(CustomNetworkTrafficView));

        public static readonly DependencyProperty NavigateToCommandProperty =
              DependencyProperty.Register("NavigateToCommand", typeof(ICommand), typeof(CustomNetworkTrafficView));

        public object DownloadUp
        {
            get { return GetValue(DownloadUpProperty); }
            set { SetValue(DownloadUpProperty, value); }
        }

        public object DownloadDown
        {
            get { return GetValue(DownloadDownProperty); }
            set { SetValue(DownloadDownProperty, value); }
        }

        public object LineVisual
        {
            get { return GetValue(LineVisualProperty); }
            set { SetValue(LineVisualProperty, value); }
        }

        public ICommand NavigateToCommand
        {
            get { return (ICommand)GetValue(NavigateToCommandProperty); }
            set { SetValue(NavigateToCommandProperty, value); }
        }

        public CustomNetworkTrafficView()
        {
            InitializeComponent();
        }

        private void FilterByApplications_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Does nothing unless DataContext is a PrioritizationEngineViewModel, so a panel
            // without that context ignores filter changes.
            if (DataContext is PrioritizationEngineViewModel viewModel)
            {
                // The filter is stored before Load_TrafficInfo so the reload sees the new value; a
                // null SelectedValue would throw here.
                viewModel.SelectedFilterByApps = this.FilterByApplications.SelectedValue.ToString();
                viewModel.Load_TrafficInfo();
            }
        }

        private void FilterByDirection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is PrioritizationEngineViewModel viewModel)
            {
                // Same order as the application filter: store the direction text, then reload.
                viewModel.SelectedFilterByDirection = this.FilterByDirection.SelectedValue.ToString();
                viewModel.Load_TrafficInfo();
            }
        }

        private void FilterByDuration_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is PrioritizationEngineViewModel viewModel)
            {
                // Same for duration; only the changed filter is written, and the other two keep
                // their stored values.
                viewModel.SelectedFilterByDuration = this.FilterByDuration.SelectedValue.ToString();
                viewModel.Load_TrafficInfo();
            }
        }
    }

}
