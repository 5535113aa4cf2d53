/*
 * Message dialog whose text and up to three buttons are set in the constructor. Before the window
 * is shown, its title bar is switched to dark or light to match the app's configured colour mode.
 * Clicking a button records that button's position in btnPressedIndex and closes the window. A
 * caller reads that field after the window closes, and -1 means the window closed without any of
 * the three buttons being used.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using static Killer.KStringDB.KStringDB;

namespace Killer.MVVM.Views
{
    /// <summary>
    /// Interaction logic for PopUpWindow.xaml
    /// </summary>
    public partial class PopUpWindow : Window
    {
        /// <summary>
        /// Its only member is the attribute id that ChangeTitleBar hands to DwmSetWindowAttribute.
        /// </summary>
        private enum DWMWINDOWATTRIBUTE
        {
            DWMWA_USE_IMMERSIVE_DARK_MODE = 20
        }

        [return: MarshalAs(UnmanagedType.Bool)]
        [DllImport("UXTheme.dll", SetLastError = true, EntryPoint = "#138")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool ShouldSystemUseDarkMode();

        [DllImport("Dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attribute, [In] ref bool pvAttribute, int cbAttribute);

        /// <summary>
        /// Holds 0, 1 or 2 for the left, middle or right button once one is clicked. It stays -1 if
        /// the window is closed some other way, such as from the title bar.
        /// </summary>
        public int btnPressedIndex = -1;
        public PopUpWindow(string message, Window owner, List<string> btnStrList = null)
        {
            InitializeComponent();

            // If setting the owner fails, the failure is logged and the dialog is still built,
            // just without an owner.
            try
            {
                this.Owner = owner;
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendWarn("Exception: " + ex.Message);
            }

            SetActiveUITheme();

            if (btnStrList != null && btnStrList.Count > 0)
            {
                // The button count follows the list length. Three strings fill all three buttons
                // and two fill left and middle. Any other non-zero count, including four or more,
                // shows only the first string on the left button. Unused buttons are Hidden rather
                // than Collapsed, so they keep their layout space.
                if (btnStrList.Count == 3)
                {
                    this.btnLeft.Content = btnStrList[0];
                    this.btnMiddle.Content = btnStrList[1];
                    this.btnRight.Content = btnStrList[2];

                    this.btnLeft.Visibility = Visibility.Visible;
                    this.btnMiddle.Visibility = Visibility.Visible;
                    this.btnRight.Visibility = Visibility.Visible;
                }
                else if (btnStrList.Count == 2)
                {
                    this.btnLeft.Content = btnStrList[0];
                    this.btnMiddle.Content = btnStrList[1];

                    this.btnLeft.Visibility = Visibility.Visible;
                    this.btnMiddle.Visibility = Visibility.Visible;
                    this.btnRight.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.btnLeft.Content = btnStrList[0];

                    this.btnLeft.Visibility = Visibility.Visible;
                    this.btnMiddle.Visibility = Visibility.Hidden;
                    this.btnRight.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // With no list or an empty one, a single left button shows the OK string imported
                // from KStringDB.
                this.btnLeft.Content = OK;
                this.btnLeft.Visibility = Visibility.Visible;
                this.btnMiddle.Visibility = Visibility.Hidden;
                this.btnRight.Visibility = Visibility.Hidden;
            }
            this.msg.Text = message;
        }

        private void SetActiveUITheme()
        {
            // Reads the configured colour mode and resolves SystemDefault to the current Windows
            // setting first. Only an explicit Dark or Light result then changes the title bar.
            int skinMode = DataAccess.Globals.MainHelper.GetUISkinConfigAttribute((int)UIUtils.ServiceHelper.UISkinConfigAttribute.UIColorMode);
            bool darkSwitch = false;

            if (skinMode == (int)UIUtils.ServiceHelper.UIColorMode.SystemDefault)
            {
                skinMode = UIUtils.SharedUIHelper.CheckWindowsUIMode(UIUtils.SharedUIHelper.UIColorTheme.SystemDefault);
            }

            if (skinMode == (int)UIUtils.SharedUIHelper.UIColorTheme.Dark)
            {
                darkSwitch = true;
            }
            else if (skinMode == (int)UIUtils.SharedUIHelper.UIColorTheme.Light)
            {
                darkSwitch = false;
            }
            else
            {
                // Any other mode leaves the title bar as the system draws it.
                return;
            }

            ChangeTitleBar(darkSwitch);
        }

        private void ChangeTitleBar(bool darkmodeEnabled)
        {
            // EnsureHandle creates the native window handle if needed, because this runs from the
            // constructor before the window is shown and has no HWND yet.
            var hwnd = new WindowInteropHelper(this).EnsureHandle();
            bool darkmodeEnabled_local = darkmodeEnabled;
            // The attribute is passed by reference, hence the local copy. Marshal.SizeOf<bool>()
            // is 4, the size of the native BOOL the bool is marshalled as. The returned HRESULT is
            // only logged, not acted on.
            int result = DwmSetWindowAttribute(hwnd, DWMWINDOWATTRIBUTE.DWMWA_USE_IMMERSIVE_DARK_MODE, ref darkmodeEnabled_local, Marshal.SizeOf<bool>());
            UIUtils.StaticLogger.logger.SendVerbose(string.Format("ChangeTitleBar DwmSetWindowAttribute {0}, darkmodeEnabled {1}", result, darkmodeEnabled));
        }

        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The index is set before Close, so it is already in place for anything that
                // reacts to the window closing.
                btnPressedIndex = 0;
                this.Close();
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendWarn("Exception: " + ex.Message);
            }
        }

        private void btnMiddle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnPressedIndex = 1;
                this.Close();
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendWarn("Exception: " + ex.Message);
            }
        }

        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnPressedIndex = 2;
                this.Close();
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendWarn("Exception: " + ex.Message);
            }
        }
    }
}
