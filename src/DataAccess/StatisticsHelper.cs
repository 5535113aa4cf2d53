/*
 * Turns analytics records into usage statistics for the UI. Update clears the running totals and
 * seeds every category with zero time. UpdateAppData then merges each IAppDomainStatistics record
 * into per-app entries, per-network entries, per-category times and the seven-day bandwidth model.
 * Next, UpdateCategoryData copies category hours into Globals.CategoryTbl, and UpdateAPData turns
 * each network's average Wi-Fi score into display text. Finally the consent flag is read from the
 * registry. The order inside Update matters, because the later steps read what the earlier ones
 * fill in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KillerService;
using UIUtils;
using System.ComponentModel;
using System.Collections.ObjectModel;
using KillerServiceIPCv2;
using Killer.MVVM.Models;
using AnalyticsDataAccess;
using Microsoft.Extensions.Logging.Abstractions;
using Killer.KStringDB;

namespace Killer.DataAccess
{
    public class StatisticsHelper : INotifyPropertyChanged
    {
        /// <summary>
        /// Shown in place of a score for networks that had no Wi-Fi connections.
        /// </summary>
        private const string DASH_FOR_NONWIFI = "-";
        /// <summary>
        /// Public backing field; writing it directly skips the DCAConsent change notice.
        /// </summary>
        public bool _dcaConsent;

        public event PropertyChangedEventHandler PropertyChanged;

        public Killer.MVVM.Models.BandwidthPast7Days BandwidthPast7Days
        {
            get { return _BandwidthPast7Days; }
        }

        private Dictionary<string, StatisticsAccessPoint> AccessPointDict
        {
            get { return _AccessPointDict; }
        }

        private Dictionary<string, TimeSpan> CategoriesTimeSpanDict
        {
            get { return _CategoriesTimeSpanDict; }
        }

        /// <summary>
        /// These backing stores are emptied in place by Clear rather than replaced, so the
        /// read-only wrappers always return the same instances.
        /// </summary>
        protected Killer.MVVM.Models.BandwidthPast7Days _BandwidthPast7Days { get; set; } = new BandwidthPast7Days();
        protected Dictionary<string, StatisticsAccessPoint> _AccessPointDict { get; set; } = new Dictionary<string, StatisticsAccessPoint>();
        protected Dictionary<string, TimeSpan> _CategoriesTimeSpanDict { get; set; } = new Dictionary<string, TimeSpan>();

        public ObservableCollection<StatisticsAppData> StatisticsAppDataList { get; set; } = new ObservableCollection<StatisticsAppData>();

        public ObservableCollection<StatisticsAccessPoint> StatisticsAPList { get; set; } = new ObservableCollection<StatisticsAccessPoint>();


        public bool DCAConsent
        {
            get { return _dcaConsent; }
            set
            {
                if (_dcaConsent != value)
                {
                    _dcaConsent = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DCAConsent"));
                }
            }
        }

        public void Update()
        {
            // Clear must run first because it seeds every category key. Without those keys, the
            // category indexer in UpdateAppData throws, the catch returns -1, and the remaining
            // records are skipped.
            Clear();

            // The -1/0 result is ignored here, so a failed pass still continues to the category,
            // access point and consent steps with whatever was merged before the failure.
            UpdateAppData();
            // Runs after UpdateAppData because it reads the category totals that pass accumulated.
            UpdateCategoryData();
            // Runs after UpdateAppData because it reads the AvgWifiScore values built up by
            // AddAccessPoint.
            UpdateAPData();
            DCAConsent = (RegistryHelper.GetConsentRegistry() == RegistryHelper.DCAConsentRegistry.ON);
            // Only this list is named, and the ObservableCollections also raise their own change
            // events as items are added.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StatisticsAppDataList"));
        }

        public void Clear()
        {
            _BandwidthPast7Days.Clear();
            _AccessPointDict.Clear();
            _CategoriesTimeSpanDict.Clear();
            // Dictionary.Add throws on a duplicate key, so categoryStrs must not repeat an entry.
            // The dictionary was emptied just above, so repeated Clear calls do not collide.
            ServiceHelper.categoryStrs.ForEach(catStr => AddEmptyCategoryTime(catStr));

        }

        protected void UpdateAPData()
        {
            // The extremes start at opposite ends so the first Wi-Fi average sets both. max is
            // only used below for entries that have Wi-Fi connections, so it is never read while
            // still at double.MinValue.
            double max = double.MinValue;
            double min = double.MaxValue;
            double CurrAPScore = 0;
            bool IsBenchmarkModel = Globals.MainHelper.kaps.UsingDriverScoring();

            foreach (StatisticsAccessPoint ap in StatisticsAPList)
            {
                if (ap.ConnectionsWifi > 0)
                {
                    double avgScore = ap.AvgWifiScore;
                    if (avgScore > max)
                    {
                        max = avgScore;
                    }

                    if (avgScore < min)
                    {
                        min = avgScore;
                    }
                }
            }

            foreach (StatisticsAccessPoint ap in StatisticsAPList)
            {
                if (ap.ConnectionsWifi > 0)
                {
                    CurrAPScore = ap.AvgWifiScore;
                    // Each network's average is normalized against the highest average in the
                    // list, with the driver-scoring flag passed through to NormalizeScore.
                    ap.DisplayAvgWifiScore = ServiceHelper.NormalizeScore(CurrAPScore, max, IsBenchmarkModel).ToString();
                }
                else
                {
                    ap.DisplayAvgWifiScore = DASH_FOR_NONWIFI;
                }
            }
        }

        protected void UpdateCategoryData()
        {
            CategoryModel catmodel = null;

            foreach (KeyValuePair<string, TimeSpan> catnametotime in _CategoriesTimeSpanDict)
            {
                // Categories are matched by exact Name, and names missing from CategoryCollection
                // are skipped.
                catmodel = Globals.CategoryTbl.CategoryCollection.FirstOrDefault(x => x.Name == catnametotime.Key);
                if (catmodel != null)
                {
                    // TotalHours is fractional; for example, 5400 accumulated seconds is stored as
                    // 1.5.
                    catmodel.Hours = catnametotime.Value.TotalHours;
                }
            }
        }

        /// <summary>
        /// Returns 0 on success. Returns -1 when analytics is unavailable or when any exception
        /// occurs, and any records merged before an exception stay in the lists.
        /// </summary>
        protected int UpdateAppData()
        {
            // get app domain stats
            ServiceHelper.CategoryID categoryID = ServiceHelper.CategoryID.OTHER;

            if (AnalyticsAccessHelper.analytics == null)
            {
                return -1;
            }

            long bandwidthUp, bandwidthDown;
            NetworkInterface_ConnectionType connectionType;
            int statBandwidth;
            try
            {
                // Existing app and access point entries are reset in place, not removed, so apps
                // or networks absent from the new data remain listed with cleared values.
                foreach (StatisticsAppData statisticsAppData in this.StatisticsAppDataList)
                {
                    statisticsAppData.Clear();
                }

                foreach (StatisticsAccessPoint statisticsAccessPoint in this.StatisticsAPList)
                {
                    statisticsAccessPoint.Clear();
                }

                var result = AnalyticsAccessHelper.analytics.GetAppDomainStatistics(false);

                foreach (IAppDomainStatistics stat in result)
                {
                    connectionType = StatisticsAccessPoint.GetNetworkConnectionType(stat.NetworkInterfaceType);
                    // A Wi-Fi record with a score of zero or less is treated as OTHER, both for
                    // its access point entry and for the bandwidth history.
                    if (connectionType == NetworkInterface_ConnectionType.WIFI && stat.Score <= 0)
                    {
                        connectionType = NetworkInterface_ConnectionType.OTHER;
                    }

                    // Category strings not found in categoryStrs fall back to OTHER.
                    categoryID = GetCategoryID(stat.Category);

                    statBandwidth = stat.BandwidthUp;
                    // The int bandwidth is widened to long so the up-plus-down sum below cannot
                    // overflow. For example, 2,000,000,000 + 500,000,000 = 2,500,000,000 exceeds
                    // int but fits in long.
                    if (!Int64.TryParse(statBandwidth.ToString(), out bandwidthUp))
                    {
                        bandwidthUp = 0;
                    }
                    statBandwidth = stat.BandwidthDown;
                    if (!Int64.TryParse(statBandwidth.ToString(), out bandwidthDown))
                    {
                        bandwidthDown = 0;
                    }


                    AddConnection(stat.Name, stat.Description, stat.Category, stat.Duration, bandwidthUp, bandwidthDown, stat.Type);
                    // The access point receives total traffic, which is upload plus download.
                    AddAccessPoint(stat.NetworkName, stat.MACAddress, stat.Duration, bandwidthDown + bandwidthUp, stat.Score, connectionType);
                    // The CategoryID value indexes categoryStrs, so the enum order must match the
                    // string list order. The key must already exist, which Clear guarantees.
                    TimeSpan catTimeSpan = this._CategoriesTimeSpanDict[ServiceHelper.categoryStrs[(int)categoryID]];
                    // Duration is in seconds; a 90-second record adds 1.5 minutes to that
                    // category.
                    this._CategoriesTimeSpanDict[ServiceHelper.categoryStrs[(int)categoryID]] = catTimeSpan.Add(new TimeSpan(0, 0, stat.Duration));

                    _BandwidthPast7Days.Add(connectionType, bandwidthUp, bandwidthDown, stat.TimeStart, stat.TimeEnd);
                }
            }
            catch
            {
                return -1;
            }

            return 0;
        }

        protected void AddAccessPoint(string Name, string MacAddress, int Duration, long Traffic, int WifiScore, NetworkInterface_ConnectionType ConnType)
        {
            // Blank MAC addresses and names become "Unknown", so all unnamed networks merge into a
            // single entry.
            if (string.IsNullOrWhiteSpace(MacAddress))
            {
                MacAddress = "Unknown";
            }

            if (string.IsNullOrWhiteSpace(Name))
            {
                Name = "Unknown";
            }

            // Entries are matched by network name only. Records with the same name but different
            // MACs merge, and the first MAC seen is the one kept.
            StatisticsAccessPoint ap = this.StatisticsAPList.FirstOrDefault(x => x.NetworkName == Name);
            if (ap != null)
            {
                ap.Add(Duration, Traffic, WifiScore, ConnType);
            }
            else
            {
                ap = new StatisticsAccessPoint(Name, MacAddress, Duration, Traffic, WifiScore, ConnType);
                this.StatisticsAPList.Add(ap);
            }
        }

        protected void AddConnection(string AppName, string Desc, string Category, int Duration, long BandwidthUp, long BandwidthDown, int Type)
        {
            // Apps are matched by name. Desc, Category and Type are taken from the first record
            // only.
            StatisticsAppData appdata = this.StatisticsAppDataList.FirstOrDefault(x => x.Name == AppName);

            if (appdata == null)
            {
                appdata = new StatisticsAppData(AppName, Desc, Category, Duration, BandwidthUp, BandwidthDown, (ProcessDomainType)Type);
                this.StatisticsAppDataList.Add(appdata);
            }

            // Runs for both new and existing entries, accumulating this record's duration and
            // bandwidth.
            appdata.Add(Duration, BandwidthUp, BandwidthDown);
        }

        protected ServiceHelper.CategoryID GetCategoryID(string CategoryStr)
        {
            ServiceHelper.CategoryID retval = ServiceHelper.CategoryID.OTHER;
            // The Contains check guards the dictionary lookup. DictServiceStrToCatID must still
            // hold every entry of categoryStrs, or the lookup throws KeyNotFoundException.
            if (ServiceHelper.categoryStrs.Contains(CategoryStr))
            {
                retval = ServiceHelper.DictServiceStrToCatID[CategoryStr];
            }
            return retval;
        }

        private void AddEmptyCategoryTime(string catStr)
        {
            // Each category starts at zero so later additions in UpdateAppData can index it
            // directly.
            _CategoriesTimeSpanDict.Add(catStr, new System.TimeSpan(0, 0, 0, 0));
        }
    }
}
