/*
 * Runs a background loop that refreshes application state. Each pass checks that the main window
 * and Globals.MainHelper exist, records whether the window is minimized, then runs a fixed list of
 * refresh calls on the window's dispatcher. The first successful pass also runs one-time
 * initialization; later passes fetch updates instead. Between passes it waits 5 seconds, or 30
 * while the window is minimized. StartThread and StopThread share the _cancelRequested and
 * _threadRunning flags, and a stop takes effect only when the loop next checks the flag after its
 * wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using UIUtils;
using Killer.DataAccess;

namespace Killer.DataAccess
{
    /// <summary>
    /// various bits that need to routinely get updated, get handled in this thread
    /// </summary>
    public class UpdateThread
    {
        /// <summary>
        /// Set by StopThread and cleared by StartThread; the loop checks it once per pass, at the
        /// top.
        /// </summary>
        bool _cancelRequested;
        /// <summary>
        /// Set while the loop runs and cleared when it exits, so StartThread does not start a
        /// second loop.
        /// </summary>
        bool _threadRunning;
        bool _isActiveWindow;
        /// <summary>
        /// Stays true until a pass completes the three one-time initialization calls.
        /// </summary>
        bool _isThisInitLoop = true;
        /// <summary>
        /// Read from Application.Current when this object is constructed; if it is null, the loop
        /// exits on its first pass.
        /// </summary>
        public Window mainWindow = Application.Current.MainWindow;

        public void StartThread()
        {
            // Clearing this before the running check means that calling StartThread after
            // StopThread, while the loop is still waiting, cancels the pending stop and the
            // existing loop keeps going.
            _cancelRequested = false;

            if (_threadRunning)
            {
                return;
            }

            var newThread = new Thread(new ThreadStart(async () =>
            {
                _threadRunning = true;
                Console.WriteLine("Starting main update Thread");

                while (!_cancelRequested)
                {
                    try
                    {
                        if (!IsBareMinimumPreReqs())
                        {
                            // Leaving the loop clears _threadRunning, so a later StartThread
                            // starts the updates again.
                            break;
                        }

                        mainWindow.Dispatcher.Invoke(() =>
                        {
                            // Normal and maximized both count as active; only minimized selects
                            // the longer wait.
                            _isActiveWindow = !(mainWindow.WindowState == WindowState.Minimized);
                        });
                    }
                    catch (Exception)
                    {
                        // Errors in the check above are logged, and the pass continues to the
                        // refresh step.
                        UIUtils.StaticLogger.logger.SendError("Exception in UpdateThread");
                    }

                    try
                    {
                        // All refreshes run synchronously on the UI thread in one Invoke. An
                        // exception in any call skips the remaining calls for this pass and is
                        // logged with its message; the next pass starts over.
                        mainWindow.Dispatcher.Invoke(() =>
                        {
                            GeneralStatusUpdates();
                            Globals.MainHelper.UpdateApplicationList();
                            Globals.MainHelper.UpdateAccessPointList();
                            Globals.MainHelper.UpdateCategoryList();
                            Globals.MainHelper.UpdateTrafficInfo();
                            Globals.NetworkInterfaceTable.GetInterfaceInfo();
                            Globals.MainHelper.GetDoubleShotInfo();
                            Globals.Analytics.checkForDBEvents();
                            Globals.StatisticsInfo.Update();
                            Globals.BluetoothInfo.UpdateBluetooth();
                            Globals.NotificationTbl.UpdateHiddenNotifications();
                            Globals.MainHelper.UpdateStatusCheckMarks();
                            // The flag is cleared only after all three initialization calls
                            // return, so if one throws, the whole initialization runs again on the
                            // next pass.
                            if (_isThisInitLoop)
                            {
                                Globals.MainHelper.InitGameFastServices();
                                Globals.MainHelper.UpdateConfigValues();
                                Globals.MainHelper.SubscribeToBTAnalyticsEvents(AnalyticsAccessHelper.analytics);
                                _isThisInitLoop = false;
                            }
                            else
                            {
                                Globals.MainHelper.GetGameFastUpdates();
                            }

                            // VR information is refreshed only when all settings are visible and a
                            // VR hotspot value exists.
                            if (Globals.AllSettingsVisible && ServiceHelper.VRModeMobileHotspot != null)
                            {
                                Globals.VRInformation.UpdateInfo();
                            }

                            // Overclocking page related updates
                            if (Globals.ISOHelper.ShowOverclockingPage)
                            {
                                // Called on every pass for as long as the page is shown.
                                Globals.ISOHelper.InitializeHelperSvcClientAsync();
                            }
                        });
                    }
                    catch(Exception e)
                    {
                        UIUtils.StaticLogger.logger.SendError("Exception in updateThread - " + e.Message);
                    }

                    if (_isActiveWindow)
                    {
                        await Task.Delay(5000);
                    }
                    else
                    {
                        await Task.Delay(30000);
                    }
                }

                _threadRunning = false;
            }))
            {IsBackground = true };

            newThread.SetApartmentState(System.Threading.ApartmentState.STA);
            newThread.Start();
        }

        public void StopThread()
        {
            _cancelRequested = true;
        }

        /// <summary>
        /// Returns false, after writing the reason to the console, when either object the loop
        /// depends on is missing; the loop then stops.
        /// </summary>
        bool IsBareMinimumPreReqs()
        {
            if (mainWindow == null)
            {
                Console.WriteLine("mainWindow is null");
                return false;
            }

            if (Globals.MainHelper == null)
            {
                Console.WriteLine("UIUtils helper is null");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the status flags from scratch on each pass and passes them on only when they
        /// differ from the saved status.
        /// </summary>
        void GeneralStatusUpdates()
        {
            Globals.StatusFlags statusFlags = Globals.StatusFlags.NONE;

            //retry service connection if lost
            Globals.MainHelper.CheckServiceStatus(false);
            Globals.MainHelper.CheckForPopupsNeeded();

            // While the service is disconnected, the network and BWC checks are skipped. The
            // disabled-services grid is shown only the first time, guarded by
            // ShowedDisabledServicesWindow.
            if (!Globals.MainHelper.isServiceConnected())
            {
                if (!Globals.mainViewModel.ShowedDisabledServicesWindow)
                {
                    Globals.mainViewModel.ShowedDisabledServicesWindow = true;
                    Globals.mainViewModel.ShowDisabledServicesGrid = true;
                }
                statusFlags |= Globals.StatusFlags.SERVICE_DISCONNECTED;
                UIUtils.StaticLogger.logger.SendWarn("Service Disconnected ...");
            }
            else
            {
                if (!Globals.MainHelper.isNetworkConnected())
                {
                    statusFlags |= Globals.StatusFlags.NETWORK_DISCONNECTED;
                    UIUtils.StaticLogger.logger.SendWarn("Network Disconnected ...");
                }
                if (!Globals.MainHelper.isBWCEnabled())
                {
                    statusFlags |= Globals.StatusFlags.BWC_DISABLED;
                    UIUtils.StaticLogger.logger.SendWarn("BWC disabled ...");
                }
            }
            if (!Globals.MainHelper.kaps.isServiceRunning())
            {
                statusFlags |= Globals.StatusFlags.KAPS_DISCONNECTED;
                UIUtils.StaticLogger.logger.SendWarn("KAPS Disconnected ...");
            }
            else
            {
                // Wi-Fi disabled takes precedence: the missing-interface flag is set only when
                // Wi-Fi is not disabled. The VPN check runs in either case.
                if (Globals.MainHelper.kaps.isWifiDisabled())
                {
                    statusFlags |= Globals.StatusFlags.WIFI_DISABLED;
                    UIUtils.StaticLogger.logger.SendInfo("WIFI Disabled ...");
                }
                else if (Globals.MainHelper.kaps.isWifiInterfaceMissing())
                {
                    statusFlags |= Globals.StatusFlags.WIFI_MISSING;
                    UIUtils.StaticLogger.logger.SendInfo("No Wifi Interface found ...");
                }
                if (Globals.MainHelper.kaps.isVPNInhibited())
                {
                    statusFlags |= Globals.StatusFlags.VPN_INHIBITED;
                    UIUtils.StaticLogger.logger.SendInfo("VPN Inhibited ...");
                }
            }

            // Equal flags skip the update, so an unchanged status is not re-applied on each pass.
            if (statusFlags != Globals.MainHelper.SavedStatus)
            {
                Globals.MainHelper.UpdateStatusFlags(statusFlags);
            }
        }
    }

    
}
