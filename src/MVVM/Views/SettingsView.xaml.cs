/*
 * Code-behind for the settings view. It copies its visibility into a global flag, opens a policy
 * page through the shell, and disposes its SettingsViewModel on unload.
 */
using Killer.MVVM.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using UIUtils;
using Killer.MVVM.Models;
using static Killer.DataAccess.Globals;

namespace Killer.MVVM.Views
{
	/// <summary>
	/// Interaction logic for SettingsView.xaml
	/// </summary>
	public partial class SettingsView : UserControl
	{
		public SettingsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs on every visibility change, so the global flag follows both showing and hiding.
		/// </summary>
		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			Killer.DataAccess.Globals.AllSettingsVisible = userControl.IsVisible;
		}

		private void AIPolicyLinkClick(object sender, RoutedEventArgs e)
		{
			// UseShellExecute lets the shell choose the handler for the address.
			Process.Start(new ProcessStartInfo("https://www.ai-policy.example/responsible-ai.html") { UseShellExecute = true });
		}

		private void userControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (this.DataContext != null && this.DataContext.GetType() == typeof(SettingsViewModel))
			{
				(this.DataContext as SettingsViewModel).Dispose();
			}
		}
	}




}
