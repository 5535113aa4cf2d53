/*
 * A settings panel with a toggle for dynamic bandwidth testing and a button that measures
 * bandwidth with a speed test and stores the result. BtnSetBW_Click refreshes traffic information
 * and scales the maximum bandwidths by 1,000,000 as seeds for the test. The test writes its
 * results back into the same variables by reference, and these are stored only on success with
 * both values above 1. Any exception in that path is logged, not rethrown. On unload, a
 * SettingsViewModel DataContext is disposed.
 */
using Killer.DataAccess;
using Killer.MVVM.Models;
using Killer.MVVM.ViewModels;
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Windows.UI.Notifications;
using Color = System.Windows.Media.Color;
using UIUtils;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for AutoBandwidthSettings.xaml
    /// </summary>
    public partial class AutoBandwidthSettings : UserControl
    {
        public AutoBandwidthSettings()
        {
            InitializeComponent();
        }

        private void ToggleAutoBW_Click(object sender, RoutedEventArgs e)
        {
            Globals.MainHelper.setDynamicBWTestingEnabled(ToggleAutoBW.IsChecked.GetValueOrDefault());
        }

        private void BtnSetBW_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Scaling example: a MaxBandwidthUp of 50 becomes 50,000,000.
                long ultest = Globals.TrafficInformation.MaxBandwidthUp*1000000;
                long dltest = Globals.TrafficInformation.MaxBandwidthDown*1000000;

                StaticLogger.logger.SendInfo($"SetBW button clicked, BeforeUpdateTrafficInfo() -  current BWLimits up: {ultest} dwn: {dltest}");

                Globals.MainHelper.UpdateTrafficInfo();
                // The values are recomputed after UpdateTrafficInfo so that the speed test starts
                // from the refreshed figures, not the ones just logged.
                ultest = Globals.TrafficInformation.MaxBandwidthUp * 1000000;
                dltest = Globals.TrafficInformation.MaxBandwidthDown * 1000000;
                
                StaticLogger.logger.SendInfo($"SetBW button clicked, current BWLimits up: {ultest} dwn: {dltest}");

                Color bkcolor = System.Windows.Media.Color.FromArgb(255,255, 255, 255);
                Color foreColor = System.Windows.Media.Color.FromArgb(255, 34, 37, 41);

                // The URL comes from the SpeedTestURL config attribute, falling back to
                // KUIHelper.SPEEDTESTCUSTOMURL; ultest and dltest go in by ref and hold the
                // measured results afterward.
                var ret =  SpeedtestCustom.SpeedTest.RunWPF(Application.Current.MainWindow, bkcolor, foreColor, ServiceHelper.GetConfigAttributeString("SpeedTestURL", KUIHelper.SPEEDTESTCUSTOMURL), dotestupload: true,dotestdownload: true, ref ultest,ref dltest);
              

                if (ret)
                {
                    StaticLogger.logger.SendInfo("got speedtest results "+ultest.ToString()+" "+ dltest.ToString());
                }
                
                // Results of 0 or 1 are rejected even on success; note SetBWLimits takes download
                // first, then upload.
                if (ret && dltest > 1 && ultest > 1)
                {
                    Globals.MainHelper.SetBWLimits(dltest,ultest);
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError("Exception occured during BtnSetBW_Click " + ex.Message);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null && DataContext.GetType() == (typeof(SettingsViewModel)))
            {
                (DataContext as SettingsViewModel).Dispose();
                return;
            }
        }
    }
}
