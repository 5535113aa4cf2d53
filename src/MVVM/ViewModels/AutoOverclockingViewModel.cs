/*
 * Shows the CPU percentage of an auto-overclock model as a single-column chart. The model comes
 * from ISOHelper in the constructor. The chart's series and axes are rebuilt from scratch whenever
 * the model raises any PropertyChanged or the main window raises ThemeChanged. Each rebuilt object
 * is assigned through a setter that raises OnPropertyChanged so the bound chart picks it up.
 * Dispose must be called to detach both handlers.
 */
using Killer.Core;
using static Killer.DataAccess.Globals;
using Killer.KStringDB;
using Killer.MVVM.Models;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore;
using SkiaSharp;
using System.Collections.Generic;
using System.Windows;
using LiveChartsCore.Painting;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.Kernel;

namespace Killer.MVVM.ViewModels
{
    public class AutoOverclockingViewModel : ViewModel
    {
        #region Public Properties

        /// <summary>
        /// The setter always raises a change notification. This is what makes the chart redraw when
        /// UpdateCPUUtilizationGraph assigns a new array.
        /// </summary>
        public ISeries[] Series
        {
            get => _series;
            set
            {
                _series = value;
                OnPropertyChanged(nameof(Series));
            }
        }

        public List<Axis> YAxes
        {
            get => _yAxes;
            set
            {
                _yAxes = value;
                OnPropertyChanged(nameof(YAxes));
            }
        }

        public List<Axis> XAxes
        {
            get => _xAxes;
            set
            {
                _xAxes = value;
                OnPropertyChanged(nameof(XAxes));
            }
        }

        public AutoOverclockModel OCInfo { get; set; }
        public AutoOverclockErrorModel OCErrorInfo { get; set; }

        #endregion

        #region Private Variables

        #region Graph

        private ISeries[] _series;
        private List<Axis> _yAxes;
        private List<Axis> _xAxes;
        #endregion Graph



        #endregion Private Variables

        #region Constructor

        public AutoOverclockingViewModel()
        {
            // OCInfo and OCErrorInfo are taken from ISOHelper rather than created here. Only
            // OCInfo is watched for changes.
            OCInfo = ISOHelper.AutoOverclockModel;
            OCErrorInfo = ISOHelper.AutoOverclockErrorModel;
            // This subscription ties this instance to the model's lifetime until Dispose removes
            // it. Without that, the model would keep calling a discarded view model.
            OCInfo.PropertyChanged += OCInfo_PropertyChanged;
            ((MainWindow)Application.Current.MainWindow).ThemeChanged += UpdateCPUUtilizationGraph;
        }




        #endregion Constructor

        #region Public Methods
        public override string ToString()
        {
            // Returns the AOCTitle string from KStringDB instead of the type name.
            return KStringDB.KStringDB.AOCTitle;
        }


        #endregion Public Methods

        #region Graph

        private void OCInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
           // The property name in e is ignored. Any change on the model, relevant or not, rebuilds
           // the whole chart.
           UpdateCPUUtilizationGraph();
        }

        /// <summary>
        /// Colors are looked up by resource key on every call, so a rebuild after ThemeChanged uses
        /// the new theme's colors. New objects replace the old ones instead of being changed in
        /// place.
        /// </summary>
        public void UpdateCPUUtilizationGraph()
        {
            SKColor borderCol = ColorToSKColorConverter.GetSKColor("BorderChart");
            SKColor blueCol = ColorToSKColorConverter.GetSKColor("GraphLightBlue");
            SKColor textCharts = ColorToSKColorConverter.GetSKColor("TextCharts");
            Series =
            [
                new ColumnSeries<double>
                {
                    // The series has exactly one value, so the chart is a single column whose
                    // height is the current CPUPercentage.
                    Values = [ OCInfo.CPUPercentage],
                    Fill = new SolidColorPaint(blueCol),
                }
            ];
            XAxes =
            [
                new Axis{
                        // With only one column there is nothing useful to label along X, so the X
                        // axis is hidden.
                        IsVisible = false,
                    },
            ];
            YAxes =
            [
                new Axis
                {
                    // Fixing the limits at -5 and 105 keeps the scale steady between rebuilds. It
                    // leaves 5 units of room below 0 and above 100, so a column at either end is
                    // not drawn against the edge.
                    SeparatorsPaint = new SolidColorPaint(borderCol) { StrokeThickness = 1  },
                    LabelsPaint = new SolidColorPaint(textCharts),
                    MinLimit=-5,
                    MaxLimit=105
                }
            ];
        }

        public override void Dispose()
        {
            // Removes both handlers added in the constructor. After this call, neither model
            // changes nor theme changes reach this instance.
            OCInfo.PropertyChanged -= OCInfo_PropertyChanged;
            ((MainWindow)Application.Current.MainWindow).ThemeChanged -= UpdateCPUUtilizationGraph;
        }
        #endregion Graph


    }
}
