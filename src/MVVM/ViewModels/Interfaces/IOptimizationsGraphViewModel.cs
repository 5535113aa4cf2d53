/*
 * Contract for a view model exposing selectable optimization filters, the current filter and
 * per-line visibility entries, with change notifications, plus a LoadOptimizations call whose work
 * is left to implementers.
 */
using static Killer.DataAccess.OptimizationChartHelper;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Killer.MVVM.Models;
using System.ComponentModel;

namespace Killer.MVVM.ViewModels.Interfaces
{
    public interface IOptimizationsGraphViewModel : INotifyPropertyChanged
    {
        ObservableCollection<KeyValuePair<OptimizationFilterType, string>> OptimizationFiltersList { get; set; }
        OptimizationFilterType OptimizationFilter { get; set; }
        ObservableCollection<LineVisibilityModel> OptimizationsWeShowList { get; set; }

        void LoadOptimizations();
    }
}
