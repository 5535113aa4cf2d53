/*
 * Double-shot settings: one toggle turns the feature on or off, and two mutually exclusive toggles
 * pick its mode, each click going straight to DoubleShotInformation. Unloading disposes a
 * SettingsViewModel found in DataContext.
 */
using static Killer.DataAccess.Globals;
using Killer.MVVM.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UIUtils;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for DoubleShotProSettings.xaml
    /// </summary>
    public partial class DoubleShotProSettings : UserControl
    {
        public static readonly DependencyProperty IsQuickSettingsVersionProperty =
           DependencyProperty.Register("IsQuickSettingsVersion", typeof(bool?), typeof(DoubleShotProSettings), new PropertyMetadata(true));
        private bool _isQuickSettings;
        public DoubleShotProSettings()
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

        private void ToggleDBS_Click(object sender, RoutedEventArgs e)
        {
            // Convert.ToBoolean turns a null (indeterminate) IsChecked into false.
            Killer.DataAccess.Globals.DoubleShotInformation.SetDoubleShotEnabled(Convert.ToBoolean(ToggleDBS.IsChecked));
        }

        private void ToggleDBSAuto_Click(object sender, RoutedEventArgs e)
        {
            // Only a check acts; unchecking Auto leaves the current mode and the Max toggle as
            // they are.
            if(Convert.ToBoolean(ToggleDBSAuto.IsChecked))
            {
                // SetCurrentValue unchecks the other toggle without replacing a binding on
                // IsChecked, and it raises no Click, so the Max handler does not run.
                ToggleDBSMax.SetCurrentValue(ToggleButton.IsCheckedProperty, false);
                DoubleShotInformation.SetDoubleShotMode(ServiceHelper.MyMultiInterfaceMode.mimAuto);
            }
        }

        private void ToggleDBSMax_Click(object sender, RoutedEventArgs e)
        {
            if (Convert.ToBoolean(ToggleDBSMax.IsChecked))
            {
                // Mirror of the Auto case: checking Max clears Auto and selects mimFixed2.
                ToggleDBSAuto.SetCurrentValue(ToggleButton.IsCheckedProperty, false);
                DoubleShotInformation.SetDoubleShotMode(ServiceHelper.MyMultiInterfaceMode.mimFixed2);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Exact type match; a derived view model is not disposed.
            if (this.DataContext != null && this.DataContext.GetType() == typeof(SettingsViewModel))
            {
                (this.DataContext as SettingsViewModel).Dispose();
            }
        }
    }
}
