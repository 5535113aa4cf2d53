/*
 * Code-behind for the DoubleShot view, where the user switches the feature on or off, picks a mode
 * and assigns an interface to each priority in a list. Loaded handlers store the toggle, list view
 * and mode grid in fields, and the other handlers check those fields for null because they can
 * fire before every part has loaded. Column widths are rebuilt from the view model's interface
 * list when the list loads, when it resizes and when the view model raises ResetGridWidths. Radio
 * clicks write the chosen mode or interface into the shared DoubleShotInformation, and Apply
 * passes the priorities to MainHelper.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static Killer.DataAccess.Globals;
using Killer.MVVM.Models;
using Killer.MVVM.ViewModels;
using Killer.MVVM.Views.Components.Generic;
using UIUtils;

namespace Killer.MVVM.Views
{
	/// <summary>
	/// Interaction logic for DoubleShotView.xaml
	/// </summary>
	public partial class DoubleShotView : UserControl
	{
		/// <summary>
		/// These three fields are set by their Loaded handlers and stay null until those handlers
		/// run.
		/// </summary>
		private ToggleWithText _toggleDBSEnabled;
		private ListView _listView;
		private Grid _dbsModes;
		private DoubleShotViewModel viewModel;
		public DoubleShotView() {
			this.InitializeComponent();
		}

		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (_listView == null || _toggleDBSEnabled == null || _dbsModes == null)
				return;

			if (e.PropertyName == "ResetGridWidths") {
				ResetColumnWidths();
			}			
		}

		/// <summary>
		/// Runs only when there are exactly 6 columns. Columns 2 to 5 are filled in order from the
		/// interface list, and column 1 gets whatever width remains after 50 units of padding.
		/// Example: a list 650 wide with four interfaces of width 100 leaves 600 - 400 = 200 for
		/// column 1.
		/// </summary>
		private void ResetColumnWidths() {
			if (_listView == null)
				return;

			var gridView = _listView.View as GridView;
			var workingWidth = _listView.ActualWidth - 50; // 50 for the padding

			if (gridView != null) {
				var columns = gridView.Columns;
				if (columns.Count == 6) {
					// these values need to match the number of DBS live settings - up to 4 for now - see Model.DoubleShotInterfaceModel.cs

					// for example, with Wi-Fi, Ethernet and Mobile Broadband enabled:
					// there will be 5 interface columns, but one of them hidden
					// [INTERFACE][Wi - Fi][Ethernet][Mobile Broadband][hidden]
					// 
					// so we need one for the priority and one for each regular interface and the max is statically 6[0 to 5]
					for (int i = 2; i < columns.Count; i++) {


						// This prevents out of bound error when interfaces are missing. I.e. not a DBS system!
						if (viewModel.DoubleShotInterfaceList.Count < (i - 1)) {
							StaticLogger.logger.SendWarn($"In DBS view, not enough interfaces to fill columns. count should be 4, it is {viewModel.DoubleShotInterfaceList.Count}");
							columns[i].Width = 0;
							columns[i].Header = "";
							continue;
						}


						var interfaceModel = viewModel.DoubleShotInterfaceList[i - 2];

						columns[i].Width = interfaceModel.colWidth;
						columns[i].Header = interfaceModel.ColumnName;

						// Columns that were blanked out skip this step, so only filled columns
						// reduce the remaining width.
						workingWidth -= columns[i].Width;
					}

					columns[1].Width = workingWidth; // Whatever's left
				}

			}
		}

		/// <summary>
		/// Marks changes as pending and binds the priority to the first interface whose horizIndex
		/// matches. If no interface matches, the priority's interface becomes null. Nothing takes
		/// effect until Apply.
		/// </summary>
		private void SetInterfaceForPriority(DoubleShotPriorityModel prio, int newHorizIndex) {
			DoubleShotInformation.AreChangesPending = true;
			Console.WriteLine("Checked box for prio " + prio.Priority.ToString() + " for horizIndex " + newHorizIndex.ToString());

			prio.InterfaceModel = DoubleShotInformation.DblShotInterfaces.FirstOrDefault(x => x.horizIndex == newHorizIndex);
		}

		/// <summary>
		/// Each of the four click handlers stands for one column, horizIndex 0 to 3. The priority
		/// comes from the clicked button's DataContext, and only a click that leaves the button
		/// checked changes anything.
		/// </summary>
		private void CheckBox0_Clicked(object sender, RoutedEventArgs e) {
			var checkBox = sender as RadioButton;
			if (checkBox.IsChecked == true) {
				var origSource = e.Source as RadioButton;
				SetInterfaceForPriority(origSource.DataContext as DoubleShotPriorityModel, 0);
			}
		}

		private void CheckBox1_Clicked(object sender, RoutedEventArgs e) {
			var checkBox = sender as RadioButton;
			if (checkBox.IsChecked == true) {
				var origSource = e.Source as RadioButton;
				SetInterfaceForPriority(origSource.DataContext as DoubleShotPriorityModel, 1);
			}
		}

		private void CheckBox2_Clicked(object sender, RoutedEventArgs e) {
			var checkBox = sender as RadioButton;
			if (checkBox.IsChecked == true) {
				var origSource = e.Source as RadioButton;
				SetInterfaceForPriority(origSource.DataContext as DoubleShotPriorityModel, 2);
			}
		}

		private void CheckBox3_Clicked(object sender, RoutedEventArgs e) {
			var checkBox = sender as RadioButton;
			if (checkBox.IsChecked == true) {
				var origSource = e.Source as RadioButton;
				SetInterfaceForPriority(origSource.DataContext as DoubleShotPriorityModel, 3);
			}
		}

		/// <summary>
		/// Turning the feature off always disables the list. Turning it on re-enables the list only
		/// in manual mode, and in any other mode the list keeps its current state.
		/// </summary>
		private void ToggleDBSEnabled_ToggleClicked(object sender, bool isChecked) {
			DoubleShotInformation.SetDoubleShotEnabled(isChecked);

			_dbsModes.IsEnabled = isChecked;

			if (isChecked == false)
				_listView.IsEnabled = false;
			else if (DoubleShotInformation.Mode == ServiceHelper.MyMultiInterfaceMode.MyMultiInterfaceModeManual)
				_listView.IsEnabled = true;
		}

		private void btnApply_Click(object sender, RoutedEventArgs e) {
			MainHelper.ApplyCurrentDblShotPriorities();
		}

		private void ToggleDBSEnabled_Loaded(object sender, RoutedEventArgs e) {
			_toggleDBSEnabled = (ToggleWithText)sender;
		}

		private void ListView_Loaded(object sender, RoutedEventArgs e) {
			_listView = (ListView)sender;
			// The widths depend on ActualWidth, so they are computed once the list exists.
			ResetColumnWidths();
		}

		private void DBSModes_Loaded(object sender, RoutedEventArgs e) {
			_dbsModes = (Grid)sender;
		}

		private void rbAuto_Click(object sender, RoutedEventArgs e) {
			// Only a click that leaves the button checked changes the mode.
			if ((bool)((RadioButton)sender).IsChecked) {
				DoubleShotInformation.SetDoubleShotMode(ServiceHelper.MyMultiInterfaceMode.MyMultiInterfaceModeAuto);
			}
		}

		private void rbMax_Click(object sender, RoutedEventArgs e) {
			if ((bool)((RadioButton)sender).IsChecked) {
				DoubleShotInformation.SetDoubleShotMode(ServiceHelper.MyMultiInterfaceMode.MyMultiInterfaceModeMax);
			}
		}

		private void rbManual_Click(object sender, RoutedEventArgs e) {
			if ((bool)((RadioButton)sender).IsChecked) {
				DoubleShotInformation.SetDoubleShotMode(ServiceHelper.MyMultiInterfaceMode.MyMultiInterfaceModeManual);
			}
		}

		/// <summary>
		/// Fires on both check and uncheck, so the list is editable only while the feature is on
		/// and Manual is checked.
		/// </summary>
		private void rbManual_CheckedUnchecked(object sender, RoutedEventArgs e) {
			if (_toggleDBSEnabled == null || _listView == null)
				return;

			if (_toggleDBSEnabled.IsToggleChecked)
				_listView.IsEnabled = ((RadioButton)sender).IsChecked.GetValueOrDefault();
			else
				_listView.IsEnabled = false;
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
			if (this.DataContext != null && this.DataContext.GetType() == typeof(DoubleShotViewModel)) {
				(this.DataContext as DoubleShotViewModel).Dispose();
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e) {
			// The subscription lets ResetGridWidths notifications from the view model resize the
			// columns.
			viewModel = this.DataContext as DoubleShotViewModel;
			viewModel.PropertyChanged += ViewModel_PropertyChanged;
		}

		/// <summary>
		/// Re-spreads the columns on each resize so that column 1 keeps filling the remaining
		/// width.
		/// </summary>
		private void ListView_SizeChanged(object sender, SizeChangedEventArgs e) {
			ResetColumnWidths();
		}
	}
}
