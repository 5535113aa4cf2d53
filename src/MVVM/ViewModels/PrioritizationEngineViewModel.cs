/*
 * Backs the prioritization page. It keeps live copies of GameFast figures (converted from MB to
 * GB), the BWC flag from the priority table and the traffic info object, updating them from their
 * PropertyChanged events. The network traffic chart is rebuilt by Load_TrafficInfo, which passes
 * the three selected filter strings and TrafficInformation to NetworkTrafficChartHelper and
 * replaces the series and axis collections with the result. A chart rebuild is triggered by a
 * change to Top5BandwidthDiffDownOverTime or by the main window's ThemeChanged event. Dispose
 * removes all four subscriptions made by the constructor.
 */
using System.Collections.ObjectModel;
using Killer.Core;
using Killer.DataAccess;
using Killer.MVVM.Models;
using Killer.KStringDB;
using Killer.Services;
using System.ComponentModel;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using System.Collections.Generic;
using UIUtils;
using System.Windows;

namespace Killer.MVVM.ViewModels
{
    public class PrioritizationEngineViewModel : ViewModel, ITabbedViewModel, INotifyPropertyChanged
    {
        private int _tabbedIndex;
        private double _gbsaved;
        private double _totalgb;
        private int _servicespaused;
        private bool _isGameFastEnabled;
        private ObservableCollection<ISeries> _networkTrafficChartSeries;
        private ObservableCollection<Axis> _networkTrafficChartXAxes;
        private ObservableCollection<Axis> _networkTrafficChartYAxes;

        private ObservableCollection<ApplicationLegendModel> _applicationsLegend;
        private bool _isBWCEnabled;

        /// <summary>
        /// Stored without a change notification, and SetSelectedTabIndex simply assigns it, so a
        /// change of index is not reported to bindings.
        /// </summary>
        public int TabbedIndex
        {
            get => _tabbedIndex;
            set
            {
                _tabbedIndex = value;
            }
        }

        public void SetSelectedTabIndex(int tabIndex)
        {
            TabbedIndex = tabIndex;
        }

        public override string ToString() { return KStringDB.KStringDB.PrioEngineTitle; }
        /// <summary>
        /// Static, so it is shared by every instance; each constructor run sets it again to
        /// Globals.ApplicationTbl.ApplicationsColl.
        /// </summary>
        public static ObservableCollection<ApplicationModel> Applications { get; set; }
        public TrafficInfo TrafficInformation { get; set; }
        public GameFastInfo GamefastInfo { get; set; }
        public double GameFastGBSaved
        {
            get => _gbsaved;
            set
            {
                if (_gbsaved != value)
                {
                    _gbsaved = value;
                    OnPropertyChanged(nameof(GameFastGBSaved));
                }
            }
        }
        public double GameFastGBTotal
        {
            get => _totalgb;
            set
            {
                if (_totalgb != value)
                {
                    _totalgb = value;
                    OnPropertyChanged(nameof(GameFastGBTotal));
                }
            }
        }

        public int GameFastServicesPaused
        {
            get => _servicespaused;
            set
            {
                if (_servicespaused != value)
                {
                    _servicespaused = value;
                    OnPropertyChanged(nameof(GameFastServicesPaused));
                }
            }
        }
        public bool IsGameFastEnabled
        {
            get => _isGameFastEnabled;
            set
            {
                if (_isGameFastEnabled != value)
                {
                    _isGameFastEnabled = value;
                    OnPropertyChanged(nameof(IsGameFastEnabled));
                }
            }
        }

        /// <summary>
        /// An auto-property without notification, so Load_TrafficInfo raises its change by hand
        /// after replacing the paint.
        /// </summary>
        public SolidColorPaint LegendColor { get; set; }
        public ObservableCollection<ISeries> NetworkTrafficChartSeries
        {
            get => _networkTrafficChartSeries;
            set
            {
                _networkTrafficChartSeries = value;
                OnPropertyChanged(nameof(NetworkTrafficChartSeries));
            }
        }
        public ObservableCollection<Axis> NetworkTrafficChartXAxes
        {
            get => _networkTrafficChartXAxes;
            set
            {
                _networkTrafficChartXAxes = value;
                OnPropertyChanged(nameof(NetworkTrafficChartXAxes));
            }
        }
        public ObservableCollection<Axis> NetworkTrafficChartYAxes
        {
            get => _networkTrafficChartYAxes;
            set
            {
                _networkTrafficChartYAxes = value;
                OnPropertyChanged(nameof(NetworkTrafficChartYAxes));
            }
        }
        public double YMin { get; set; }
        public double YMax { get; set; }

        /// <summary>
        /// Setting this raises no notification, and IsNavVisible is derived from it, so bound views
        /// are not told when either value changes.
        /// </summary>
        public bool IsFiltersVisible { get; set; }

        public bool IsNavVisible
        {
            get
            {
                return !IsFiltersVisible;
            }
        }

        /// <summary>
        /// The filter lists and selections hold display strings taken from
        /// KUIHelper.FilterToStringDict; the selections are read only when Load_TrafficInfo runs,
        /// so changing one does not redraw the chart by itself.
        /// </summary>
        public List<string> FiltersByApps { get; set; }

        public string SelectedFilterByApps { get; set; }

        public List<string> FiltersByDirection { get; set; }

        public string SelectedFilterByDirection { get; set; }

        public List<string> FiltersByDuration { get; set; }

        public string SelectedFilterByDuration { get; set; }
        public ObservableCollection<ApplicationLegendModel> ApplicationsLegend
        {
            get => _applicationsLegend;
            set
            {
                _applicationsLegend = value;
                OnPropertyChanged(nameof(ApplicationsLegend));
            }
        }


        public bool IsBWCEnabled
        {
            get { return _isBWCEnabled; }
            set
            {
                if (_isBWCEnabled != value)
                {
                    _isBWCEnabled = value;
                    OnPropertyChanged(nameof(IsBWCEnabled));
                }
            }
        }

        /// <summary>
        /// The chart is not built here: series and axes stay null until Load_TrafficInfo runs,
        /// either on a matching traffic change, on a theme change, or through an outside call,
        /// since the method is public.
        /// </summary>
        public PrioritizationEngineViewModel()
        {
            Applications = Globals.ApplicationTbl.ApplicationsColl;
            Globals.PriorityTbl.PropertyChanged += PriorityTbl_PropertyChanged;
            // The next subscription, to the main window's ThemeChanged, makes Load_TrafficInfo run
            // again so the legend colour is re-read from the current theme.
            Globals.GameFastInformation.PropertyChanged += GamefastInfo_PropertyChanged;
            ((MainWindow)Application.Current.MainWindow).ThemeChanged += Load_TrafficInfo;
            GamefastInfo = Globals.GameFastInformation;
            GameFastServicesPaused = Globals.GameFastInformation.ServicesPaused;
            // The value is cast to double before dividing, so fractions are kept; for example,
            // 1536 MB becomes 1.5 GB.
            GameFastGBSaved = ((double)Globals.GameFastInformation.MBSaved) / 1024;
            GameFastGBTotal = ((double)Globals.GameFastInformation.TotalMB) / 1024;
            IsGameFastEnabled = Globals.GameFastInformation.IsEnabled;
            TrafficInformation = Globals.TrafficInformation;
            TrafficInformation.PropertyChanged += OnTrafficInfoChanged;
            IsBWCEnabled = Globals.PriorityTbl.IsBWCEnabled;
            YMin = 0;
            YMax = 1;
            // Starts true, so IsNavVisible starts false.
            IsFiltersVisible = true;
            FiltersByApps = new List<string>
            {
                KUIHelper.FilterToStringDict[KUIHelper.FilterID.Top3Apps],
                KUIHelper.FilterToStringDict[KUIHelper.FilterID.Top3PinnedApps]
            };
            // The default selections come from the same dictionary entries that fill the lists, so
            // each default matches an item in its list: Top3Apps, Download and OneMin.
            SelectedFilterByApps = KUIHelper.FilterToStringDict[KUIHelper.FilterID.Top3Apps];
            FiltersByDirection = new List<string>
            {
                KUIHelper.FilterToStringDict[KUIHelper.FilterID.Download],
                KUIHelper.FilterToStringDict[KUIHelper.FilterID.Upload]
            };
            SelectedFilterByDirection = KUIHelper.FilterToStringDict[KUIHelper.FilterID.Download];
            FiltersByDuration = new List<string>
            {
                KUIHelper.FilterToStringDict[KUIHelper.FilterID.OneMin],
                KUIHelper.FilterToStringDict[KUIHelper.FilterID.TenMins],
                KUIHelper.FilterToStringDict[KUIHelper.FilterID.ThirtyMins],
                KUIHelper.FilterToStringDict[KUIHelper.FilterID.OneHour],
                KUIHelper.FilterToStringDict[KUIHelper.FilterID.TwelveHours],
                KUIHelper.FilterToStringDict[KUIHelper.FilterID.OneDay],
            };
            SelectedFilterByDuration = KUIHelper.FilterToStringDict[KUIHelper.FilterID.OneMin];
            ApplicationsLegend = new ObservableCollection<ApplicationLegendModel>();
        }

        private void PriorityTbl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsBWCEnabled is handled; other priority-table changes are ignored. This handler
            // runs on whichever thread raises the event.
            if (e.PropertyName == "IsBWCEnabled")
            {
                IsBWCEnabled = Globals.PriorityTbl.IsBWCEnabled;
            }
        }

        private void GamefastInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Invoke runs the update on the UI dispatcher whatever thread raises the event, and it
            // blocks that thread until the setters and their notifications finish.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (e.PropertyName == "MBSaved")
                {
                    GameFastGBSaved = ((double)Globals.GameFastInformation.MBSaved) / 1024;
                }
                else if (e.PropertyName == "TotalMB")
                {
                    GameFastGBTotal = ((double)Globals.GameFastInformation.TotalMB) / 1024;
                }
                else if (e.PropertyName == "ServicesPaused")
                {
                    GameFastServicesPaused = Globals.GameFastInformation.ServicesPaused;
                }
                else if (e.PropertyName == "IsEnabled")
                {
                    IsGameFastEnabled = Globals.GameFastInformation.IsEnabled;
                }
            });

        }
        private void OnTrafficInfoChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only this property triggers a rebuild; other TrafficInformation changes leave the
            // chart as it is.
            if (e.PropertyName == "Top5BandwidthDiffDownOverTime")
            {
                Load_TrafficInfo();
            }
        }

        public void Load_TrafficInfo()
        {
            // The "TextCharts" colour resource is looked up on every call, which is why a theme
            // change can refresh the legend through this method.
            var legendColor = ColorToSKColorConverter.GetSKColor("TextCharts");
            LegendColor = new SolidColorPaint(legendColor);
            OnPropertyChanged(nameof(LegendColor));

            // Delegate all chart processing logic to DataAccess helper
            var (series, xAxes, yAxes) = NetworkTrafficChartHelper.LoadTrafficChartWithFilters(SelectedFilterByDuration, SelectedFilterByApps,
                SelectedFilterByDirection, TrafficInformation);

            // Update collections and notify UI
            NetworkTrafficChartSeries = new ObservableCollection<ISeries>(series);
            // New collections replace the old ones instead of being updated in place, so bindings
            // receive fresh instances from the setters.
            NetworkTrafficChartXAxes = new ObservableCollection<Axis>(xAxes);
            NetworkTrafficChartYAxes = new ObservableCollection<Axis>(yAxes);

            OnPropertyChanged(nameof(NetworkTrafficChartSeries));
            OnPropertyChanged(nameof(NetworkTrafficChartXAxes));
            OnPropertyChanged(nameof(NetworkTrafficChartYAxes));
        }

        /// <summary>
        /// Without these removals, the global objects and the main window would keep this instance
        /// alive and would go on rebuilding its chart.
        /// </summary>
        public override void Dispose()
        {
            Globals.PriorityTbl.PropertyChanged -= PriorityTbl_PropertyChanged;
            Globals.GameFastInformation.PropertyChanged -= GamefastInfo_PropertyChanged;
            TrafficInformation.PropertyChanged -= OnTrafficInfoChanged;
            ((MainWindow)Application.Current.MainWindow).ThemeChanged -= Load_TrafficInfo;
        }
    }
}
