/*
 * A settings panel that starts or stops VR mode through Globals.VRInformation. When it unloads, it
 * disposes its data context if that context is exactly a SettingsViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Killer.DataAccess;
using Killer.MVVM.ViewModels;

namespace Killer.MVVM.Views.Components
{
    public partial class VRModeSettings : UserControl
	{
		public VRModeSettings()
		{
			InitializeComponent();
		}

		private void btnStartVR_Click(object sender, RoutedEventArgs e)
		{
			// The SSID and password are copied from the text boxes into the shared model before
			// UserToggleVRMode is called, so they are already in place when that call runs.
			Globals.VRInformation.VRModel.SSID = txtInputSSID.Text;
			Globals.VRInformation.VRModel.Password = txtInputPW.Text;
			Globals.VRInformation.UserToggleVRMode(toenable: true);
		}

		private void btnStopVR_Click(object sender, RoutedEventArgs e)
		{
			Globals.VRInformation.UserToggleVRMode(toenable: false);
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (base.DataContext != null && base.DataContext.GetType() == typeof(SettingsViewModel))
			{
				((SettingsViewModel)base.DataContext).Dispose();
			}
		}
	}
}
