/*
 * A WPF view model that drives two charts: a Wi-Fi channel chart built from the shared
 * access-point table's filtered collection, and an optimizations chart built by
 * OptimizationChartHelper from the notification table's optimization collection. The constructor
 * subscribes to the access-point table's PropertyChanged, the optimization collection's
 * CollectionChanged and the main window's ThemeChanged, and Dispose removes those same four
 * handlers. Band changes come through SetBand or APTable_PropertyChanged and reach UpdateGraph on
 * the UI dispatcher. UpdateGraph refreshes the filtered list, sets the X range with
 * UpdateChartValues, draws one flat band per distinct BSSID, then calls SetSeriesOpacityAndZOrder
 * to restyle the selected access point. Selecting an access point only restyles and reorders the
 * existing series.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Killer.DataAccess;
using Killer.Core;
using Killer.Services;
using Killer.MVVM.Models;
using Killer.MVVM.ViewModels.Interfaces;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using SkiaSharp;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView.Painting;
using UIUtils;

namespace Killer.MVVM.ViewModels
{
    public class IntelligenceEngineViewModel : ViewModel, IOptimizationsGraphViewModel, ITabbedViewModel
    {
        /// <summary>
        /// Channel-number limits used as the X-axis range for each band; the 6 GHz range starts at
        /// 1 like 2.4 GHz, not at 36 like 5 GHz.
        /// </summary>
        private const int _iBAND_2_4GHZ_RangeMin = 1;
        private const int _iBAND_2_4GHZ_RangeMax = 13;
        private const int _iBAND_5GHZ_RangeMin = 36;
        private const int _iBAND_5GHZ_RangeMax = 165;
        private const int _iBAND_6GHZ_RangeMin = 1;
        private const int _iBAND_6GHZ_RangeMax = 233;
        /// <summary>
        /// Loaded once in the constructor, before the first UpdateGraph; UpdateChartValues copies
        /// one of these references into _listValues by band.
        /// </summary>
        private List<double> _listInterferenceValues_BAND_2_4GHZ;
        private List<double> _listInterferenceValues_BAND_5GHZ;
        private List<double> _listInterferenceValues_BAND_6GHZ;
        /// <summary>
        /// Written only by UpdateChartValues and read as the Wi-Fi X-axis limits; both stay 0 when
        /// the band string matches no known band.
        /// </summary>
        private int _iMinX;
        private int _iMaxX;
        private List<double> _listValues;

        public int XMin
        {
            get { return _iMinX; }
        }
        public int XMax
        {
            get { return _iMaxX; }
        }
        /// <summary>
        /// Filled by UpdateGraph and reordered in place by SetSeriesOpacityAndZOrder, so it must
        /// exist before either runs.
        /// </summary>
        public ObservableCollection<ISeries> WifiSeries { get; set; }
        public List<Axis> WifiXAxes { get; set; }
        public List<Axis> WifiYAxes { get; set; }

        private int _tabbedIndex;

        public int TabbedIndex
        {
            get { return _tabbedIndex; }
            set { _tabbedIndex = value; }
        }

        public void SetSelectedTabIndex(int tabIndex)
        {
            TabbedIndex = tabIndex;
        }

        public override string ToString()
        {
            return KStringDB.KStringDB.IntelligenceEngine;
        }

        public int Channels { get; set; }
        public int Channel { get; set; }

        private ObservableCollection<AccessPointModel> _accessPointList;
        public ObservableCollection<AccessPointModel> AccessPointList
        {
            get
            {
                return _accessPointList;
            }
            set
            {
                _accessPointList = value;
                OnPropertyChanged(nameof(AccessPointList));
            }
        }

        /// <summary>
        /// These counts are computed on every read and raise no notification of their own. Every
        /// score lands in exactly one bucket: above 70 is good, above 50 up to 70 is fair, 50 or
        /// below is poor, so 70 counts as fair and 50 as poor.
        /// </summary>
        public int AccessPointListTotal => _accessPointList.Count;
        public int AccessPointListGoodCount => _accessPointList.Where(x => x.Score > 70).Count();
        public int AccessPointListFairCount => _accessPointList.Where(x => x.Score > 50 && x.Score <= 70).Count();
        public int AccessPointListPoorCount => _accessPointList.Where(x => x.Score <= 50).Count();

        private ObservableCollection<AccessPointModel> _filteredAccessPointsList;
        public ObservableCollection<AccessPointModel> FilteredAccessPointsList
        {
            get
            {
                return _filteredAccessPointsList;
            }
            set
            {
                _filteredAccessPointsList = value;
                OnPropertyChanged(nameof(FilteredAccessPointsList));
            }
        }

        private KUIHelper.BandID _wifiAnalyzerBandConfig;

        /// <summary>
        /// On a real change, each of the three WABand flags is set to whether it matches the new
        /// band, so at most one is true; a value outside the three bands clears all of them.
        /// </summary>
        public KUIHelper.BandID WifiAnalyzerBandConfig
        {
            get { return _wifiAnalyzerBandConfig; }
            set
            {
                if (value != _wifiAnalyzerBandConfig)
                {
                    _wifiAnalyzerBandConfig = value;
                    WABand24 = _wifiAnalyzerBandConfig == KUIHelper.BandID.BAND24;
                    WABand5 = _wifiAnalyzerBandConfig == KUIHelper.BandID.BAND5;
                    WABand6 = _wifiAnalyzerBandConfig == KUIHelper.BandID.BAND6;
                    OnPropertyChanged(nameof(WifiAnalyzerBandConfig));
                }
            }
        }

        public bool WABand24
        {
            get { return _wABand24; }
            set
            {
                if (value != _wABand24)
                {
                    _wABand24 = value;
                    OnPropertyChanged(nameof(WABand24));
                }
            }
        }

        public bool WABand5
        {
            get { return _wABand5; }
            set
            {
                if (value != _wABand5)
                {
                    _wABand5 = value;
                    OnPropertyChanged(nameof(WABand5));
                }
            }
        }

        public bool WABand6
        {
            get { return _wABand6; }
            set
            {
                if (value != _wABand6)
                {
                    _wABand6 = value;
                    OnPropertyChanged(nameof(WABand6));
                }
            }
        }

        private bool _wABand24 = false;
        private bool _wABand5 = false;
        private bool _wABand6 = false;

        /// <summary>
        /// Each command is built in the constructor and calls SetBand with its own band.
        /// </summary>
        public ICommand Select24GHzCommand { get; }
        public ICommand Select5GHzCommand { get; }
        public ICommand Select6GHzCommand { get; }

        /// <summary>
        /// Clears the selection first so no highlight is carried into the new band. It stores the
        /// band in the shared table and in the config attribute, then redraws synchronously on the
        /// UI thread.
        /// </summary>
        private void SetBand(KUIHelper.BandID band)
        {
            SelectedAccessPoint = null;
            Globals.APTable.WifiAnalyzerBandConfig = band;
            ServiceHelper.SetConfigAttribute(KUIHelper.CONFIG_WIFIANALYZERBAND, (int)band);
            Application.Current.Dispatcher.Invoke(() =>
            {
                UpdateGraph();
            });
        }

        /// <summary>
        /// Reacts only to band, auth-only filter and filtered-collection changes from the shared
        /// table. Dispatcher.Invoke runs the work synchronously on the UI thread, where the bound
        /// chart collections are changed. Assigning the property rather than the field keeps the
        /// WABand flags in step before the redraw.
        /// </summary>
        private void APTable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WifiAnalyzerBandConfig" ||
                e.PropertyName == "IsWifiAnalyzer_AuthOnlyEnabled" ||
                e.PropertyName == "FilteredCollChanged")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    WifiAnalyzerBandConfig = Globals.APTable.WifiAnalyzerBandConfig;
                    UpdateGraph();
                });
            }
        }

        private AccessPointModel _selectedAccessPoint;
        public AccessPointModel SelectedAccessPoint
        {
            get
            {
                return _selectedAccessPoint;
            }
            set
            {
                _selectedAccessPoint = value;
                OnPropertyChanged(nameof(SelectedAccessPoint));
            }
        }

        /// <summary>
        /// With a selection, the matching series is re-added last at full alpha with ZIndex 1000 so
        /// it draws above the others, which are dimmed to alpha 65 with ZIndex 0. If the selected
        /// access point is no longer drawn, only the dimmed series come back. The three
        /// notifications at the end are raised even with no selection, and this is how
        /// UpdateGraph's new series and axes reach the view.
        /// </summary>
        public void SetSeriesOpacityAndZOrder()
        {
            if (WifiSeries?.Count > 0 && SelectedAccessPoint != null)
            {
                // Matches a series to the selection through the Tag that UpdateGraph set on it,
                // compared with ==.
                var selectedSeries = WifiSeries.OfType<LineSeries<ObservablePoint>>().FirstOrDefault(series => series.Tag is AccessPointModel accessPoint && accessPoint == SelectedAccessPoint);
                var otherSeries = WifiSeries.OfType<LineSeries<ObservablePoint>>().Where(series => !(series == selectedSeries)).ToList();
                // The collection is emptied and announced before the series are re-added, so the
                // chart sees the new order instead of the old one.
                WifiSeries.Clear();
                OnPropertyChanged(nameof(WifiSeries));
                foreach (var series in otherSeries)
                {
                    // Series whose access point has no color keep their current paint but are
                    // still re-added.
                    var accessPoint = series.Tag as AccessPointModel;
                    if (accessPoint != null && accessPoint.AccessPointColor != null)
                    {
                        var color = accessPoint.AccessPointColor.Color;
                        series.Fill = new SolidColorPaint(ColorWithAlpha(color, 65));
                        series.Stroke = new SolidColorPaint(ColorWithAlpha(color, 65), 4);
                        series.ZIndex = 0;
                        series.Fill.ZIndex = 0;
                    }
                    WifiSeries.Add(series);
                }
                if (selectedSeries != null)
                {
                    var accessPoint = selectedSeries.Tag as AccessPointModel;
                    if (accessPoint != null && accessPoint.AccessPointColor != null)
                    {
                        var color = accessPoint.AccessPointColor.Color;
                        selectedSeries.Fill = new SolidColorPaint(ColorWithAlpha(color, 255));
                        selectedSeries.Stroke = new SolidColorPaint(ColorWithAlpha(color, 255), 4);
                        selectedSeries.Fill.ZIndex = 1000;
                        selectedSeries.ZIndex = 1000;
                        WifiSeries.Add(selectedSeries);
                    }
                }
            }
            OnPropertyChanged(nameof(WifiSeries));
            OnPropertyChanged(nameof(WifiXAxes));
            OnPropertyChanged(nameof(WifiYAxes));
        }

        /// <summary>
        /// Entry point for the view: stores the selection, then restyles the existing series
        /// without rebuilding them.
        /// </summary>
        public void SetSelectedAccessPoint(AccessPointModel accessPoint)
        {
            SelectedAccessPoint = accessPoint;
            SetSeriesOpacityAndZOrder();
        }

        /// <summary>
        /// Errors are logged and swallowed so a failed refresh does not stop UpdateGraph from
        /// drawing with the list as it stands.
        /// </summary>
        public void UpdateFilteredAccessPointsList()
        {
            try
            {
                Globals.APTable.updateFilteredColl();
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError(string.Format("Exception while updating filtered access points list - {0}", ex));
            }
        }

        public ObservableCollection<NotificationModel> NotificationList { get; set; }
        public NotificationTable NotificationInformation { get; set; }

        private List<LineVisibilityModel> _bandFiltersList;

        public List<LineVisibilityModel> BandFilters
        {
            get { return _bandFiltersList; }
            set
            {
                if (value != _bandFiltersList)
                {
                    _bandFiltersList = value;
                    OnPropertyChanged(nameof(BandFilters));
                }
            }
        }

        /// <summary>
        /// Public backing field for OptimizationFilter, starting at AllSensors; writing it directly
        /// skips the reload that the property setter performs.
        /// </summary>
        public OptimizationChartHelper.OptimizationFilterType _optimizationFilter = OptimizationChartHelper.OptimizationFilterType.AllSensors;

        public double YMax { get; set; }

        private void OnOptimizationChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            LoadOptimizations();
        }

        /// <summary>
        /// The helper returns the series, both axes and the Y maximum together from the current
        /// list, visibility list and filter. The setters already notify, so these properties are
        /// announced twice; YMax is set without any change notification.
        /// </summary>
        public void LoadOptimizations()
        {
            var (series, xAxes, yAxes, yMaxValue) = OptimizationChartHelper.LoadOptimizations(
                OptimizationsList, OptimizationsWeShowList, OptimizationFilter);

            OptimizationsSeries = series;
            XAxes = xAxes;
            YAxes = yAxes;
            YMax = yMaxValue;

            OnPropertyChanged(nameof(OptimizationsSeries));
            OnPropertyChanged(nameof(XAxes));
            OnPropertyChanged(nameof(YAxes));
        }

        public ObservableCollection<OptimizationsModel> OptimizationsList { get; set; }

        /// <summary>
        /// The setter reloads the chart on every assignment, even when the value is the same.
        /// </summary>
        public OptimizationChartHelper.OptimizationFilterType OptimizationFilter
        {
            get
            {
                return _optimizationFilter;
            }
            set
            {
                _optimizationFilter = value;
                OnPropertyChanged(nameof(OptimizationFilter));
                LoadOptimizations();
            }
        }

        public ObservableCollection<KeyValuePair<OptimizationChartHelper.OptimizationFilterType, string>> OptimizationFiltersList { get; set; }

        /// <summary>
        /// Starts with one visible entry per NotificationType value, labeled with the enum name, so
        /// every type is shown at first.
        /// </summary>
        private ObservableCollection<LineVisibilityModel> _optimizationsWeShowList =
            new ObservableCollection<LineVisibilityModel>(
                Enum.GetValues(typeof(UIUtils.NotificationType))
                .Cast<UIUtils.NotificationType>()
                .Select(type => new LineVisibilityModel
                {
                    Label = type.ToString(),
                    IsVisible = true,
                    Type = type
                })
            );

        /// <summary>
        /// Only replacing the whole collection reloads the chart here; this class does not observe
        /// changes to the items inside it.
        /// </summary>
        public ObservableCollection<LineVisibilityModel> OptimizationsWeShowList
        {
            get
            {
                return _optimizationsWeShowList;
            }
            set
            {

                _optimizationsWeShowList = value;
                OnPropertyChanged(nameof(OptimizationsWeShowList));
                LoadOptimizations();
            }
        }

        private ObservableCollection<ISeries> _optimizationsSeries;
        public ObservableCollection<ISeries> OptimizationsSeries
        {
            get
            {
                return _optimizationsSeries;
            }
            set
            {
                _optimizationsSeries = value;
                OnPropertyChanged(nameof(OptimizationsSeries));
            }
        }

        private List<Axis> _xAxes;

        public List<Axis> XAxes
        {
            get
            {
                return _xAxes;
            }
            set
            {
                _xAxes = value;
                OnPropertyChanged(nameof(XAxes));
            }
        }

        private List<Axis> _yAxes;

        public List<Axis> YAxes
        {
            get
            {
                return _yAxes;
            }
            set
            {
                _yAxes = value;
                OnPropertyChanged(nameof(YAxes));
            }
        }

        /// <summary>
        /// The order matters: the access-point collections are bound before UpdateGraph reads them,
        /// and the series and axis collections plus the interference lists are created before
        /// UpdateGraph clears and reads them. A failure in this block is logged, and the
        /// optimizations setup below still runs.
        /// </summary>
        public IntelligenceEngineViewModel()
        {
            Select24GHzCommand = new RelayCommand((a) => { SetBand(KUIHelper.BandID.BAND24); });
            Select5GHzCommand = new RelayCommand((a) => { SetBand(KUIHelper.BandID.BAND5); });
            Select6GHzCommand = new RelayCommand((a) => { SetBand(KUIHelper.BandID.BAND6); });
            Globals.APTable.PropertyChanged += APTable_PropertyChanged;
            AccessPointList = Globals.APTable.fullColl;
            FilteredAccessPointsList = Globals.APTable.filteredColl;

            try
            {
                Globals.APTable.WifiAnalyzerBandConfig = Globals.APTable.WifiAnalyzerBandConfig;
                WifiSeries = new ObservableCollection<ISeries>();
                WifiXAxes = new List<Axis>();
                WifiYAxes = new List<Axis>();
                // Setting the field directly leaves the three WABand flags at their false defaults
                // until the band next changes through the property.
                _wifiAnalyzerBandConfig = Globals.APTable.WifiAnalyzerBandConfig;
                _listInterferenceValues_BAND_2_4GHZ = OptimizationChartHelper.GetInterferenceValues(KUIHelper.BandID.BAND24);
                _listInterferenceValues_BAND_5GHZ = OptimizationChartHelper.GetInterferenceValues(KUIHelper.BandID.BAND5);
                _listInterferenceValues_BAND_6GHZ = OptimizationChartHelper.GetInterferenceValues(KUIHelper.BandID.BAND6);

                UpdateGraph();
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError(string.Format("Exception in WifiAnalyzer UpdateGraph {0}", ex.Message));
            }

            OptimizationsList = Globals.NotificationTbl.OptimizationCollection;
            OptimizationFiltersList = OptimizationChartHelper.GetOptimizationTypeFilterList();

            NotificationList = Globals.NotificationTbl.NotificationCollection;
            NotificationInformation = Globals.NotificationTbl;

            // These subscriptions keep this instance reachable from the table and the main window
            // until Dispose removes them. The casts assume the application's main window is a
            // MainWindow.
            NotificationInformation.OptimizationCollection.CollectionChanged += OnOptimizationChanged;
            ((MainWindow)Application.Current.MainWindow).ThemeChanged += LoadOptimizations;
            ((MainWindow)Application.Current.MainWindow).ThemeChanged += UpdateGraph;
        }

        /// <summary>
        /// Keeps the WPF color's RGB and replaces its alpha; an alpha of 65 gives roughly 25%
        /// opacity (65/255).
        /// </summary>
        private SKColor ColorWithAlpha(Color color, byte alpha)
        {
            return new SKColor(color.R, color.G, color.B, alpha);
        }

        /// <summary>
        /// Rebuilds the Wi-Fi chart from scratch for the band currently stored in the shared table.
        /// The selection highlight and all property notifications come from the final
        /// SetSeriesOpacityAndZOrder call.
        /// </summary>
        private void UpdateGraph()
        {
            // The filtered list is refreshed first because the loop below reads
            // FilteredAccessPointsList. A change raises FilteredCollChanged, which draws the graph
            // inside this call; refreshing before the clear lets the clear below remove that
            // drawing, so each access point is drawn once.
            UpdateFilteredAccessPointsList();

            WifiSeries.Clear();
            WifiXAxes.Clear();
            WifiYAxes.Clear();

            // The wrap point comes from the LineColors count, while the lookup below takes a
            // modulo of the GraphColorsResources count. With 8 line colors, for example, the ninth
            // BSSID wraps back to index 0.
            var colorsListSize = ColorsListModel.LineColors.Count;
            var maxChannel = 0;

            try
            {
                // Update chart values based on band
                string band = Globals.APTable.DictBandConfigToStr.TryGetValue(Globals.APTable.WifiAnalyzerBandConfig, out string sbVal) ? sbVal : string.Empty;
                // A band missing from DictBandConfigToStr gives an empty string, which leaves the
                // X range at 0..0.
                UpdateChartValues(band);

                // Create data points for each access point
                if (FilteredAccessPointsList.Count > 0)
                {
                    // Each BSSID is drawn once; when several entries share a BSSID, the first
                    // match below supplies the channel, width and signal.
                    var bssidArray = FilteredAccessPointsList.Select(ap => ap.data.BSSID).Distinct();
                    var colorIndex = 0;

                    foreach (var bssid in bssidArray)
                    {
                        if (colorIndex >= colorsListSize)
                        {
                            colorIndex = 0;
                        }

                        var accessPointInfo = FilteredAccessPointsList.FirstOrDefault(ap => ap.data.BSSID == bssid);

                        if (accessPointInfo != null)
                        {
                            var name = accessPointInfo.WA_Display;
                            var intChannel = accessPointInfo.intChannel;

                            var chanwidth = GetAccessPointChannelWidth(accessPointInfo);

                            // The band is centered on the channel. For example, channel 36 with an
                            // 80 MHz width gives a chart width of 16, so it spans 28 to 44.
                            var xStart = intChannel - chanwidth / 2.0;
                            var xEnd = intChannel + chanwidth / 2.0;

                            maxChannel = Math.Max(maxChannel, (int)xEnd);

                            var colorKey = ColorsListModel.GraphColorsResources[colorIndex % ColorsListModel.GraphColorsResources.Count];
                            var color = ColorToSKColorConverter.GetSKColor(colorKey);

                            // The resource color is stored on the model because
                            // SetSeriesOpacityAndZOrder reads AccessPointColor to restyle. If the
                            // lookup or cast throws, the access point is given gray and a warning
                            // is logged.
                            try
                            {
                                accessPointInfo.AccessPointColor = (SolidColorBrush)Application.Current.Resources[colorKey];
                            }
                            catch
                            {
                                StaticLogger.logger.SendWarn($"Cannot find color resource {colorKey}");
                                accessPointInfo.AccessPointColor = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                            }

                            // Two points at the same signal height draw a flat top across the
                            // channel width; GeometrySize 0 hides the point markers.
                            var dataPoints = new[]
                            {
                            new ObservablePoint(xStart, accessPointInfo.SignalStrength),
                            new ObservablePoint(xEnd, accessPointInfo.SignalStrength)
                        };

                            var lineSeries = new LineSeries<ObservablePoint>
                            {
                                Values = dataPoints,
                                Stroke = new SolidColorPaint(color, 4),
                                Fill = new SolidColorPaint(color.WithAlpha(65)),
                                Name = name,
                                GeometrySize = 0,
                                Tag = accessPointInfo
                            };

                            WifiSeries.Add(lineSeries);
                            colorIndex++;
                        }
                    }
                }

                // When nothing was drawn, the local maximum falls back to the current XMax.
                if (maxChannel == 0)
                {
                    maxChannel = XMax;
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError($"Exception in WifiAnalyzer UpdateGraph {ex.Message}");
            }

            // New axis lists replace the old ones even if the loop above threw. The X limits come
            // from UpdateChartValues, and labels are truncated to whole channel numbers.
            WifiXAxes = new List<Axis>
            {
                new Axis
                {
                    MinLimit = _iMinX,
                    MaxLimit = _iMaxX,
                    LabelsRotation = 0,
                    MinStep = 1,
                    Labeler = value => ((int)value).ToString(),
                    LabelsPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("TextCharts")),
                    SeparatorsPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("BorderChart").WithAlpha(165)),
                    CrosshairPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("TextCharts"))
                }
            };

            // The Y range is fixed at 1 to 100.5, whatever signal values the access points have.
            WifiYAxes = new List<Axis>
            {
                new Axis
                {
                    MinLimit = 1,
                    MaxLimit = 100.5,
                    Labeler = value => ((int)value).ToString(),
                    CrosshairPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("TextCharts")),
                    LabelsPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("TextCharts"))
                }
            };

            SetSeriesOpacityAndZOrder();
        }

        /// <summary>
        /// Resets the range to 0..0 and the 5 GHz list first, so any band string other than exactly
        /// "2.4", "5" or "6" keeps those defaults; for example, "6" sets 1..233 and the 6 GHz list.
        /// </summary>
        public void UpdateChartValues(string band)
        {
            _iMinX = 0;
            _iMaxX = 0;
            _listValues = _listInterferenceValues_BAND_5GHZ;

            switch (band)
            {
                case "2.4":
                    _iMinX = _iBAND_2_4GHZ_RangeMin;
                    _iMaxX = _iBAND_2_4GHZ_RangeMax;
                    _listValues = _listInterferenceValues_BAND_2_4GHZ;
                    break;
                case "5":
                    _iMinX = _iBAND_5GHZ_RangeMin;
                    _iMaxX = _iBAND_5GHZ_RangeMax;
                    _listValues = _listInterferenceValues_BAND_5GHZ;
                    break;
                case "6":
                    _iMinX = _iBAND_6GHZ_RangeMin;
                    _iMaxX = _iBAND_6GHZ_RangeMax;
                    _listValues = _listInterferenceValues_BAND_6GHZ;
                    break;
            }
        }
        /// <summary>
        /// Converts the ChannelWidth text in MHz to a width in chart channel units. A
        /// comma-separated list uses its largest number that parses, so "20,40,80" gives 80 and
        /// then 16. A null model, text that does not parse, or an unlisted width such as "60" gives
        /// 4.
        /// </summary>
        public int GetAccessPointChannelWidth(AccessPointModel accessPointInfo)
        {
            var chanWidth = 4;

            if (accessPointInfo != null)
            {
                var strWidth = accessPointInfo.ChannelWidth;
                int intWidth = 0;
                if (strWidth.Contains(","))
                {
                    foreach (var dim in strWidth.Split(','))
                    {
                        if (!int.TryParse(dim, out int val))
                        {
                            val = 0;
                        }

                        if (val > intWidth)
                        {
                            intWidth = val;
                        }
                    }
                }
                else if (!int.TryParse(strWidth, out intWidth))
                {
                    intWidth = 0;
                }

                // Each step is the width divided by 5, matching channel numbers spaced 5 MHz
                // apart: 20 gives 4 and 160 gives 32.
                switch (intWidth)
                {
                    case 20: { chanWidth = 4; } break;
                    case 40: { chanWidth = 8; } break;
                    case 80: { chanWidth = 16; } break;
                    case 160: { chanWidth = 32; } break;
                    case 320: { chanWidth = 64; } break;
                    default: { chanWidth = 4; } break;
                }
            }

            return chanWidth;
        }

        /// <summary>
        /// Removes exactly the four handlers the constructor added; without this, the table and the
        /// window keep calling into this instance after the view is gone.
        /// </summary>
        public override void Dispose()
        {
            Globals.APTable.PropertyChanged -= APTable_PropertyChanged;
            NotificationInformation.OptimizationCollection.CollectionChanged -= OnOptimizationChanged;
            ((MainWindow)Application.Current.MainWindow).ThemeChanged -= LoadOptimizations;
            ((MainWindow)Application.Current.MainWindow).ThemeChanged -= UpdateGraph;
        }
    }
}
