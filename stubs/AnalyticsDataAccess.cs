// Stand-in for the outside AnalyticsDataAccess assembly, the reader of the network service's
// activity database. No service has recorded anything on this machine, so every query returns
// an empty list. Callers name the class in full (new AnalyticsDataAccess.AnalyticsDataAccess(path)).
using System;
using System.Collections.Generic;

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
            return new List<IIntelligenceEvents>();
        }

        public IEnumerable<IAppDomainStatistics> GetAppDomainStatistics(bool unreadOnly)
        {
            return new List<IAppDomainStatistics>();
        }

        public void Dispose()
        {
        }
    }
}
