// Stand-in for the outside AnalyticsDataAccess assembly, the reader of the network service's
// activity database. It reads the SQLite file at the path it is given, opened read-only, with
// Microsoft.Data.Sqlite; a missing file gives empty lists. The schema is this stand-in's own:
//   CREATE TABLE IntelligenceEvents (ProviderID INTEGER, Type INTEGER, Time TEXT, EAVData TEXT);
//   CREATE TABLE AppDomainStatistics (Name TEXT, Description TEXT, Category TEXT, Type INTEGER,
//     Duration INTEGER, BandwidthUp INTEGER, BandwidthDown INTEGER, NetworkInterfaceType INTEGER,
//     Score INTEGER, NetworkName TEXT, MACAddress TEXT, TimeStart TEXT, TimeEnd TEXT);
// Times are text as 'YYYY-MM-DD HH:MM:SS' (event times in UTC). The schema has no read flag, so
// unreadOnly is not used (every caller passes false). Callers name the class in full
// (new AnalyticsDataAccess.AnalyticsDataAccess(path)).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace AnalyticsDataAccess
{
    public enum IntelligterceNSEventsConstants
    {
        NS_EVENT_INT_INFO_DETAILED = 101,
        NS_EVENT_SPEED_TEST_COMPLETED = 102,
        NS_EVENT_INTELLIGENCE_APP_LAGGING_FRG = 103,
        NS_EVENT_INTELLIGENCE_APP_LAGGING_BKG = 104,
        NS_EVENT_INFO_IARS_AP_DETAILED = 105
    }

    public interface IIntelligenceEvents
    {
        int ProviderID { get; }
        int Type { get; }
        DateTime Time { get; }
        string EAVData { get; }
    }

    public interface IAppDomainStatistics
    {
        string Name { get; }
        string Description { get; }
        string Category { get; }
        int Type { get; }
        int Duration { get; }
        int BandwidthUp { get; }
        int BandwidthDown { get; }
        int NetworkInterfaceType { get; }
        int Score { get; }
        string NetworkName { get; }
        string MACAddress { get; }
        DateTime TimeStart { get; }
        DateTime TimeEnd { get; }
    }

    public interface IAnalyticsDataAccess : IDisposable
    {
        List<IIntelligenceEvents> GetIntelligenceEvents(bool unreadOnly);
        IEnumerable<IAppDomainStatistics> GetAppDomainStatistics(bool unreadOnly);
    }

    public class AnalyticsDataAccess : IAnalyticsDataAccess
    {
        private readonly string _dbPath;

        public AnalyticsDataAccess(string dbPath)
        {
            _dbPath = dbPath;
        }

        public List<IIntelligenceEvents> GetIntelligenceEvents(bool unreadOnly)
        {
            return Query<IIntelligenceEvents>("SELECT ProviderID, Type, Time, EAVData FROM IntelligenceEvents", r => new IntelligenceEvent
            {
                ProviderID = r.GetInt32(0),
                Type = r.GetInt32(1),
                Time = r.GetDateTime(2),
                EAVData = r.IsDBNull(3) ? "" : r.GetString(3)
            });
        }

        public IEnumerable<IAppDomainStatistics> GetAppDomainStatistics(bool unreadOnly)
        {
            return Query<IAppDomainStatistics>("SELECT Name, Description, Category, Type, Duration, BandwidthUp, BandwidthDown, NetworkInterfaceType, Score, NetworkName, MACAddress, TimeStart, TimeEnd FROM AppDomainStatistics", r => new AppDomainStatistic
            {
                Name = r.GetString(0),
                Description = r.IsDBNull(1) ? "" : r.GetString(1),
                Category = r.GetString(2),
                Type = r.GetInt32(3),
                Duration = r.GetInt32(4),
                BandwidthUp = r.GetInt32(5),
                BandwidthDown = r.GetInt32(6),
                NetworkInterfaceType = r.GetInt32(7),
                Score = r.GetInt32(8),
                NetworkName = r.IsDBNull(9) ? "" : r.GetString(9),
                MACAddress = r.IsDBNull(10) ? "" : r.GetString(10),
                TimeStart = r.GetDateTime(11),
                TimeEnd = r.GetDateTime(12)
            });
        }

        private List<T> Query<T>(string sql, Func<SqliteDataReader, T> read)
        {
            List<T> rows = new List<T>();
            if (!File.Exists(_dbPath))
            {
                return rows;
            }
            using (SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = _dbPath, Mode = SqliteOpenMode.ReadOnly, Pooling = false }.ToString()))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(read(reader));
                    }
                }
            }
            return rows;
        }

        public void Dispose()
        {
        }

        private class IntelligenceEvent : IIntelligenceEvents
        {
            public int ProviderID { get; set; }
            public int Type { get; set; }
            public DateTime Time { get; set; }
            public string EAVData { get; set; }
        }

        private class AppDomainStatistic : IAppDomainStatistics
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public string Category { get; set; }
            public int Type { get; set; }
            public int Duration { get; set; }
            public int BandwidthUp { get; set; }
            public int BandwidthDown { get; set; }
            public int NetworkInterfaceType { get; set; }
            public int Score { get; set; }
            public string NetworkName { get; set; }
            public string MACAddress { get; set; }
            public DateTime TimeStart { get; set; }
            public DateTime TimeEnd { get; set; }
        }
    }
}
