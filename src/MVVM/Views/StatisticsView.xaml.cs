/*
 * Code-behind for the statistics view. A link opens an address taken from the string database
 * through the shell, and a category combo box sets the view model's filter. Unloading disposes the
 * data context when it is exactly a StatisticsViewModel. The combo box is stored by its Loaded
 * handler so that the selection handler can read its index.
 */
using Killer.MVVM.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using Killer.KStringDB;
using UIUtils;
using System.Diagnostics;

namespace Killer.MVVM.Views
{
	/// <summary>
	/// Interaction logic for StatisticsView.xaml
	/// </summary>
	public partial class StatisticsView : UserControl
	{
		public StatisticsView()
		{
			InitializeComponent();
		}

		private void Hyperlink_Click(Object sender, RoutedEventArgs e)
		{
			// The shell opens the URL in the default handler.
			Process.Start(new ProcessStartInfo(KStringDB.KStringDB.DCA_URL_NoTranslation) { UseShellExecute = true });
		}

		

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (this.DataContext != null && this.DataContext.GetType() == typeof(StatisticsViewModel))
			{
				(this.DataContext as StatisticsViewModel).Dispose();
			}
		}

		/// <summary>
		/// Maps the combo box position to a filter, so the order of items in the markup must match
		/// this table. Index -1, or any index past 7, falls back to AllCategories. Selection
		/// changes are ignored until the combo box has been stored.
		/// </summary>
		private void FilterCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			StaticLogger.logger.SendVerbose($"StatisticsView: FilterCategories_SelectionChanged triggered.");

			if (this.DataContext is StatisticsViewModel statsVM && FilterCategoriesComboBox != null)
			{
				statsVM.StatisticsFilter = FilterCategoriesComboBox.SelectedIndex switch
				{
					0 => StatisticsViewModel.StatisticCategoryFilterType.AllCategories,
					1 => StatisticsViewModel.StatisticCategoryFilterType.AI,
					2 => StatisticsViewModel.StatisticCategoryFilterType.Creator,
					3 => StatisticsViewModel.StatisticCategoryFilterType.Productivity,
					4 => StatisticsViewModel.StatisticCategoryFilterType.Downloads,
					5 => StatisticsViewModel.StatisticCategoryFilterType.Games,
					6 => StatisticsViewModel.StatisticCategoryFilterType.RealTime,
					7 => StatisticsViewModel.StatisticCategoryFilterType.Streaming,
					_ => StatisticsViewModel.StatisticCategoryFilterType.AllCategories,
				};
			}
		}

		/// <summary>
		/// Stays null until FilterCategories_Loaded runs.
		/// </summary>
		private ComboBox FilterCategoriesComboBox;
		private void FilterCategories_Loaded(object sender, RoutedEventArgs e)
		{
			if (sender is ComboBox)
				FilterCategoriesComboBox = sender as ComboBox;
		}
	}
}
