/*
 * Keeps a table of scanned access points keyed by BSSID, ages out entries that stop appearing in
 * scans, and derives a band- and auth-filtered view for display. UpdateTable runs once per scan
 * batch: it raises every entry's tick count, merges the new readings, sets ConnectedSSID, purges
 * stale entries from both collections, then calls updateFilteredColl. The filter reads
 * WifiAnalyzerBandConfig and IsWifiAnalyzer_AuthOnlyEnabled and raises a "FilteredCollChanged"
 * notification when it adds or removes anything. A separate static helper creates and disposes one
 * shared analytics data-access object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Killer.MVVM.Models;
using System.ComponentModel;
using static Killer.DataAccess.KUIHelper;
using System.Runtime.CompilerServices;

namespace Killer.DataAccess
{
    public partial class AccessPointTable : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the same model instances as fullColl, so the purge in UpdateTable removes stale
        /// entries from both.
        /// </summary>
        public ObservableCollection<AccessPointModel> filteredColl;

        /// <summary>
        /// Every AP seen recently; UpdateTable matches incoming readings to entries by BSSID.
        /// </summary>
        public ObservableCollection<AccessPointModel> fullColl;

        /// <summary>
        /// These band strings are compared directly with ap.Band and used as keys into
        /// MLDBandChannelDict.
        /// </summary>
        public const string Band24Str = "2.4";

        public const string Band5Str = "5";

        public const string Band6Str = "6";

        private double _highestScore;
        /// <summary>
        /// Each setter here raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsAPSEnabled
        {
            get { return _isAPSEnabled; }
            set
            {
                if (value != _isAPSEnabled)
                {
                    _isAPSEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private bool _isAPSEnabled;

        /// <summary>
        /// Changing this does not refilter by itself; it takes effect on the next
        /// updateFilteredColl call.
        /// </summary>
        public bool IsWifiAnalyzer_AuthOnlyEnabled
        {
            get { return _isWifiAnalyzer_AuthOnlyEnabled; }
            set
            {
                if (value != _isWifiAnalyzer_AuthOnlyEnabled)
                {
                    _isWifiAnalyzer_AuthOnlyEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private bool _isWifiAnalyzer_AuthOnlyEnabled;

        /// <summary>
        /// UNSET maps to an empty string, which makes updateFilteredColl skip filtering entirely.
        /// </summary>
        public Dictionary<BandID, string> DictBandConfigToStr;

        private BandID _wifiAnalyzerBandConfig;

        /// <summary>
        /// Like the auth flag, a new band only affects filteredColl when updateFilteredColl next
        /// runs.
        /// </summary>
        public BandID WifiAnalyzerBandConfig
        {
            get { return _wifiAnalyzerBandConfig; }
            set
            {
                if (value != _wifiAnalyzerBandConfig)
                {
                    _wifiAnalyzerBandConfig = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string ConnectedSSID
        {
            get { return _connectedSSID; }
            set
            {
                if (value != _connectedSSID)
                {
                    _connectedSSID = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private string _connectedSSID;

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Aging example: an AP missing from one batch has TicksSinceUpdate 1 and is kept; missing
        /// from two consecutive batches it reaches 2 and is purged. If processing one reading
        /// throws, the exception is written to the console and that AP's ticks are not reset.
        /// </summary>
        public void UpdateTable(List<UIUtils.APInfo> newinfos)
        {
            bool currentIsSet = false;
            foreach (AccessPointModel ap in fullColl)
            {
                ap.TicksSinceUpdate += 1;

            }
            foreach (UIUtils.APInfo aPInfo in newinfos)
            {
                AccessPointModel ap = null;
                try
                {
                    ap = fullColl.FirstOrDefault(x => x.data.BSSID == aPInfo.BSSID);
                    if (ap != null)
                    {
                        ap.updateStats(aPInfo);
                    }
                    else
                    {
                        ap = new AccessPointModel(aPInfo);
                        fullColl.Add(ap);

                    }

                    // If several readings are marked current, the last one in newinfos sets
                    // ConnectedSSID.
                    if (ap.isCurrent)
                    {
                        ConnectedSSID = ap.SSID;
                        currentIsSet = true;
                    }

                    // Resetting here is what keeps this AP out of the purge below.
                    ap.TicksSinceUpdate = 0;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }

            // An empty batch also lands here, clearing ConnectedSSID to an empty string rather
            // than null.
            if (!currentIsSet)
            {
                ConnectedSSID = "";
                UIUtils.StaticLogger.logger.SendWarn("No connected APs, resetting ConnectedSSID");
            }
            //purge stale aps
            foreach (AccessPointModel ap in fullColl.Where(x => x.TicksSinceUpdate > 1).ToList())
            {
                try
                {

                    // The loop runs over a ToList snapshot, so removing from fullColl while
                    // iterating is allowed; removing from filteredColl too keeps purged APs out of
                    // the view.
                    fullColl.Remove(ap);
                    filteredColl.Remove(ap);
                }
                catch (Exception ex)
                {
                    UIUtils.StaticLogger.logger.SendInfo("Exception cleaning up stale APs in table " + ex.Message  );
                }
            }
            updateFilteredColl();
        }

        /// <summary>
        /// Works incrementally: it only adds or removes entries and never clears filteredColl. The
        /// whole pass sits in one try, so an exception stops filtering for the remaining APs, but a
        /// change made before it still triggers the notification.
        /// </summary>
        public void updateFilteredColl()
        {
            bool collectionChanged = false; 
            try
            {
                AccessPointModel checkforAP = null;

                //only update if config is set
                if (DictBandConfigToStr.ContainsKey(WifiAnalyzerBandConfig) && !string.IsNullOrEmpty(DictBandConfigToStr[WifiAnalyzerBandConfig]))
                {
                    foreach (AccessPointModel ap in fullColl)
                    {
                        string filteredBand = DictBandConfigToStr[WifiAnalyzerBandConfig];

                        // Band and ChannelCSV are comma-separated lists; entries of two and of
                        // more than two items take different paths below.
                        var apBandsInCsv = ap.data.band.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        var apChannelInCsv = ap.ChannelCSV.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (apBandsInCsv.Length == 2 && apChannelInCsv.Length == 2)
                        {
                            UIUtils.StaticLogger.logger.SendInfo($"updateFilteredColl : Band = {ap.Band}, Channel = {ap.ChannelCSV} ");

                            int indexToUse = -1;
                            bool allBandsEqual = apBandsInCsv.All(v => v == apBandsInCsv[0]);
                            bool apChannelInCsvCountEqual = apChannelInCsv.All(v => v == apChannelInCsv[0]);
                            bool firstBandsUnknown = apBandsInCsv[0] == "unknown";
                            bool firstChannelZero = apChannelInCsv[0] == "0";
                            UIUtils.StaticLogger.logger.SendInfo($"allBandsEqual = {allBandsEqual}, apChannelInCsvCountEqual = {apChannelInCsvCountEqual},  firstBandsUnknown = {firstBandsUnknown}, firstChannelZero = {firstChannelZero}");

                            // Example: bands "5,5" with channels "36,36" picks index 0, giving
                            // Band "5" and intChannel 36. Bands "unknown,6" with channels "0,37"
                            // picks index 1, giving Band "6" and intChannel 37. A pair like
                            // "2.4,5" with "6,36" matches neither case, so Band and intChannel
                            // keep their previous values.
                            if (allBandsEqual && apChannelInCsvCountEqual)
                            {
                                indexToUse = 0;
                            }
                            else if (firstBandsUnknown && firstChannelZero)
                            {
                                indexToUse = 1;


                            }

                            if (indexToUse == 0 || indexToUse == 1)
                            {
                                // A non-numeric channel entry sets intChannel to 0.
                                if (int.TryParse(apChannelInCsv[indexToUse], out int tmpChannel))
                                {
                                    ap.intChannel = tmpChannel; 
                                }
                                else
                                {
                                    ap.intChannel = 0;
                                }
                                ap.Band = apBandsInCsv[indexToUse];
                            }
                            UIUtils.StaticLogger.logger.SendInfo($"updateFilteredColl : Fake MLD Band = {ap.Band}, intChannel = {ap.intChannel} "); 
                        }
                        else if (apBandsInCsv.Length > 2 && apChannelInCsv.Length > 2 && ap.MLDBandChannelDict.ContainsKey(filteredBand))
                        {
                            // For longer lists, the channel comes from the filtered band's entry
                            // in MLDBandChannelDict, and Band is left unchanged.
                            ap.intChannel = ap.MLDBandChannelDict[filteredBand];
                        }

                        //check if already exists in filter band 
                        checkforAP = filteredColl.FirstOrDefault(x => x.data.BSSID == ap.data.BSSID && x.intChannel == ap.intChannel);
                        // A match needs both the same BSSID and the same intChannel as the entry
                        // already shown.
                        if (checkforAP != null)
                        {
                            //remove from filter band if not same in newer config or if authenticated doesn't match
                            if ((IsWifiAnalyzer_AuthOnlyEnabled && ap.StatusAuthorized == false) || (ap.Band != filteredBand && !ap.IsMLD))
                            {
                                //remove from filtered coll because no longer matches filter conditions  
                                filteredColl.Remove(checkforAP);
                                collectionChanged = true;
                            }

                        }
                        else if ( IsWifiAnalyzer_AuthOnlyEnabled == false ||
                                    (IsWifiAnalyzer_AuthOnlyEnabled && ap.StatusAuthorized == true))
                        {
                            // An IsMLD AP passes the band test whatever filteredBand is, although
                            // the auth-only rule can still remove it.
                            if (ap.Band == filteredBand || ap.IsMLD)
                            {
                                filteredColl.Add(ap);
                                collectionChanged = true;

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendError(string.Format("Error while filtering access points - {0} ", ex.ToString()));
            }
            // Sends at most one notification per call, and its name is not a real property, so
            // listeners must check for that exact string.
            if (collectionChanged)
            {
                NotifyPropertyChanged("FilteredCollChanged"); 
            }
        }

        /// <summary>
        /// Picks the highest-Score AP with this SSID; OrderByDescending is stable, so ties keep
        /// fullColl order. It returns 0 once the connect call is made and -1 when no AP matches.
        /// </summary>
        public int ConnectToSSID(string ssid)
        {
            //returns 0 if found 
            int result = -1;
            var ap = fullColl.OrderByDescending(x => x.Score).Where(x => x.SSID == ssid).FirstOrDefault();
            if (ap != null)
            {
                Globals.MainHelper.kaps.ConnectToAP(ap.data);
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Same as ConnectToSSID, but the match is by BSSID.
        /// </summary>
        public int ConnectToBSSID(string bssid)
        {
            //returns 0 if found 
            int result = -1;
            var ap = fullColl.OrderByDescending(x => x.Score).Where(x => x.data.BSSID == bssid).FirstOrDefault();
            if (ap != null)
            {
                Globals.MainHelper.kaps.ConnectToAP(ap.data);
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// CallerMemberName fills in the calling setter's property name when none is passed.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Band config starts as UNSET, so nothing is filtered until a band is chosen.
        /// </summary>
        public AccessPointTable()
        {
            filteredColl = new ObservableCollection<AccessPointModel>();
            fullColl = new ObservableCollection<AccessPointModel>();

            DictBandConfigToStr = new Dictionary<BandID, string>()
            {
                { BandID.UNSET, "" },
                { BandID.BAND24, Band24Str},
                { BandID.BAND5, Band5Str },
                { BandID.BAND6, Band6Str },
            };

            // Backing fields are set directly, so no PropertyChanged fires during construction.
            _wifiAnalyzerBandConfig = BandID.UNSET;

            _connectedSSID = "";
        }


    }

    /// <summary>
    /// Holds one shared analytics instance for the process.
    /// </summary>
    public static class AnalyticsAccessHelper
    {
        /// <summary>
        /// The environment variable in this path is expanded only when Init creates the instance.
        /// </summary>
        private static string _logDBFile = "%programdata%\\CalviVel\\Killer\\ActivityLog\\ActivityLog.db";

        public static AnalyticsDataAccess.IAnalyticsDataAccess analytics = null;

        /// <summary>
        /// Does nothing while an instance exists; after Cleanup, calling it again creates a new
        /// one.
        /// </summary>
        public static void Init()
        {
            if (analytics == null)
            {
                analytics = new AnalyticsDataAccess.AnalyticsDataAccess(Environment.ExpandEnvironmentVariables(_logDBFile));
            }
        }

        /// <summary>
        /// Setting the field to null after Dispose lets a later Init create a new instance instead
        /// of reusing a disposed one.
        /// </summary>
        public static void Cleanup()
        {
            if (analytics != null)
            {
                analytics.Dispose();
                analytics = null;
            }
        }


    }

}
