/*
 * Builds LiveCharts line series and axes for optimization history, plus the time-filter list and
 * per-band signal values that feed those charts. LoadOptimizations walks the optimizations and
 * keeps those whose type is marked visible. For each one it takes time-window labels and values
 * from GraphDataHelpers and adds a line in a cycled color. The axes are then sized from the
 * highest value seen, and any exception is logged with the partial result returned.
 */
using Killer.KStringDB;
using Killer.MVVM.Models;
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UIUtils;

namespace Killer.DataAccess
{
    public static class OptimizationChartHelper
    {
        public enum OptimizationFilterType
        {
            LastDay,
            Last7Days,
            Last30Days,
            AllSensors
        }
        /// <summary>
        /// AllSensors has no entry here, so it never appears in the filter list built from this
        /// map.
        /// </summary>
        public static readonly Dictionary<OptimizationFilterType, string> FilterTypesLabels =
        new Dictionary<OptimizationFilterType, string>
        {
            { OptimizationFilterType.LastDay, KStringDB.KStringDB.LastDay },
            { OptimizationFilterType.Last7Days, KStringDB.KStringDB.LastWeek },
            { OptimizationFilterType.Last30Days, KStringDB.KStringDB.LastMonth }
        };

        /// <summary>
        /// The time filters a chart offers, one per entry of FilterTypesLabels.
        /// </summary>
        public static ObservableCollection<KeyValuePair<OptimizationFilterType, string>> GetOptimizationTypeFilterList()
        {
            return new ObservableCollection<KeyValuePair<OptimizationFilterType, string>>(FilterTypesLabels);
        }

        /// <summary>
        /// The signal strength of each access point in the table on the given band, the
        /// interference it brings to that band.
        /// </summary>
        public static List<double> GetInterferenceValues(KUIHelper.BandID band)
        {
            // Access points store their band as text, so the band ID is mapped to that text first;
            // a band missing from the map throws KeyNotFoundException.
            string bandStr = Globals.APTable.DictBandConfigToStr[band];
            return Globals.APTable.fullColl.Where(ap => ap.Band == bandStr).Select(ap => ap.SignalStrength).ToList();
        }



        /// <summary>
        /// Returns the series, both axes and the peak value; if an exception occurs before the axes
        /// are built, they come back as empty lists.
        /// </summary>
        public static (ObservableCollection<ISeries> series, List<Axis> xAxes, List<Axis> yAxes, double maxY) LoadOptimizations(
            IEnumerable<OptimizationsModel> optimizationsList,
            IEnumerable<LineVisibilityModel> optimizationTypeFilter,
            OptimizationFilterType optimizationTimeFilter)
        {
            var series = new ObservableCollection<ISeries>();
            var xAxes = new List<Axis>();
            var yAxes = new List<Axis>();
            double maxY = 0;
            string[] labels = new string[] { };
            double[] values = new double[] { };

            try
            {
                int i = 0;
                foreach (var optimization in optimizationsList)
                {
                    // The visible-type list is rebuilt for each optimization; a hidden type gets
                    // no line and uses up no color.
                    if (optimizationTypeFilter.Where(l=>l.IsVisible).Select(l => l.Type).ToList().Contains(optimization.Type))
                    {
                        // Colors are taken from the end of the resource list backwards and wrap
                        // around: with 5 colors, successive lines get indexes 4, 3, 2, 1, 0, then
                        // 4 again.
                        if (i >= ColorsListModel.GraphColorsResources.Count)
                        {
                            i = 0;
                        }
                        var skcolor = ColorToSKColorConverter.GetSKColor(ColorsListModel.GraphColorsResources[ColorsListModel.GraphColorsResources.Count - 1 - i]);

                        // AllSensors matches no case, so labels and values keep what the previous
                        // line or the initial empty arrays held.
                        switch (optimizationTimeFilter)
                        {
                            case OptimizationFilterType.LastDay:
                                (labels, values) = GraphDataHelpers.GetLast24Hours(optimization);
                                break;
                            case OptimizationFilterType.Last7Days:
                                (labels, values) = GraphDataHelpers.GetLast7Days(optimization);
                                break;
                            case OptimizationFilterType.Last30Days:
                                (labels, values) = GraphDataHelpers.GetLast30Days(optimization);
                                break;
                        }
                        var lineSeries = new LineSeries<double>
                        {
                            Values = values,
                            Stroke = new SolidColorPaint(skcolor, 2),
                            Fill = null,
                            GeometrySize = 0
                        };

                        series.Add(lineSeries);
                        // maxY tracks the tallest point across all lines so one y-axis fits every
                        // series.
                        if (maxY < values.Max())
                        {
                            maxY = values.Max();
                        }
                        i++;
                    }
                }
                // The x labels come from the last optimization processed, and every line is drawn
                // against that one set.
                xAxes = new List<Axis>
{
    new Axis
    {
        Labels = labels.ToList(),
        LabelsRotation = 15,
        TextSize = 12,
        MinStep = 1,
        Padding = new LiveChartsCore.Drawing.Padding(0),
        Labeler = (double value) => value.ToString(),
        ForceStepToMin = true,
        SeparatorsAtCenter = true,
        LabelsPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("TextCharts"))

    }
};
                yAxes = new List<Axis>
{
    new Axis
    {
        // The y range runs from -1 to 10 above the peak, so a peak of 60 gives -1 to 70.
        MinLimit =-1,
        LabelsPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("TextCharts")),
        SeparatorsPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("BorderChart")),
        MaxLimit = maxY + 10

    }
};
            }
            catch (Exception e)
            {
                // Only the message is logged, and the caller still gets the series added before
                // the failure.
                StaticLogger.logger.SendError("exception loading data " + e.Message);
            }

            return (series, xAxes, yAxes, maxY);
        }
    }
}
