/*
 * Builds LiveCharts line series and X/Y axes for network traffic charts from a TrafficInfo
 * snapshot. LoadTrafficChartWithFilters picks one of four per-application stream lists using the
 * app and direction filters. It trims each of up to three streams to the point count for the
 * chosen duration and sizes the Y axis around their combined range. LoadTrafficChart plots the
 * first download and first upload stream in fixed colors. Both return the series and axes as a
 * tuple and widen the Y limits by a quarter of the value range on each side.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Killer.KStringDB;
using Killer.MVVM.Models;
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;

namespace Killer.DataAccess
{
    public static class NetworkTrafficChartHelper
    {
        /// <summary>
        /// With a null trafficInfo, or streams that are all empty, the result has no series and a Y
        /// axis of exactly 0 to 10, because margin stays 0.
        /// </summary>
        public static (List<ISeries> series, List<Axis> axesx, List<Axis> axesy) LoadTrafficChartWithFilters(string selectedDuration, string selectedApps, string selectedDirection, TrafficInfo? trafficInfo)
        {
            var durationLength = GetLengthFromDuration(selectedDuration);
            var filteredData = GetFilteredData(selectedApps, selectedDirection, trafficInfo);

            var series = new List<ISeries>();
            var minY = 0.0;
            var maxY = 10.0;
            var margin = 0.0;

            // At most three streams are drawn. Stream i takes color i from GraphColorsResources,
            // so that list must have an entry for each drawn index.
            for (var i = 0; i < Math.Min(3, filteredData.Count()); i++)
            {
                var stream = filteredData.ElementAt(i);
                var colorString = ColorsListModel.GraphColorsResources[i];
                var color = ColorToSKColorConverter.GetSKColor(colorString);
                var lineData = stream.LineData ?? [];
                // Keeps the most recent points. For example, 200 points with a duration length of
                // 120 skip the first 80 and take the last 120, while a shorter list is used whole.
                var lines = lineData.Count > durationLength
                    ? lineData.Skip(lineData.Count - durationLength).Take(durationLength).ToList()
                    : lineData.ToList();

                // An empty stream gets no series but still uses up its color index, so the
                // following stream keeps its own color.
                if (lines.Count != 0)
                {
                    var maxLineVal = lines.Max();
                    var minLineVal = lines.Min();

                    // The limits accumulate across streams from a starting range of 0 to 10, so
                    // the top can only grow and the bottom can only drop below 0.
                    if (maxLineVal > maxY)
                    {
                        maxY = maxLineVal;
                    }

                    if (minLineVal < minY)
                    {
                        minY = minLineVal;
                    }

                    // Recomputed after each stream, so the final value reflects all streams: a
                    // quarter of the range. With minY 0 and maxY 40, margin is 10 and the axis
                    // spans -10 to 50.
                    margin = 0.5 * (maxY - minY) / 2;

                    series.Add(new LineSeries<double>()
                    {
                        Values = new ObservableCollection<double>(lines),
                        Stroke = new SolidColorPaint(color, 4),
                        Fill = null,
                        Name = stream.Application,
                        GeometrySize = 0
                    });
                }
            }

            if (maxY < 10)
            {
                maxY = 10;
            }

            var axesX = new List<Axis>
            {
                new ()
                {
                    // The X axis hides labels and ticks and shows only its title.
                    LabelsPaint = null,
                    TicksPaint = null,
                    Name = KStringDB.KStringDB.Top3Apps,
                    NamePaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("TextCharts")),
                    NameTextSize = 12
                }
            };

            var axesY = new List<Axis>
            {
                new ()
                {
                    MinLimit = minY - margin,
                    MaxLimit = maxY + margin,
                    SeparatorsPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("BorderChart")),
                    TextSize = 10,
                    LabelsPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("TextCharts")),
                }
            };

            return (series, axesX, axesY);
        }

        /// <summary>
        /// Only element 0 of DownloadOverMin and of UploadOverMin is plotted. Each LineData list is
        /// assigned directly as the series Values.
        /// </summary>
        public static (List<ISeries> series, List<Axis> axesx, List<Axis> axesy) LoadTrafficChart(TrafficInfo? trafficInfo)
        {
            var series = new List<ISeries>();

            // A floor of 5 keeps flat or tiny traffic readable. With no data, margin is 1.25 and
            // the axis runs from -1.25 to 6.25.
            var maxY = 5.0;
            var minY = 0.0;

            // Each series is added only when its first stream exists and has at least one point,
            // so Max() below never sees an empty list.
            if (trafficInfo is { DownloadOverMin.Count: > 0 } &&
                trafficInfo.DownloadOverMin[0].LineData != null &&
                trafficInfo.DownloadOverMin[0].LineData!.Count != 0)
            {
                var downloadData = trafficInfo?.DownloadOverMin[0].LineData;
                series.Add(new LineSeries<double>()
                {
                    Values = downloadData,
                    Name = KStringDB.KStringDB.Download,
                    Stroke = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("GraphBlue"), 2),
                    Fill = null,
                    GeometrySize = 0
                });

                maxY = Math.Max(maxY, downloadData!.Max());
            }

            if (trafficInfo is { UploadOverMin.Count: > 0 } &&
                trafficInfo.UploadOverMin[0].LineData != null &&
                trafficInfo.UploadOverMin[0].LineData!.Count != 0)
            {
                var uploadData = trafficInfo?.UploadOverMin[0].LineData;
                series.Add(new LineSeries<double>()
                {
                    Values = uploadData,
                    Name = KStringDB.KStringDB.Upload,
                    Stroke = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("GraphGreen"), 2),
                    Fill = null,
                    GeometrySize = 0
                });

                maxY = Math.Max(maxY, uploadData!.Max());
            }

            // minY stays 0 here, so the margin is maxY / 4. For example, a peak of 20 gives limits
            // of -5 and 25.
            var margin = 0.5 * (maxY - minY) / 2;
            var axesX = new List<Axis>
            {
                new ()
                {
                    LabelsPaint = null,
                    TicksPaint = null
                }
            };

            var axesY = new List<Axis>
            {
                new()
                {
                    LabelsPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("TextCharts")),
                    SeparatorsPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("BorderChart")),
                    MinLimit = minY - margin,
                    MaxLimit = maxY + margin
                }
            };

            return (series, axesX, axesY);
        }

        /// <summary>
        /// Maps a duration label to a point count at a ratio of 12 points per minute: 10 minutes
        /// gives 120 and one day (1440 minutes) gives 17280. Any label not listed falls back to 12.
        /// </summary>
        private static int GetLengthFromDuration(string duration)
        {
            if (duration == KUIHelper.FilterToStringDict[KUIHelper.FilterID.TenMins])
            {
                return 120;
            }

            if (duration == KUIHelper.FilterToStringDict[KUIHelper.FilterID.ThirtyMins])
            {
                return 360;
            }

            if (duration == KUIHelper.FilterToStringDict[KUIHelper.FilterID.OneHour])
            {
                return 720;
            }

            if (duration == KUIHelper.FilterToStringDict[KUIHelper.FilterID.TwelveHours])
            {
                return 8640;
            }

            if (duration == KUIHelper.FilterToStringDict[KUIHelper.FilterID.OneDay])
            {
                return 17280;
            }

            return 12; // defaults to 1 min on page load
        }

        /// <summary>
        /// A null info returns empty. The Top3Apps label selects the top-5 lists, and any other
        /// apps value selects the pinned lists. The Download label selects the down list, and any
        /// other direction selects up. A null list becomes empty.
        /// </summary>
        private static IEnumerable<ApplicationLineDataModel> GetFilteredData(string apps, string direction, TrafficInfo? info)
        {
            if (info == null)
            {
                return Enumerable.Empty<ApplicationLineDataModel>();
            }

            if (apps == KUIHelper.FilterToStringDict[KUIHelper.FilterID.Top3Apps])
            {
                var data = direction == KUIHelper.FilterToStringDict[KUIHelper.FilterID.Download] ? info.Top5BandwidthDiffDownOverTime : info.Top5BandwidthDiffUpOverTime;
                return data ?? Enumerable.Empty<ApplicationLineDataModel>();
            }
            else
            {
                var data = direction == KUIHelper.FilterToStringDict[KUIHelper.FilterID.Download] ? info.Top5PinnedBandwidthDiffDownOverTime : info.Top5PinnedBandwidthDiffUpOverTime;
                return data ?? Enumerable.Empty<ApplicationLineDataModel>();
            }
        }
    }
}
