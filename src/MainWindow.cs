/*
 * Hosts the main application window: it loads the theme dictionaries and the chart font, wires the
 * settings panels and theme radio buttons, and listens for tray-app messages over an IPC helper. A
 * theme change goes from a radio button's Checked handler, which saves the choice, into
 * ChangeTheme. ChangeTheme swaps the merged resource dictionary and updates the title bar and
 * listeners. ThemeList, _CurrThemeIndex and _isDarkmode are shared between these steps. Closing
 * either hides the window to the tray or shuts everything down, depending on _isReallyClosing and
 * a registry value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Win32;
using static System.Windows.Forms.AxHost;
using System.Security.Cryptography;
using System.Windows.Controls;
using System.ComponentModel;
using Application = System.Windows.Application;
using Killer.Toasts;
using Microsoft.Toolkit.Uwp.Notifications;
using KillerNetworkServiceLib;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Killer.DataAccess;
using static Killer.DataAccess.Globals;
using System.Net.NetworkInformation;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using SkiaSharp;
using System.Globalization;
using UIUtils;
using ServiceHelper = UIUtils.ServiceHelper;
using Killer.MVVM.Views;
using Killer.MVVM.Views.Components;
using Killer.MVVM.ViewModels;

namespace Killer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static so every window shares one instance of each dictionary; setupThemes only sets
        /// their Source, and ChangeTheme merges them into application resources.
        /// </summary>
        public static ResourceDictionary darkTheme = new ResourceDictionary();
        public static ResourceDictionary lightTheme = new ResourceDictionary();
        public static ResourceDictionary HCTheme = new ResourceDictionary();

        /// <summary>
        /// Must match the position of HCTheme in ThemeList (dark 0, light 1, high contrast 2).
        /// </summary>
        static int HIGHCONTRASTINDEX = 2;

        /// <summary>
        /// Only member is the attribute passed to DwmSetWindowAttribute by ChangeTitleBar to switch
        /// the title bar between dark and light.
        /// </summary>
        private enum DWMWINDOWATTRIBUTE
        {
            DWMWA_USE_IMMERSIVE_DARK_MODE = 20,
        }

        [DllImport("Dwmapi.dll", CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern int DwmSetWindowAttribute(
        IntPtr hwnd,
        DWMWINDOWATTRIBUTE attribute,
        [In] ref Boolean pvAttribute,
        int cbAttribute);

        [DllImport("UXTheme.dll", EntryPoint = "#138", SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool ShouldSystemUseDarkMode();

        /// <summary>
        /// Index into ThemeList of the dictionary currently merged; it starts at 0, so the first
        /// ChangeTheme tries to remove darkTheme even if it was never added.
        /// </summary>
        private int _CurrThemeIndex;
        private List<ResourceDictionary> ThemeList;
        private NotifyIcon _notifyIcon;
        private bool _isDarkmode;
        /// <summary>
        /// Once true it is never reset; OnClosing then skips the tray check and lets the window
        /// really close.
        /// </summary>
        private bool _isReallyClosing = false;

        // IPC Helper for tray app communication
        private IpcMessageHelper _ipcHelper;
        /// <summary>
        /// Message names registered with the IPC helper and compared by value in
        /// OnIpcMessageReceived.
        /// </summary>
        private const string TRAYAPP_CLOSE = "KILLER_CLOSE";
        private const string TRAYAPP_RESTORE = "KILLER_RESTORE";

        public MainWindow()
        {
            // Built first because ChangeTheme indexes this list, and the radio-button handlers can
            // call it later in this constructor.
            ThemeList = new List<ResourceDictionary> { darkTheme, lightTheme, HCTheme };

            // Static event, so this lambda keeps a reference to this window for the life of the
            // process.
            NavBarItem.RequestFocusMainContent += () =>
            {
                MainContent.Focus();
            };

            // Configured before InitializeComponent so the global chart typeface is in place
            // before the XAML creates any chart controls.
            SetupLiveChartsFont();

            // Gives the theme dictionaries their Source before any of them is merged.
            setupThemes();

            // InitializeComponent
            InitializeComponent();

            // Initialize IPC helper
            _ipcHelper = new IpcMessageHelper(this);
            // Both names are registered before subscribing, so a restore or close request can
            // reach OnIpcMessageReceived as soon as the helper delivers it.
            _ipcHelper.RegisterMessage(TRAYAPP_CLOSE);
            _ipcHelper.RegisterMessage(TRAYAPP_RESTORE);
            _ipcHelper.IpcMessageReceived += OnIpcMessageReceived;

            // call init from here for startup needs of it
            MainHelper.Initialize();
            // Subscribed after Initialize, so the handler is not attached while initialization
            // runs.
            MainHelper.HighContrastChanged += MainHelper_HighContrastChanged;
            // The update thread is given this window before it starts.
            Globals.updateThread.mainWindow = this;
            Globals.updateThread.StartThread();

            // Log startup event
            StaticLogger.eTWForPDHS.SendInfo(UIStateMessage.ApplicationStart);

            // setup handlers for opening and closing of settings
            HeaderComponent.btnSettings.Click += BtnSettings_Click;
            // The settings handlers are attached here, after InitializeComponent, because the
            // component fields are null before it runs.
            QuickSettingsComponent.BtnCloseQuickSettings.Click += BtnCloseQuickSettings_Click;
            QuickSettingsComponent.BtnShowAllSettings.Click += BtnShowAllSettings_Click;
            QuickSettingsComponent.BtnResetAllSettings.Click += BtnResetAllSettings_Click;

            // These must be subscribed before SetActiveUITheme below, since checking a button is
            // what saves the choice and applies the theme through ChangeTheme.
            QuickSettingsComponent.RBThemeDark.Checked += RBThemeDark_Checked;
            QuickSettingsComponent.RBThemeLight.Checked += RBThemeLight_Checked;
            QuickSettingsComponent.RBThemeMidnight.Checked += RBThemeMidnight_Checked;

            AllSettingsComponent.BtnHideAllSettings.Click += BtnHideAllSettings_Click;

            MainHelper.UIThemeAutoChanged += MainHelper_UIThemeAutoChanged;
            // The stored value is cast straight to UIColorTheme; a value outside Dark, Light or
            // Midnight only logs errors in SetActiveUITheme, and no theme is applied.
            int savedTheme = MainHelper.GetUISkinConfigAttribute((int)ServiceHelper.UISkinConfigAttribute.UIColorMode);
            SetActiveUITheme((UIUtils.SharedUIHelper.UIColorTheme)savedTheme);

            // Sets the starting band selection in the settings panel.
            AllSettingsComponent.IntelligenceEngineSettingsComponent.RBBand24.IsChecked = true;
 
        }


        /// <summary>
        /// Raised by ChangeTheme after a dark or light theme has been applied, so listeners can
        /// refresh colors.
        /// </summary>
        public event Action ThemeChanged;

        public void OnThemeChanged()
        {
            ThemeChanged?.Invoke();
        }

        /// <summary>
        /// Applies a theme indirectly by checking its radio button, which runs that button's
        /// Checked handler. For example, Light checks RBThemeLight, and RBThemeLight_Checked saves
        /// Light and calls ChangeTheme(1).
        /// </summary>
        private void SetActiveUITheme(UIUtils.SharedUIHelper.UIColorTheme Theme)
        {
            System.Windows.Controls.RadioButton rb = null;

            StaticLogger.logger.SendVerbose("SetActiveUITheme UIColorTheme " + Theme + " START"); 

            // find out which button needs to be checked
            switch (Theme)
            {
                case UIUtils.SharedUIHelper.UIColorTheme.Dark:
                    rb = QuickSettingsComponent.RBThemeDark;
                    break;

                case UIUtils.SharedUIHelper.UIColorTheme.Light:
                    rb = QuickSettingsComponent.RBThemeLight;
                    break;
                // Midnight gets its own button, but its handler picks the dictionary index from
                // CheckWindowsUIMode rather than a fixed number.
                case UIUtils.SharedUIHelper.UIColorTheme.Midnight:
                    rb = QuickSettingsComponent.RBThemeMidnight;
                    break;
                default:
                    StaticLogger.logger.SendError("ERROR: received unexpected UIColorTheme " + Theme);
                    break;
            }

            // validate valid button found
            if (rb == null)
            {
                // Reached only through the default case, so an unknown theme leaves the current
                // theme and the radio buttons unchanged.
                StaticLogger.logger.SendError("ERROR: received NULL RadioButton for UIColorTheme " + Theme);
                return;
            }

            // If the RadioButton is already checked, toggle it off first
            if (rb.IsChecked == true)
            {
                // Checked fires only on a change to true, so a button that is already checked is
                // first cleared. Setting it again then reruns its handler and reapplies the theme,
                // for example after high contrast is turned off.
                rb.IsChecked = false;
            }

            rb.IsChecked = true;
        }

        /// <summary>
        /// bOn true forces the high-contrast dictionary; false restores the saved theme through its
        /// radio button, which saves it again as a side effect.
        /// </summary>
        private void MainHelper_HighContrastChanged(object sender, bool bOn)
        {
            if (bOn)
            {
                ChangeTheme(HIGHCONTRASTINDEX);
            }
            else
            {
                int savedTheme = MainHelper.GetUISkinConfigAttribute((int)ServiceHelper.UISkinConfigAttribute.UIColorMode);
                SetActiveUITheme((UIUtils.SharedUIHelper.UIColorTheme)savedTheme);
            }
        }

        private void BtnResetAllSettings_Click(object sender, RoutedEventArgs e)
        {
            // warning for reset will be displayed in JS
            StaticLogger.logger.SendVerbose("ResetAllSettings user click START");
            // The reset runs first, then Midnight is selected (saving it as the theme), then
            // config values are refreshed, so the refresh sees the reset settings.
            MainHelper.ResetAllSettings();
             SetActiveUITheme(UIUtils.SharedUIHelper.UIColorTheme.Midnight);
            MainHelper.UpdateConfigValues();
            StaticLogger.logger.SendVerbose("ResetAllSettings user click FINISHED");
        }

        /// <summary>
        /// Saves Midnight as the theme, then applies whatever index CheckWindowsUIMode returns for
        /// a Dark default; that index must be 0–2 for ChangeTheme.
        /// </summary>
        private void RBThemeMidnight_Checked(object sender, RoutedEventArgs e)
        {
            MainHelper.SetUISkinConfigAttribute((int)UIUtils.SharedUIHelper.UIColorTheme.Midnight);

            int osIndex = UIUtils.SharedUIHelper.CheckWindowsUIMode(UIUtils.SharedUIHelper.UIColorTheme.Dark);

            ChangeTheme(osIndex);
        }

        private void RBThemeLight_Checked(object sender, RoutedEventArgs e)
        {
            // Save light theme setting and change theme
            MainHelper.SetUISkinConfigAttribute((int)UIUtils.SharedUIHelper.UIColorTheme.Light);

            // 1 is lightTheme's position in ThemeList.
            ChangeTheme(1);
        }

        private void RBThemeDark_Checked(object sender, RoutedEventArgs e)
        {
            MainHelper.SetUISkinConfigAttribute((int)UIUtils.SharedUIHelper.UIColorTheme.Dark);
            // 0 is darkTheme's position in ThemeList.
            ChangeTheme(0);
        }

        /// <summary>
        /// Toggles only the all-settings panel and leaves the quick-settings panel as it is.
        /// </summary>
        private void BtnShowAllSettings_Click(object sender, RoutedEventArgs e)
        {
            // if the All Settings view is visible already, just hide it
            if (AllSettingsComponent.Visibility == Visibility.Visible)
            {
                AllSettingsComponent.Visibility = Visibility.Collapsed;
            }
            else // else show it
            {
                AllSettingsComponent.Visibility = Visibility.Visible;
            }

            return;

        }

        private void BtnHideAllSettings_Click(object sender, RoutedEventArgs e)
        {
            // Returns from the full settings view to the quick-settings view.
            QuickSettingsComponent.Visibility = Visibility.Visible;
            AllSettingsComponent.Visibility = Visibility.Collapsed;
        }

        private void BtnCloseQuickSettings_Click(object sender, RoutedEventArgs e)
        {
            // Hides both panels so no settings view stays open.
            QuickSettingsComponent.Visibility = Visibility.Collapsed;
            AllSettingsComponent.Visibility = Visibility.Collapsed;
        }

        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            ShowQuickSettings();
        }

        public void ShowQuickSettings()
        {
            // Always opens the quick view with the full view collapsed, whichever was showing
            // before.
            QuickSettingsComponent.Visibility = Visibility.Visible;
            AllSettingsComponent.Visibility = Visibility.Collapsed;
        }

        public void setupThemes()
        {
            //dark theme
            darkTheme.Source = new Uri("Themes/DarkTheme.xaml", UriKind.Relative);
            //light theme
            lightTheme.Source = new Uri("Themes/LightTheme.xaml", UriKind.Relative);

            //High Contrast theme
            HCTheme.Source = new Uri("Themes/HighContrast.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Swaps the merged theme dictionary for ThemeList[themeIndex]; an index outside 0–2 throws
        /// from the list indexer before anything changes. High contrast overrides the requested
        /// index.
        /// </summary>
        public void ChangeTheme(int themeIndex)
        {
            StaticLogger.logger.SendVerbose("ChangeTheme ThemeIndex " + themeIndex + ", _isDarkmode " + _isDarkmode);
            // While the OS is in high contrast, any request becomes index 2. HCTheme's Source is
            // assigned again here so the dictionary is loaded afresh.
            if (MainHelper.isHighContrast())
            {
                themeIndex = HIGHCONTRASTINDEX;
                HCTheme.Source = new Uri("Themes/HighContrast.xaml", UriKind.Relative);
            }

            // Removing a dictionary that is not in the collection does nothing, so the first call
            // is harmless even though nothing was merged yet.
            Application.Current.Resources.MergedDictionaries.Remove(ThemeList[this._CurrThemeIndex]);
            Application.Current.Resources.MergedDictionaries.Add(ThemeList[themeIndex]);
            // Stored before the early return, so the next call removes the right dictionary even
            // for high contrast.
            this._CurrThemeIndex = themeIndex;

            // For index 2 the method returns here: the title bar, the SetTheme call and
            // ThemeChanged keep their previous dark or light state.
            if (themeIndex == 0) _isDarkmode = true;
            else if (themeIndex == 1) _isDarkmode = false;
            else return;

            ChangeTitleBar(_isDarkmode);
            // Reports the applied dark/light index (0 or 1) through kaps.
            MainHelper.kaps.SetTheme((ulong)themeIndex);
            OnThemeChanged();
        }

        /// <summary>
        /// EnsureHandle creates the native window if it does not exist yet, so the attribute can be
        /// set even before the window is shown. The HRESULT is only logged.
        /// </summary>
        void ChangeTitleBar(bool darkmodeEnabled)
        {
            bool bValue;

            IntPtr hWnd = new WindowInteropHelper(this).EnsureHandle();
            bValue = darkmodeEnabled;
            int hResult = DwmSetWindowAttribute(hWnd, DWMWINDOWATTRIBUTE.DWMWA_USE_IMMERSIVE_DARK_MODE, ref bValue, Marshal.SizeOf<bool>());
            StaticLogger.logger.SendVerbose("ChangeTitleBar DwmSetWindowAttribute " + hResult + ", darkmodeEnabled " + darkmodeEnabled);
        }

        /// <summary>
        /// Shuts down background work and service connections in order. The light-effect thread is
        /// only joined at the end, so the other cleanup runs while it finishes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            StaticLogger.logger.SendVerbose("MainWindow Window_Closing starting");

            // Stop Alririo Light effect
            System.Threading.Thread lightThread = Globals.MainHelper.StopAlririoLightEffect();

            // Stopped before the service shutdown below.
            Globals.updateThread.StopThread();

            // Group boost is set to manual off before the service is shut down.
            ServiceHelper.SetGroupBoostEnabledState(GroupBoostState.GROUPBOOSTSTATE_MANUAL_OFF);

            // Cleanup analytics
            Globals.Analytics.Cleanup();

            // Cleanup tray icon
            Globals.TrayIcon?.Dispose();

            // VR mode is stopped only when a mobile hotspot object exists.
            if (ServiceHelper.VRModeMobileHotspot != null)
            {
                MainHelper.StopVrMode();
            }

            MainHelper.ServiceShutdown();

            // release Killer Client SDK
            if (ISOClientSDKSingletonConnection.IsInstanceCreated)
            {
                // Closed only if the singleton was ever created, so closing does not create a new
                // instance.
                ISOClientSDKSingletonConnection.Instance.CloseChannel();
            }

            if (lightThread != null)
            {
                // Blocks the closing window until the light thread ends; a null result means there
                // is no thread to wait for.
                lightThread.Join();
            }

            StaticLogger.logger.SendVerbose("MainWindow Window_Closing finished");
        }

        /// <summary>
        /// Setting the flag before Close makes OnClosing skip the tray check and really close.
        /// </summary>
        public void ExitApplication()
        {
            _isReallyClosing = true;
            Close();
            // Explicitly shutdown the application to ensure proper exit
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Decides between hiding to the tray and closing. If the registry value is 1 the window is
        /// hidden and the close is cancelled; otherwise, or if reading it fails, it closes.
        /// base.OnClosing raises the Closing event, so its handlers run only on the real-close
        /// branch.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!_isReallyClosing)
            {
                // Only exit application if settings are customized
                // Otherwise, let the startup app (System Tray app) continue running
                _isReallyClosing = !IsSettingsCustomized();

                // Ensure tray app is running since we're hiding instead of closing the UI
                TrayAppManager.EnsureTrayAppRunning();
            }

            // The log and telemetry differ by branch: closing sends ApplicationClosePowerOn,
            // hiding sends ApplicationClosePowerOff.
            if (_isReallyClosing)
            {
                StaticLogger.logger.SendVerbose("MainWindow OnClosing _isReallyClosing is true, closing application");
                StaticLogger.eTWForPDHS.SendInfo(UIStateMessage.ApplicationClosePowerOn);
                base.OnClosing(e);
            }
            else
            {
                // User closed via X button or Alt+F4, hide to tray instead
                e.Cancel = true;
                // Cancelling keeps the window object alive, so the tray restore message can show
                // it again.
                StaticLogger.eTWForPDHS.SendInfo(UIStateMessage.ApplicationClosePowerOff);
                Hide();
            }
        }

        /// <summary>
        /// A minimize becomes a hide, so the window leaves the taskbar; the base call still runs so
        /// StateChanged is raised.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            // Handle minimize to tray
            if (this.WindowState == WindowState.Minimized)
            {
                StaticLogger.eTWForPDHS.SendInfo(UIStateMessage.ApplicationMinimize);
                Hide();
            }

            base.OnStateChanged(e);
        }

        /// <summary>
        /// Each activation sends the ApplicationStart telemetry again and calls Show. Exceptions
        /// from Show are logged and not rethrown.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            StaticLogger.logger.SendVerbose("$$$Got Main Window Activated event -- calling Show()");

            try
            {
                StaticLogger.eTWForPDHS.SendInfo(UIStateMessage.ApplicationStart);
                Show();
            }
            catch (Exception exception)
            {
                StaticLogger.logger.SendError("exception in Window_activated " + exception.Message);
            }
        }

        /// <summary>
        /// Any automatic theme change selects Midnight, which in turn picks its index from the OS
        /// mode.
        /// </summary>
        public void MainHelper_UIThemeAutoChanged()
        {
            SetActiveUITheme(UIUtils.SharedUIHelper.UIColorTheme.Midnight);
        }

        /// <summary>
        /// The exact type is compared, so a subclass of MainViewModel as DataContext is not
        /// disposed here.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext.GetType() == typeof(MainViewModel))
            {
                (this.DataContext as MainViewModel).Dispose();
            }
        }

        /// <summary>
        /// Shows a window that has left the minimized state while still hidden, for example after a
        /// restore of a window hidden to the tray; the cast assumes the sender is this MainWindow.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            MainWindow w = sender as MainWindow;
            StaticLogger.logger.SendVerbose($"$$$Got Main Window Window_StateChanged event {e} state- {w.WindowState} isvis {w.IsVisible}");


           if (w.WindowState != WindowState.Minimized && w.IsVisible ==false)
           {
                StaticLogger.logger.SendVerbose("$$$Got Main Window Window_StateChanged event  -- calling Show()");
                try
                {
                    Show();
                }
                catch (Exception exception)
                {
                    StaticLogger.logger.SendError("exception in Window_StateChanged " + exception.Message);
                }
           }
        }


        /// <summary>
        /// Picks a chart typeface from the UI culture. Chinese is matched on the full culture name,
        /// the other languages on the two-letter code. For example zh-HK matches neither Chinese
        /// name and its code "zh" is not tested later, so it gets the bundled font file. Any
        /// exception is logged and chart fonts stay at the library default.
        /// </summary>
        private void SetupLiveChartsFont()
        {
            try
            {
                SKTypeface typefaceToUse = null;

                if (string.Equals(System.Globalization.CultureInfo.CurrentUICulture.Name, "zh-CN", StringComparison.OrdinalIgnoreCase) ||    // Chinese simple
                    string.Equals(System.Globalization.CultureInfo.CurrentUICulture.Name, "zh-Hans", StringComparison.OrdinalIgnoreCase))
                {
                    typefaceToUse = SKTypeface.FromFamilyName("Microsoft YaHei");
                }
                else if (string.Equals(System.Globalization.CultureInfo.CurrentUICulture.Name, "zh-TW", StringComparison.OrdinalIgnoreCase) ||    // Chinese (traditional)
                    string.Equals(System.Globalization.CultureInfo.CurrentUICulture.Name, "zh-Hant", StringComparison.OrdinalIgnoreCase))
                {
                    typefaceToUse = SKTypeface.FromFamilyName("Microsoft JhengHei");
                }

                else if (string.Equals(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, "ja", StringComparison.OrdinalIgnoreCase)) // Japanese 
                {
                    typefaceToUse = SKTypeface.FromFamilyName("Yu Gothic");
                }

                else if (string.Equals(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, "ko", StringComparison.OrdinalIgnoreCase)) // Korean 
                {
                    typefaceToUse = SKTypeface.FromFamilyName("Malgun Gothic");
                }

                else if (string.Equals(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, "ar", StringComparison.OrdinalIgnoreCase)) // Arabic 
                {
                    typefaceToUse = SKTypeface.FromFamilyName("Tahoma");
                }
                else if (string.Equals(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, "he", StringComparison.OrdinalIgnoreCase)) // Hebrew 
                {
                    typefaceToUse = SKTypeface.FromFamilyName("Arial");
                }
                else if (string.Equals(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, "th", StringComparison.OrdinalIgnoreCase)) // Thai 
                {
                    typefaceToUse = SKTypeface.FromFamilyName("Tahoma");
                }
                else
                {
                    // Relative path, so it is resolved against the process's current directory.
                    typefaceToUse = SKTypeface.FromFile("fonts/IntelOneReg.ttf"); // IntelOne
                }

                // Global configuration, applied to charts created after this call.
                LiveCharts.Configure(config =>
                    config.AddSkiaSharp().HasGlobalSKTypeface(typefaceToUse));
            }
            catch (Exception exception)
            {
                StaticLogger.logger.SendError("Exception when trying to set livechart / libskia font " + exception.Message);
            }
        }

        /// <summary>
        /// Handle IPC messages received from the tray app
        /// </summary>
        private void OnIpcMessageReceived(string messageName, IntPtr wParam, IntPtr lParam)
        {
            // The close branch calls ExitApplication, which already shuts down, then Shutdown
            // again. Unknown message names are ignored, and exceptions are logged rather than
            // thrown back to the IPC helper.
            try
            {
                if (messageName == TRAYAPP_CLOSE)
                {
                    StaticLogger.logger.SendVerbose("MainWindow - Received IPC message to close application.");
                    ExitApplication();
                    StaticLogger.logger.SendInfo("MainWindow - Gracefully exited application, closing window.");
                    Application.Current.Shutdown();
                }
                else if (messageName == TRAYAPP_RESTORE)
                {
                    StaticLogger.logger.SendVerbose("MainWindow - Received IPC message to restore application.");
                    // Restore is handed to the shared helper, which also handles a window hidden
                    // by OnClosing or OnStateChanged.
                    UIUtils.SharedUIHelper.RestoreAndActivateWindow(this, "MainWindow IPC Restore");
                }
            }
            catch (Exception exception)
            {
                StaticLogger.logger.SendError($"MainWindow - Exception in OnIpcMessageReceived for message '{messageName}': {exception.Message}");
            }
        }

        /// <summary>
        /// Check if settings have been customized (SettingsCustomized = 1 in registry)
        /// </summary>
        private bool IsSettingsCustomized()
        {
            try
            {
                // A missing value reads as the default 0, so customization counts only when the
                // value is exactly 1.
                int customized = RegistryHelper.GetRegKeyValue(@"SYSTEM\CurrentControlSet\Services\Killer Network Service\Parameters", "SettingsCustomized", 0);
                return customized == 1;
            }
            catch (Exception exception)
            {
                StaticLogger.logger.SendError("IsSettingsCustomized - Exception: " + exception.Message);
                // On a read error the settings count as not customized, which makes OnClosing
                // really close the window.
                return false;
            }
        }
    }
}
