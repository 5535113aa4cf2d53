/*
 * Adds up statistics per access point: total connected time, connection counts, bandwidth in bits
 * and a running Wi-Fi score sum. The constructor starts from zero and records the first connection
 * through Add, and each later connection calls Add again. Derived properties turn these totals
 * into hours, megabytes, gigabytes and an average score. Clear resets the sums but keeps the name
 * and MAC, and GetNetworkConnectionType maps a raw interface type to Wi-Fi, wired or other.
 */
using KillerNetworkServiceLib;
using KillerService;
using System;

namespace Killer.MVVM.Models
{
    public class StatisticsAccessPoint
    {
        public string NetworkName { get; set; }
        public string MacAddress { get; set; }

        public TimeSpan TimeSpanTotal { get; set; }
        /// <summary>
        /// Truncates to whole hours, so 90 minutes reads as 1.
        /// </summary>
        public int HoursTotal { get { return (int)(TimeSpanTotal.TotalHours); } }

        public int ConnectionsTotal { get; set; }
        public int ConnectionsWifi { get; set; }

        public long BandwidthTotalBits { get; set; }
        public long BandwidthTotalMB { get { return UIUtils.ServiceHelper.LongBitsToMegaBytes(BandwidthTotalBits); } }
        /// <summary>
        /// Divides megabytes by 1000 and truncates to one decimal: 1567 MB gives 15.67, truncated
        /// to 15, then 1.5.
        /// </summary>
        public double BandwidthTotalGB { get { return Math.Truncate(BandwidthTotalMB / 1000.0 * 10) / 10; } }

        public string DisplayAvgWifiScore { get; set; }

        public double AvgWifiScore
        {
            // Divided as double, so the average keeps its fraction, e.g. 170 over 2 connections
            // gives 85.5.
            get { if (ConnectionsWifi > 0) { return (double)WifiScoreRunning / ConnectionsWifi; } else { return 0.0; } }
        }
        /// <summary>
        /// Sum of only the scores counted in ConnectionsWifi, so wired connections and scores of
        /// zero or below stay out of the average.
        /// </summary>
        public long WifiScoreRunning { get; set; }

        public NetworkInterface_ConnectionType NetworkConnectionType { get; set; }

        /// <summary>
        /// Duration is in seconds and Bandwidth is in bits, matching how Add stores them.
        /// </summary>
        public StatisticsAccessPoint(string Name, string Mac, int Duration, long Bandwidth, int WifiScore, NetworkInterface_ConnectionType ConnType)
        {
            this.NetworkName = Name;
            this.MacAddress = Mac;
            // Counters start at zero before Add records the first connection, so a new instance
            // already reports one connection.
            this.TimeSpanTotal = new TimeSpan(0, 0, 0);
            ConnectionsTotal = 0;
            ConnectionsWifi = 0;
            Add(Duration, Bandwidth, WifiScore, ConnType);
        }

        public void Add(int Dur, long Bandwidth, int WifiScore, NetworkInterface_ConnectionType ConnType)
        {
            // Scores 80, 0 and 90 on Wi-Fi give ConnectionsWifi 2 and a running sum of 170, an
            // average of 85, while ConnectionsTotal rises to 3.
            if (ConnType == NetworkInterface_ConnectionType.WIFI && WifiScore > 0)
            {
                ConnectionsWifi += 1;
                WifiScoreRunning += WifiScore;
            }
            // Dur is read as seconds: 5400 adds 1.5 hours.
            TimeSpanTotal = TimeSpanTotal.Add(new TimeSpan(0, 0, Dur));
            BandwidthTotalBits += Bandwidth;
            ConnectionsTotal += 1;
        }

        /// <summary>
        /// After Clear AvgWifiScore reads 0 until the next Wi-Fi connection.
        /// </summary>
        public void Clear()
        {
            // Name, MAC, DisplayAvgWifiScore and NetworkConnectionType keep their values.
            BandwidthTotalBits = 0;
            TimeSpanTotal = TimeSpan.Zero;
            ConnectionsTotal = 0;
            ConnectionsWifi = 0;
            WifiScoreRunning = 0;
        }

        /// <summary>
        /// Wireless is tested first, so an interface type matching both wireless and wired maps to
        /// WIFI; anything matching neither maps to OTHER.
        /// </summary>
        public static NetworkInterface_ConnectionType GetNetworkConnectionType(int iType)
        {
            var ifaceType = ServiceUtils.GetNetworkInterfaceTypeFromRaw(iType);

            if (ifaceType.IsType(NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS))
            {
                return NetworkInterface_ConnectionType.WIFI;
            }

            if (ifaceType.IsType(NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED))
            {
                return NetworkInterface_ConnectionType.WIRED;
            }

            return NetworkInterface_ConnectionType.OTHER;
        }

        /// <summary>
        /// Log line with the raw totals, with bits and hours left unformatted.
        /// </summary>
        public string GetString()
        {
            return "NetworkName <" + NetworkName +
                "> | Connections <" + ConnectionsTotal.ToString() +
                "> |ConnectionsWifi <" + ConnectionsWifi.ToString() + "> |Hours <" + TimeSpanTotal.TotalHours.ToString() +
                "> | Bandwidth <" + BandwidthTotalBits.ToString() +
                "> | AvgWifiScore <" + AvgWifiScore.ToString() +
                "> | >";
        }


        /// <summary>
        /// Hours and megabytes use "0.#", but BandwidthTotalMB is a long, so it always prints as a
        /// whole number. DisplayAvgWifiScore is inserted as set from outside, not computed from
        /// AvgWifiScore.
        /// </summary>
        public override string ToString()
        {
            return KStringDB.KStringDB.Narrator_StatisticsAP.Replace("{NetworkName}", this.NetworkName)
                .Replace("{ConnectionsTotal}", this.ConnectionsTotal.ToString())
                .Replace("{ConnectionsWifi}", this.ConnectionsWifi.ToString())
                .Replace("{TimeSpanTotal.TotalHours}", this.TimeSpanTotal.TotalHours.ToString("0.#"))
                .Replace("{BandwidthTotalMB}", this.BandwidthTotalMB.ToString("0.#"))
                .Replace("{DisplayAvgWifiScore}", this.DisplayAvgWifiScore);
        }
    }
}
