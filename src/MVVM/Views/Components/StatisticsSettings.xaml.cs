/*
 * A settings panel whose toggle buttons each send their new checked state straight to an object
 * held in Globals: the priority table, the double shot information, the main helper and the game
 * fast information. When it unloads, it disposes its data context if that context is exactly a
 * SettingsViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Killer.DataAccess;
using Killer.MVVM.ViewModels;

namespace Killer.MVVM.Views.Components
{
    public partial class StatisticsSettings : UserControl
	{
		public static readonly DependencyProperty IsQuickSettingsVersionProperty = DependencyProperty.Register("IsQuickSettingsVersion", typeof(bool?), typeof(StatisticsSettings), new PropertyMetadata(true));

		/// <summary>
		/// Updated only by the CLR setter, so a value set by binding or by a style leaves this
		/// field unchanged.
		/// </summary>
		private bool _isQuickSettings;

		public StatisticsSettings()
		{
			InitializeComponent();
		}

		public bool IsQuickSettingsVersion
		{
			get
			{
				return (bool)GetValue(IsQuickSettingsVersionProperty);
			}
			set
			{
				SetValue(IsQuickSettingsVersionProperty, value);
				_isQuickSettings = value;
			}
		}

		private void TogglePrioEngine_Click(object sender, RoutedEventArgs e)
		{
			// GetValueOrDefault turns a null IsChecked into false before passing it on. The same
			// applies to every toggle handler below.
			Globals.PriorityTbl.UserSetBWCEnabled(TogglePrioEngine.IsChecked.GetValueOrDefault());
		}

		private void ToggleDoubleShot_Click(object sender, RoutedEventArgs e)
		{
			Globals.DoubleShotInformation.SetDoubleShotEnabled(ToggleDoubleShot.IsChecked.GetValueOrDefault());
		}

		private void ToggleAutoBW_Click(object sender, RoutedEventArgs e)
		{
			Globals.MainHelper.setDynamicBWTestingEnabled(ToggleAutoBW.IsChecked.GetValueOrDefault());
		}

		private void ToggleGameFast_Click(object sender, RoutedEventArgs e)
		{
			Globals.GameFastInformation.SetManualEnabled(ToggleGameFast.IsChecked.GetValueOrDefault());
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
