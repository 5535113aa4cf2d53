/*
 * Shows one access-point group and keeps its GroupConnected flag in step with the connected SSID
 * of the global access point table. The flag is recomputed whenever GroupName changes, through the
 * dependency property callback, and whenever the table reports a ConnectedSSID change. Both paths
 * compare the names case-insensitively. Clicking the connect checkbox asks the shared table to
 * connect to the group's SSID. The constructor subscribes to the table, and unloading unsubscribes
 * and disposes the data context when it is exactly an IntelligenceEngineViewModel.
 */
using Killer.MVVM.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using UIUtils;

namespace Killer.MVVM.Views.Components
{
	/// <summary>
	/// Interaction logic for AccessPointGroupComponent.xaml
	/// </summary>
	public partial class AccessPointGroupComponent : UserControl
	{
		public AccessPointGroupComponent()
		{
			InitializeComponent();
			// The table is shared, so this subscription keeps the control referenced by the table
			// until Unloaded removes it.
			Killer.DataAccess.Globals.APTable.PropertyChanged += APTable_PropertyChanged;
		}

		private void APTable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ConnectedSSID")
			{
				// Example: ConnectedSSID "HomeNet" and GroupName "homenet" set the flag to true.
				GroupConnected = String.Equals(Killer.DataAccess.Globals.APTable.ConnectedSSID, this.GroupName, StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>
		/// The default is an empty string, and every change runs UpdateGroup so the flag follows
		/// the new name.
		/// </summary>
		public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(AccessPointGroupComponent), new PropertyMetadata("", new PropertyChangedCallback(UpdateGroup)));

		public string GroupName
		{
			get { return (string)GetValue(GroupNameProperty); }
			set { SetValue(GroupNameProperty, value); }
		}

		public static readonly DependencyProperty GroupConnectedProperty = DependencyProperty.Register("GroupConnected", typeof(bool), typeof(AccessPointGroupComponent), new PropertyMetadata((PropertyChangedCallback)null));

		public bool GroupConnected
		{
			get { return (bool)GetValue(GroupConnectedProperty); }
			set { SetValue(GroupConnectedProperty, value); }
		}

		public void GroupUpdateConnected()
		{
			GroupConnected = String.Equals(Killer.DataAccess.Globals.APTable.ConnectedSSID, this.GroupName, StringComparison.OrdinalIgnoreCase);
			StaticLogger.logger.SendVerbose($"{GroupName} is connected? {GroupConnected} with currentSSID = {Killer.DataAccess.Globals.APTable.ConnectedSSID}");
		}

		private static void UpdateGroup(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as AccessPointGroupComponent).GroupUpdateConnected();
		}

		private void ChkboxConnect_Click(object sender, RoutedEventArgs e)
		{
			StaticLogger.logger.SendWarn("groupconnect clicked");
			Killer.DataAccess.Globals.APTable.ConnectToSSID(GroupName);
		}

		private void userControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// Detaches from the shared table so it stops updating this control.
			Killer.DataAccess.Globals.APTable.PropertyChanged -= APTable_PropertyChanged;
			if (this.DataContext != null && this.DataContext.GetType() == typeof(IntelligenceEngineViewModel))
			{
				(this.DataContext as IntelligenceEngineViewModel).Dispose();
			}
		}
	}

}
