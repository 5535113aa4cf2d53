/*
 * Chart control that asks its IOptimizationsGraphViewModel to reload optimization data whenever
 * the DataContext changes, a days filter is picked, or the shown lines change. The dependency
 * properties carry the chart visual, the chosen filter, the dropdown entries and per-line
 * visibility for the XAML to bind to. The days filter is written to the view model before the
 * reload so that the load uses it, and a DataContext of any other type is ignored by all three
 * handlers.
 */
using Killer.DataAccess;
using Killer.MVVM.Models;
using Killer.MVVM.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for OptimizationsGraph.xaml
    /// </summary>
    public partial class OptimizationsGraph : UserControl
    {
        #region HELPER DEFINITIONS
        public static readonly DependencyProperty LineVisualProperty =
            DependencyProperty.Register(nameof(LineVisual), typeof(object), typeof(OptimizationsGraph),
                new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(OptimizationChartHelper.OptimizationFilterType), typeof(OptimizationsGraph),
                new PropertyMetadata(null));

        /// <summary>
        /// Each entry pairs a filter type with the text shown for it in the dropdown.
        /// </summary>
        public static readonly DependencyProperty DropdownDaysFilterItemsProperty =
            DependencyProperty.Register(nameof(DropdownDaysFilterItems), typeof(ObservableCollection<KeyValuePair<OptimizationChartHelper.OptimizationFilterType, string>>), typeof(OptimizationsGraph),
                new PropertyMetadata(null));

        /// <summary>
        /// Holds the per-line visibility entries the XAML binds to.
        /// </summary>
        public static readonly DependencyProperty LineVisibilityProperty =
            DependencyProperty.Register(nameof(LineVisibility), typeof(ObservableCollection<LineVisibilityModel>), typeof(OptimizationsGraph),
                new PropertyMetadata(new ObservableCollection<LineVisibilityModel>()));

        public object LineVisual
        {
            get => GetValue(LineVisualProperty);
            set => SetValue(LineVisualProperty, value);
        }

        public OptimizationChartHelper.OptimizationFilterType SelectedItem
        {
            get => (OptimizationChartHelper.OptimizationFilterType)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ObservableCollection<KeyValuePair<OptimizationChartHelper.OptimizationFilterType, string>> DropdownDaysFilterItems
        {
            get => (ObservableCollection<KeyValuePair<OptimizationChartHelper.OptimizationFilterType, string>>)GetValue(DropdownDaysFilterItemsProperty);
            set => SetValue(DropdownDaysFilterItemsProperty, value);
        }

        public ObservableCollection<LineVisibilityModel> LineVisibility
        {
            get => (ObservableCollection<LineVisibilityModel>)GetValue(LineVisibilityProperty);
            set => SetValue(LineVisibilityProperty, value);
        }

        #endregion

        public OptimizationsGraph()
        {
            InitializeComponent();

            // Register DataContextChanged event handler
            this.DataContextChanged += OptimizationGraph_DataContextChanged;
        }

        private void OptimizationGraph_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is IOptimizationsGraphViewModel viewModel)
            {
                // Runs on each DataContext change, so switching to another view model loads its
                // data at once.
                viewModel.LoadOptimizations();
            }
        }

        private void FilterByDays_Selected(object sender, RoutedEventArgs e)
        {
            if (DataContext is IOptimizationsGraphViewModel viewModel)
            {
                // SelectedValue must hold an OptimizationFilterType for this cast, so the
                // dropdown's selected value has to be the pair's key.
                viewModel.OptimizationFilter = (OptimizationChartHelper.OptimizationFilterType)FilterByDays.SelectedValue;
                viewModel.LoadOptimizations();
            }
        }

        private void FilterLinesShown_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is IOptimizationsGraphViewModel viewModel)
            {
                // Reloads with the view model's current filter; the filter itself is not changed
                // here.
                viewModel.LoadOptimizations();
            }
        }
    }
}
