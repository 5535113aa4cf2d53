/*
 * View model for a statistics page. It lists the top five applications by bandwidth and by hours
 * for a chosen traffic-category filter, and draws a seven-day download/upload column chart. All
 * data comes from Globals.StatisticsInfo and Globals.CategoryTbl. Every StatisticsInfo change
 * rebuilds the two lists and resyncs DCAConsent, and a StatisticsAppDataList change also rebuilds
 * the chart. Changing StatisticsFilter rebuilds the lists at once, and the main window's
 * ThemeChanged event rebuilds the chart so its colours are re-read. Dispose detaches both
 * handlers; until then, the global objects keep this instance alive and keep updating it.
 */
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using Killer.Core;
using Killer.DataAccess;
using Killer.MVVM.Models;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using static UIUtils.ServiceHelper;

namespace Killer.MVVM.ViewModels
{
    public class StatisticsViewModel : ViewModel, IDisposable
    {
        /// <summary>
        /// A member missing from DictStatisticFilterToCatIDs makes updateLists throw
        /// KeyNotFoundException when that filter is selected. A member missing from
        /// FilterCategoryLabels never appears in StatisticsFiltersList.
        /// </summary>
        public enum StatisticCategoryFilterType
        {
            AllCategories,
            AI,
            Creator,
            Productivity,
            Downloads,
            Games,
            RealTime,
            Streaming,            
        };

        #region Class Fields

        /// <summary>
        /// Backing field for DCAConsent; writing it directly skips both the change check and the
        /// notification.
        /// </summary>
        public bool _dcaConsent;
        /// <summary>
        /// The constructor copies these pairs into StatisticsFiltersList in enumeration order and
        /// takes the first pair as the starting filter.
        /// </summary>
        public static readonly Dictionary<StatisticCategoryFilterType, string> FilterCategoryLabels = new Dictionary<StatisticCategoryFilterType, string>()
        {
            { StatisticCategoryFilterType.AllCategories, KStringDB.KStringDB.AllTrafficCategories },                
            { StatisticCategoryFilterType.AI, KStringDB.KStringDB.AI },
            { StatisticCategoryFilterType.Creator, KStringDB.KStringDB.Creator },
            { StatisticCategoryFilterType.Productivity, KStringDB.KStringDB.Productivity },
            { StatisticCategoryFilterType.Downloads, KStringDB.KStringDB.Downloads },
            { StatisticCategoryFilterType.Games, KStringDB.KStringDB.Gaming },
            { StatisticCategoryFilterType.RealTime, KStringDB.KStringDB.VoiceVideo },
            { StatisticCategoryFilterType.Streaming, KStringDB.KStringDB.Streaming },
        };
        /// <summary>
        /// Downloads also admits Browsing apps. As a result, Browsing apps appear only under
        /// Downloads and AllCategories, and Other apps only under AllCategories.
        /// </summary>
        public static readonly Dictionary<StatisticCategoryFilterType, List<CategoryID>> DictStatisticFilterToCatIDs = new Dictionary<StatisticCategoryFilterType, List<CategoryID>>()
        {
            { StatisticCategoryFilterType.AllCategories, new List<CategoryID>() { CategoryID.AI, CategoryID.Gaming, CategoryID.Creator, CategoryID.Productivity, CategoryID.Downloads, CategoryID.Browsing, CategoryID.RealTime, CategoryID.Streaming, CategoryID.Other } },
            { StatisticCategoryFilterType.AI, new List<CategoryID>() { CategoryID.AI } },
            { StatisticCategoryFilterType.Creator, new List<CategoryID>() { CategoryID.Creator } },
            { StatisticCategoryFilterType.Productivity, new List<CategoryID>() { CategoryID.Productivity } },
            { StatisticCategoryFilterType.Downloads, new List<CategoryID>() { CategoryID.Downloads, CategoryID.Browsing } },
            { StatisticCategoryFilterType.Games, new List<CategoryID>() { CategoryID.Gaming } },
            { StatisticCategoryFilterType.RealTime, new List<CategoryID>() { CategoryID.RealTime } },
            { StatisticCategoryFilterType.Streaming, new List<CategoryID>() { CategoryID.Streaming } },
        };
        /// <summary>
        /// Backing field for StatisticsFilter; assigning it directly does not rebuild the lists.
        /// </summary>
        public StatisticCategoryFilterType _statisticsFilter;
        private ObservableCollection<StatisticsAppData> _top5BW = new ObservableCollection<StatisticsAppData>();
        private ObservableCollection<StatisticsAppData> _top5Hr = new ObservableCollection<StatisticsAppData>();

        #endregion

        public ObservableCollection<StatisticsAppData> StatisticsAppDataList { get; set; }
        public ObservableCollection<StatisticsAppData> Top5AppsBW
        {
            get => _top5BW;
            set
            {
                _top5BW = value;
                OnPropertyChanged("Top5AppsBW");
            }
        }

        public override string ToString()
        {
            return KStringDB.KStringDB.StatisticsTitle;
        }

        public ObservableCollection<StatisticsAppData> Top5AppsHours
        {
            get => _top5Hr;
            set
            {
                _top5Hr = value;
                OnPropertyChanged("Top5AppsHours");
            }
        }

        public BandwidthPast7Days bwPast7Days { get; set; }

        /// <summary>
        /// Replaced by updateBars, which raises their notifications by hand because these
        /// auto-properties raise none.
        /// </summary>
        public ISeries[] Series { get; set; }
        public List<Axis> XAxes { get; set; }
        public List<Axis> YAxes { get; set; }

        public bool DCAConsent 
        {
            get { return _dcaConsent; }
            set 
            { 
                // The equality check means that the StatisticsInfo handler, which resyncs on every
                // change, raises DCAConsent only when consent actually flips.
                if(_dcaConsent != value)
                { 
                    _dcaConsent = value;
                    OnPropertyChanged("DCAConsent");
                }
            }
        }

        public ObservableCollection<KeyValuePair<StatisticCategoryFilterType, string>> StatisticsFiltersList { get; set; }
        public StatisticCategoryFilterType StatisticsFilter {
            get { return _statisticsFilter; }
            // Every assignment re-filters, even when the same filter is chosen again.
            set
            {
                _statisticsFilter = value;
                OnPropertyChanged("StatisticsFilter");
                updateLists();
            }
        }

        public StatisticsViewModel()
        {
            // StatisticsAppDataList must be assigned before StatisticsFilter below, because the
            // filter setter calls updateLists and any filter other than AllCategories reads that
            // list.
            CategoriesList = Globals.CategoryTbl.CategoryCollection;
            StatisticsAppDataList = Globals.StatisticsInfo.StatisticsAppDataList;
            NetworksList = Globals.StatisticsInfo.StatisticsAPList;
            DCAConsent = Globals.StatisticsInfo.DCAConsent;

            StatisticsFiltersList = new ObservableCollection<KeyValuePair<StatisticCategoryFilterType, string>>(FilterCategoryLabels);
            StatisticsFilter = StatisticsFiltersList[0].Key;

            // The cast throws InvalidCastException if the current main window is another type.
            // Dispose must reach the same window for the ThemeChanged handler to be removed.
            Globals.StatisticsInfo.PropertyChanged += StatisticsInfo_PropertyChanged;
            ((MainWindow)System.Windows.Application.Current.MainWindow).ThemeChanged += updateBars;

            // The StatisticsFilter setter above has already built the lists once; updateBars gives
            // the chart its first data.
            updateLists();
            updateBars();
        }

        private void StatisticsInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Lists are rebuilt on any global statistics change, while the chart is rebuilt only
            // once per update, when StatisticsHelper announces the new StatisticsAppDataList (the
            // seven-day bandwidth is rebuilt in the same update).
            updateLists();

            DCAConsent = Globals.StatisticsInfo.DCAConsent;

            if (e.PropertyName == "StatisticsAppDataList")
                updateBars();
        }

        /// <summary>
        /// Builds both top-five lists for the current filter, sorted by BandwidthTotalMB or
        /// HoursTotal in descending order. OrderByDescending is stable, so tied apps keep their
        /// source order. With eight matching apps, only the five largest are kept. With none, a
        /// single placeholder holding the no-data text replaces the empty list.
        /// </summary>
        public void updateLists()
        {
            List<StatisticsAppData> listForFilter;
            // For a single-category filter, an app is kept when its CategoryID is in that filter's
            // list; for example, Downloads keeps both Downloads and Browsing apps.
            if (StatisticsFilter != StatisticCategoryFilterType.AllCategories)
            {
                listForFilter = StatisticsAppDataList.Where(appData =>
                {
                    return DictStatisticFilterToCatIDs[StatisticsFilter].Contains(appData.CategoryID);
                }).ToList();
            }
            else
            {
                // AllCategories skips the category check and copies the whole global list.
                listForFilter = Globals.StatisticsInfo.StatisticsAppDataList.ToList();
            }

            // Top5 BW
            var top5BW = listForFilter.OrderByDescending(x => x.BandwidthTotalMB).Take(5).OrderByDescending(x => x.BandwidthTotalMB);
            // A new collection is assigned rather than cleared and refilled, so the property
            // setter's notification is what makes the view rebind.
            Top5AppsBW = new ObservableCollection<StatisticsAppData>(top5BW);
            if (Top5AppsBW.Count == 0)
            {
                // The placeholder is added after the assignment, so the view gets the rebind
                // notification and then a CollectionChanged event for the added item.
                Top5AppsBW.Add(new StatisticsAppData(KStringDB.KStringDB.nodata));
            }

            // Top5 Hours
            var top5Hr = listForFilter.OrderByDescending(x => x.HoursTotal).Take(5).OrderByDescending(x => x.HoursTotal);
            Top5AppsHours = new ObservableCollection<StatisticsAppData>(top5Hr);
            if (Top5AppsHours.Count == 0)
            {
                Top5AppsHours.Add(new StatisticsAppData(KStringDB.KStringDB.nodata));
            }
        }

        public ObservableCollection<CategoryModel> CategoriesList { get; set; }
        public ObservableCollection<StatisticsAccessPoint> NetworksList { get; set; }

        /// <summary>
        /// Rebuilds the seven-day chart from Globals.StatisticsInfo.BandwidthPast7Days. TotalDown
        /// and TotalUp must each hold at least seven entries, because indices 0 to 6 are read
        /// without a length check.
        /// </summary>
        public void updateBars()
        {
            // Get the BW data from shared globals
            bwPast7Days = Globals.StatisticsInfo.BandwidthPast7Days;

            List<double> listDown = new List<double>();
            List<double> listUp = new List<double>();
            List<string> listDays = new List<string>();

            for (int i = 0; i < 7; i++)
            {
                // Each day's raw totals go through Globals.Get_Mb_From_b before charting, so the Y
                // axis uses whatever units that helper returns.
                var currentDownloadMB = Globals.Get_Mb_From_b(bwPast7Days.TotalDown[i]);
                var currentUploadMB = Globals.Get_Mb_From_b(bwPast7Days.TotalUp[i]);
                listDown.Add(currentDownloadMB);
                listUp.Add(currentUploadMB);

                // Index i becomes day number i + 1, so the seven labels are the DayNum text with
                // %1 replaced by 1 through 7.
                listDays.Add(KStringDB.KStringDB.DayNum.Replace("%1", (i+1).ToString()));

                // Colours come from named theme resources, which is why ThemeChanged calls this
                // method: a rebuild picks up the new theme's colours.
                var lightGreenFill = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("GraphGreen"));
                var lightblueFill = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("GraphLightBlue"));

                Series = new ISeries[]
                {
                    new ColumnSeries<double>
                    {
                        Name = KStringDB.KStringDB.Download,
                        Values = listDown,
                        Fill = lightGreenFill
                    },
                    new ColumnSeries<double>
                    {
                        Name = KStringDB.KStringDB.Upload,
                        Values = listUp,
                        Fill = lightblueFill
                    }
                };

                XAxes = new List<Axis>
                {
                    new Axis 
                    { 
                        Labels = listDays,
                        LabelsRotation = 0, 
                        MinStep = 1, 
                        TextSize = 12,
                        LabelsPaint = new SolidColorPaint 
                        { 
                            Color = ColorToSKColorConverter.GetSKColor("TextCharts")
                        }
                    }
                };

                YAxes = new List<Axis>
                {
                    new Axis
                    {
                        // The baseline is fixed at zero. MaxLimit adds 10% headroom above the
                        // largest download or upload value, so a peak of 200 gives 220. The
                        // labeler prints whole numbers, so 12.6 shows as 13.
                        MinLimit = 0,
                        TextSize = 12,
                        Padding = new LiveChartsCore.Drawing.Padding(4),
                        LabelsPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("TextCharts")),
                        SeparatorsPaint = new SolidColorPaint(ColorToSKColorConverter.GetSKColor("BorderChart")),
                        MaxLimit = new List<double>().Concat(listDown).Concat(listUp).Max() * 1.1,
                        Labeler = (value) => value.ToString("0")
                    }
                };

                // Series, XAxes and YAxes are plain auto-properties, so these explicit
                // notifications are what make the bound chart redraw.
                OnPropertyChanged("Series");
                OnPropertyChanged("XAxes");
                OnPropertyChanged("YAxes");
            }
        }

        /// <summary>
        /// Detaches the two handlers attached in the constructor. It reads the main window again,
        /// so it expects the same MainWindow that was current at construction.
        /// </summary>
        public override void Dispose()
        {
            Globals.StatisticsInfo.PropertyChanged -= StatisticsInfo_PropertyChanged;
            ((MainWindow)System.Windows.Application.Current.MainWindow).ThemeChanged -= updateBars;
        }
    }
}
