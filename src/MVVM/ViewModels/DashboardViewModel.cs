/*
 * Backs the dashboard screen: it binds to shared global tables for access points, notifications,
 * categories, priorities, traffic and statistics, and turns their data into LiveCharts series and
 * axes for three charts. The constructor wires navigation commands, subscribes to change events on
 * those globals and then builds every chart once. Later rebuilds are driven only by events:
 * traffic info, statistics, optimization collection changes, the theme change on the main window,
 * and the setters of the optimization filter and visible-lines list. Dispose removes each of those
 * subscriptions, so it must run when the view model is dropped, or the global objects keep calling
 * it.
 */
using Killer.Core;
using Killer.DataAccess;
using Killer.MVVM.Models;
using Killer.MVVM.ViewModels.Interfaces;
using Killer.Services;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Painting;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.WPF;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UIUtils;

namespace Killer.MVVM.ViewModels
{
    public class DashboardViewModel : ViewModel, IOptimizationsGraphViewModel
    {
        private TrafficInfo _trafficInformation;
        private NotificationTable _notificationTable;
        public ObservableCollection<CategoryModel> CategoriesList { get; set; }

        /// <summary>
        /// Returns the dashboard title string from KStringDB as this view model's text form.
        /// </summary>
        public override string ToString()
        {
            return KStringDB.KStringDB.DashboardTitle;
        }

        public ObservableCollection<PriorityGroupModel> PrioritiesList { get; set; }
        public TrafficInfo TrafficInformation { get; set; }
        public NotificationTable NotificationInformation { get; set; }

        private INavigationService _navigationService;
        public INavigationService NavigationService
        {
            get { return _navigationService; }
            set
            {
                _navigationService = value;
                OnPropertyChanged(nameof(NavigationService));
            }
        }

        public RelayCommand NavigateDashboardCommand { get; set; }
        public RelayCommand NavigateSettingsCommand { get; set; }
        public RelayCommand NavigatePrioritizationEngineCommand { get; set; }
        public RelayCommand NavigateGameFastCommand { get; set; }
        public RelayCommand NavigateStatisticsCommand { get; set; }
        public RelayCommand NavigateDoubleShotCommand { get; set; }
        public RelayCommand NavigateIntelligenceEngineCommand { get; set; }
        public RelayCommand NavigateWiFiAnalyzerCommand { get; set; }
        public RelayCommand NavigateSmartAccessPointCommand { get; set; }
        public RelayCommand NavigateAIOCCommand { get; set; }
        public RelayCommand NavigateInfoCommand { get; set; }

        /// <summary>
        /// Set to 0 in the constructor and not changed anywhere else in this class.
        /// </summary>
        public double YMin { get; set; }

        private ObservableCollection<ISeries> _networkTrafficChartSeries;
        private List<Axis> _networkTrafficChartXAxes;
        private List<Axis> _networkTrafficChartYAxes;

        public ObservableCollection<ISeries> NetworkTrafficChartSeries
        {
            get { return _networkTrafficChartSeries; }
            set
            {
                _networkTrafficChartSeries = value;
                OnPropertyChanged(nameof(NetworkTrafficChartSeries));
            }
        }

        public List<Axis> NetworkTrafficChartXAxes
        {
            get { return _networkTrafficChartXAxes; }
            set
            {
                _networkTrafficChartXAxes = value;
                OnPropertyChanged(nameof(NetworkTrafficChartXAxes));
            }
        }

        public List<Axis> NetworkTrafficChartYAxes
        {
            get { return _networkTrafficChartYAxes; }
            set
            {
                _networkTrafficChartYAxes = value;
                OnPropertyChanged(nameof(NetworkTrafficChartYAxes));
            }
        }

        /// <summary>
        /// Rebuilt on every Load_TrafficInfo call from the "TextCharts" color, so a theme change
        /// also refreshes the legend color.
        /// </summary>
        public SolidColorPaint LegendColor { get; set; }

        public bool IsFiltersVisible { get; set; }

        public BandwidthPast7Days allTrafficBWPast7Days { get; set; }

        private double _TotalMB7Days;
        public double TotalMB7Days
        {
            get { return _TotalMB7Days; }
            set { _TotalMB7Days = value; OnPropertyChanged(nameof(TotalMB7Days)); }
        }

        private ObservableCollection<ISeries> _allTrafficChartSeries;
        private List<Axis> _allTrafficChartXAxes;
        private List<Axis> _allTrafficChartYAxes;

        public ObservableCollection<ISeries> AllTrafficChartSeries
        {
            get { return _allTrafficChartSeries; }
            set
            {
                _allTrafficChartSeries = value;
                OnPropertyChanged(nameof(AllTrafficChartSeries));
            }
        }

        public List<Axis> AllTrafficChartXAxes
        {
            get { return _allTrafficChartXAxes; }
            set
            {
                _allTrafficChartXAxes = value;
                OnPropertyChanged(nameof(AllTrafficChartXAxes));
            }
        }

        public List<Axis> AllTrafficChartYAxes
        {
            get { return _allTrafficChartYAxes; }
            set
            {
                _allTrafficChartYAxes = value;
                OnPropertyChanged(nameof(AllTrafficChartYAxes));
            }
        }

        public double OptimizationYMax { get; set; }
        private ObservableCollection<OptimizationsModel> _optimizationsList;
        public ObservableCollection<OptimizationsModel> OptimizationsList { get; set; }

        private OptimizationChartHelper.OptimizationFilterType _optimizationFilter;

        public OptimizationChartHelper.OptimizationFilterType OptimizationFilter
        {
            get { return _optimizationFilter; }
            // Changing the filter rebuilds the optimization chart at once, so OptimizationsList
            // must already be assigned before this setter first runs in the constructor.
            set { _optimizationFilter = value; OnPropertyChanged(nameof(OptimizationFilter));LoadOptimizations(); }
        }
        public ObservableCollection<KeyValuePair<OptimizationChartHelper.OptimizationFilterType, string>> OptimizationFiltersList { get; set; }
        /// <summary>
        /// Starts as an empty collection rather than null, because the OptimizationFilter setter in
        /// the constructor calls LoadOptimizations before OptimizationsWeShowList is assigned.
        /// </summary>
        private ObservableCollection<LineVisibilityModel> _optimizationsWeShowList = new ObservableCollection<LineVisibilityModel>();
        /// <summary>
        /// Replacing the whole list rebuilds the chart; changing IsVisible on an item inside it
        /// does not go through this setter.
        /// </summary>
        public ObservableCollection<LineVisibilityModel> OptimizationsWeShowList { get => _optimizationsWeShowList; set { _optimizationsWeShowList = value; OnPropertyChanged(nameof(OptimizationsWeShowList)); LoadOptimizations(); } }

        private ObservableCollection<AccessPointModel> _accessPointList;
        public ObservableCollection<AccessPointModel> AccessPointList
        {
            get { return _accessPointList; }
            set
            {
                _accessPointList = value;
                OnPropertyChanged(nameof(AccessPointList));
            }
        }

        /// <summary>
        /// Counted afresh on every read by scanning the shared access point collection; with three
        /// entries of which one has data.isCurrent set, this returns 1.
        /// </summary>
        public int AccessPointListConnected { get { return _accessPointList.Where(x => x.data.isCurrent).Count(); } }
        /// <summary>
        /// Same scan as above but counts entries whose data.hasProfile is set.
        /// </summary>
        public int AccessPointListAuthorized { get { return _accessPointList.Where(x => x.data.hasProfile).Count(); } }
        private List<string> _applicationsLegend;

        public List<string> ApplicationsLegend
        {
            get { return _applicationsLegend; }
            set
            {
                _applicationsLegend = value;
                OnPropertyChanged(nameof(ApplicationsLegend));
            }
        }


        public bool IsNavVisible { get; set; }

        public List<string> FiltersByApps { get; set; }
        public string SelectedFilterByApps { get; set; }

        public List<string> FiltersByDirection { get; set; }
        public string SelectedFilterByDirection { get; set; }
        public List<string> FiltersByDuration { get; set; }
        public string SelectedFilterByDuration { get; set; }
        public NetworkStatusHelper NetStatusInfo { get; set; }

        private ObservableCollection<ISeries> _optimizationsSeries;
        public ObservableCollection<ISeries> OptimizationsSeries
        {
            get { return _optimizationsSeries; }
            set
            {
                _optimizationsSeries = value;
                OnPropertyChanged(nameof(OptimizationsSeries));
            }
        }

        private List<Axis> _xAxes;
        public List<Axis> XAxes
        {
            get { return _xAxes; }
            set
            {
                _xAxes = value;
                OnPropertyChanged(nameof(XAxes));
            }
        }

        private List<Axis> _yAxes;
        public List<Axis> YAxes
        {
            get { return _yAxes; }
            set
            {
                _yAxes = value;
                OnPropertyChanged(nameof(YAxes));
            }
        }

        public DashboardViewModel(INavigationService navService)
        {
            OptimizationsSeries = new ObservableCollection<ISeries>();
            XAxes = new List<Axis>();
            YAxes = new List<Axis>();
            NetworkTrafficChartSeries = new ObservableCollection<ISeries>();
            NetworkTrafficChartXAxes = new List<Axis>();
            NetworkTrafficChartYAxes = new List<Axis>();
            OptimizationYMax = 10;

            // Refers to the global collection itself, so the CollectionChanged subscription on the
            // next line fires for the same items the view binds to.
            AccessPointList = Globals.APTable.fullColl;
            Globals.APTable.fullColl.CollectionChanged += FullAPListColl_CollectionChanged;
            NavigationService = navService;
            // Each command can always execute; it only asks the navigation service to open the
            // target view model under a display name.
            NavigateDashboardCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<DashboardViewModel>("Dashboard");
            }, o => true);
            NavigateSettingsCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<SettingsViewModel>("Settings");
            }, o => true);
            NavigatePrioritizationEngineCommand = new RelayCommand(o =>
            {
                // PrioritizationEngine and GameFast open the same view model and differ only in
                // the integer argument, 0 here and 1 for GameFast.
                NavigationService.NavigateTo<PrioritizationEngineViewModel>("Prioritization Engine", 0);
            }, o => true);
            NavigateIntelligenceEngineCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<IntelligenceEngineViewModel>("Intelligence Engine", 0);
            }, o => true);
            NavigateStatisticsCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<StatisticsViewModel>("Statistics");
            }, o => true);
            NavigateDoubleShotCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<DoubleShotViewModel>("Double Shot");
            }, o => true);
            NavigateSmartAccessPointCommand = new RelayCommand(o =>
            {
                // Smart Access Point opens IntelligenceEngineViewModel with argument 1, while the
                // Intelligence Engine command passes 0.
                NavigationService.NavigateTo<IntelligenceEngineViewModel>("Smart Access Point", 1);
            }, o => true);
            NavigateGameFastCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<PrioritizationEngineViewModel>("Prioritization Engine", 1);
            }, o => true);
            NavigateInfoCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<InfoViewModel>("Information");
            }, o => true);

            ((MainWindow)System.Windows.Application.Current.MainWindow).ThemeChanged += LoadCharts;

            NotificationInformation = Globals.NotificationTbl;
            NotificationInformation.OptimizationCollection.CollectionChanged += OnOptimizationChanged;
            OptimizationsList = NotificationInformation.OptimizationCollection;
            OptimizationFiltersList = OptimizationChartHelper.GetOptimizationTypeFilterList();
            // Needs at least two entries from GetOptimizationTypeFilterList, and selecting one
            // triggers a first chart load through the setter.
            OptimizationFilter=OptimizationFiltersList[1].Key;
            // Builds one visibility entry per optimization type listed in the notification table;
            // each starts visible and is labeled by the type's ToString. The setter triggers
            // another load that now honors this list.
            OptimizationsWeShowList = new ObservableCollection<LineVisibilityModel>(Globals.NotificationTbl.listOfOptimizationsWeShow.Select(a=>new LineVisibilityModel() { Label=a.ToString(),IsVisible=true,Type=a}).ToList());

            CategoriesList = Globals.CategoryTbl.CategoryCollection;
            PrioritiesList = Globals.PriorityTbl.PriorityCollection;
            TrafficInformation = Globals.TrafficInformation;
            // Only the Top5BandwidthDiffDownOverTime property is acted on; see
            // OnTrafficInfoChanged.
            TrafficInformation.PropertyChanged += OnTrafficInfoChanged;
            YMin = 0;
            IsFiltersVisible = false;
            ApplicationsLegend = new List<string>();
            // The BandwidthPast7Days reference is read once here; later statistics rebuilds use
            // this stored reference and do not fetch it again from Globals.StatisticsInfo.
            allTrafficBWPast7Days = Globals.StatisticsInfo.BandwidthPast7Days;
            Globals.StatisticsInfo.PropertyChanged += StatisticsInfo_PropertyChanged;
            // The three chart builds run after every source they read has been assigned above;
            // moving them earlier would hand null sources to the helpers.
            Load_TrafficInfo();
            Load_AllTrafficInfo_LiveCharts();
            LoadOptimizations();
            IsNavVisible = true;

            // Each filter list holds a single "Default" entry, and that entry is selected.
            FiltersByApps = new List<string>() { "Default" };
            SelectedFilterByApps = "Default";
            FiltersByDirection = new List<string>() { "Default" };
            SelectedFilterByDirection = "Default";
            FiltersByDuration = new List<string>() { "Default" };
            SelectedFilterByDuration = "Default";
            NetStatusInfo = Globals.NetStatusHelper;

        }

        /// <summary>
        /// Rebuilds the seven-day chart on any statistics property change, without checking which
        /// property changed.
        /// </summary>
        private void StatisticsInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Load_AllTrafficInfo_LiveCharts();
        }

        /// <summary>
        /// Only writes the current connected and authorized counts to the console; it does not
        /// raise a change notification for either count.
        /// </summary>
        private void FullAPListColl_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Console.WriteLine("got updated APCollection - " + AccessPointListConnected.ToString() + " and " + AccessPointListAuthorized.ToString());

        }

        /// <summary>
        /// Runs on the main window's ThemeChanged event, so the traffic and optimization charts
        /// pick up colors again. The seven-day chart is not rebuilt here.
        /// </summary>
        private void LoadCharts()
        {
            Load_TrafficInfo();
            LoadOptimizations();
        }
        private void OnTrafficInfoChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other traffic properties are ignored, so they do not trigger a costly chart rebuild.
            if (e.PropertyName == nameof(TrafficInformation.Top5BandwidthDiffDownOverTime))
                Load_TrafficInfo();
        }

        /// <summary>
        /// NetworkTrafficChartHelper returns series and axes; they are copied into new collections
        /// so the bound properties get new instances and raise change events.
        /// </summary>
        public void Load_TrafficInfo()
        {
            var (networkTrafficChartSeries, networkTrafficChartXAxes, networkTrafficChartYAxes) = NetworkTrafficChartHelper.LoadTrafficChart(TrafficInformation);

            LegendColor = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("TextCharts"));
            OnPropertyChanged(nameof(LegendColor));
            NetworkTrafficChartSeries = new ObservableCollection<ISeries>(networkTrafficChartSeries);
            NetworkTrafficChartXAxes = new List<Axis>(networkTrafficChartXAxes);
            NetworkTrafficChartYAxes = new List<Axis>(networkTrafficChartYAxes);
            OnPropertyChanged(nameof(NetworkTrafficChartSeries));
            OnPropertyChanged(nameof(NetworkTrafficChartXAxes));
            OnPropertyChanged(nameof(NetworkTrafficChartYAxes));
        }
        /// <summary>
        /// Sums download and upload per day into megabytes, totals them and sets y-axis limits with
        /// padding around the data range.
        /// </summary>
        public void Load_AllTrafficInfo_LiveCharts()
        {
            var trafficPast7Days = new List<double>();
            double tot = 0;
            // max starts at 10 and min at 0, so the axis never spans less than 0..10 and min stays
            // 0 unless a day value is negative.
            double max = 10;
            double min = 0;
            // Day count follows TotalDown. If TotalUp is shorter, later days use download only;
            // extra TotalUp entries are ignored.
            for (int d = 0; d < allTrafficBWPast7Days.TotalDown.Count(); d++)
            {
                double val = allTrafficBWPast7Days.TotalDown[d];
                if (d < allTrafficBWPast7Days.TotalUp.Count())
                {
                    val += allTrafficBWPast7Days.TotalUp[d];
                }
                // The cast to long drops any fractional part of the summed value before
                // ServiceHelper.LongBitsToMegaBytes converts it.
                double mb = ServiceHelper.LongBitsToMegaBytes((long)val);
                tot += mb;
                if (mb > max)
                {
                    max = mb;
                }
                if (mb < min)
                {
                    min = mb;
                }
                trafficPast7Days.Add(mb);
            }
            // TotalMB7Days raises its own change event, so the displayed total updates with the
            // chart.
            TotalMB7Days = tot;

            // Padding is a quarter of the range. For example, days of 4, 20 and 12 MB give max 20
            // and min 0, so padding is 5 and the axis runs from -5 to 25. If every day stays at or
            // below 10, padding is 2.5 and the axis runs from -2.5 to 12.5.
            var distanceBarLimits = 0.5 * (max - min) / 2;
            
            AllTrafficChartSeries = new ObservableCollection<ISeries>
                {
                new LineSeries<double>
                {
                    // One point per day in TotalDown order, drawn as a 2-pixel line with no fill
                    // and no point markers.
                    Values =trafficPast7Days,
                    Stroke=new SolidColorPaint(ColorToSKColorConverter.GetSKColor("GraphLightBlue"),2),
                    Fill=null,
                    GeometrySize=0
                }
            };
            AllTrafficChartXAxes = new List<Axis>
                {
                new Axis
                {
                    // Axis labels and ticks are hidden; only the y-axis draws separator lines.
                    LabelsPaint = null,
                    TicksPaint = null,

                }
            };
            AllTrafficChartYAxes = new List<Axis>
                {
                new Axis
                {
                    LabelsPaint = null,
                    TicksPaint = null,
                    SeparatorsPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("BorderChart")),
                    MinLimit = min- distanceBarLimits,
                    MaxLimit=max + distanceBarLimits
                }
            };
            OnPropertyChanged(nameof(AllTrafficChartSeries));
            OnPropertyChanged(nameof(AllTrafficChartXAxes));
            OnPropertyChanged(nameof(AllTrafficChartYAxes));
        }
        /// <summary>
        /// Any add, remove, replace or reset on the optimization collection rebuilds the whole
        /// chart rather than patching single points.
        /// </summary>
        private void OnOptimizationChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            LoadOptimizations();
        }
        /// <summary>
        /// OptimizationChartHelper builds series and axes from the optimization records, keeping
        /// only the types marked visible and the selected filter. It also returns the largest y
        /// value, which is stored in OptimizationYMax.
        /// </summary>
        public void LoadOptimizations()
        {
            var (optimizationsSeries, xAxes, yAxes, maxYValue) = OptimizationChartHelper.LoadOptimizations(OptimizationsList, OptimizationsWeShowList, OptimizationFilter);

            OptimizationsSeries = optimizationsSeries;
            XAxes = xAxes;
            YAxes = yAxes;
            OptimizationYMax = maxYValue;

            OnPropertyChanged(nameof(OptimizationsSeries));
            OnPropertyChanged(nameof(XAxes));
            OnPropertyChanged(nameof(YAxes));
        }

        /// <summary>
        /// Each handler attached in the constructor is detached here, one for each event source,
        /// including the main window's ThemeChanged. Without this, the global tables and the main
        /// window keep this instance alive and keep rebuilding its charts.
        /// </summary>
        public override void Dispose()
        {
            Globals.APTable.fullColl.CollectionChanged -= FullAPListColl_CollectionChanged;
            NotificationInformation.OptimizationCollection.CollectionChanged -= OnOptimizationChanged;
            TrafficInformation.PropertyChanged -= OnTrafficInfoChanged;
            Globals.StatisticsInfo.PropertyChanged -= StatisticsInfo_PropertyChanged;
            ((MainWindow)System.Windows.Application.Current.MainWindow).ThemeChanged -= LoadCharts;
        }
    }
}
