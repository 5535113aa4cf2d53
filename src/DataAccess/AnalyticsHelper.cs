/*
 * Polls the analytics store for intelligence events and turns them into occurrence histograms and
 * user notifications. checkForDBEvents initializes the access helper if needed and builds one
 * OptimizationsModel per mapped provider-201 event type. It then routes every event by provider to
 * KAPSHandler or NSHandler. NSHandler only remembers the newest link-rate or speed-test event, so
 * at most one such notification is raised per call, after the try block. KAPSHandler keeps the
 * last gateway value in a field across calls, so a later clearing event can be matched to the
 * gateway report that raised a notification.
 */
using AnalyticsDataAccess;
using Killer.KStringDB;
using Killer.MVVM.Models;
using Newtonsoft.Json;
using UIUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using static Killer.MVVM.Models.OptimizationsModel;
using System.Windows;

namespace Killer.DataAccess

{
    public class AnalyticsHelper
    {
        /// <summary>
        /// Newest NS link-rate or speed-test event found in the current pass; it is reset at the
        /// start of each call and consumed after the dispatch loop.
        /// </summary>
        private IIntelligenceEvents? _latestEthLinkRateEvent = null;
        private bool _btEventsSubscribed = false;
        /// <summary>
        /// Gateway value of the last "different SSID" notification, kept across calls; an empty
        /// string means none is pending.
        /// </summary>
        private string _prev_DIFF_SSID_Gateway = "";

        /// <summary>
        /// Provider IDs compared against each event's ProviderID to choose the histogram source and
        /// the handler.
        /// </summary>
        public static int DBPROVIDER_NS = 201;
        public static int DBPROVIDER_KAPS = 205;
        public bool checkForDBEvents()
        {
            // Reset so that a link-rate event from an earlier poll is not reported again if this
            // pass finds none or fails early.
            _latestEthLinkRateEvent = null;
            try
            {
                // If Init still leaves analytics null, the else branch only logs a warning and the
                // method still returns true.
                if (AnalyticsAccessHelper.analytics == null)
                {
                    AnalyticsAccessHelper.Init();
                }
                if (AnalyticsAccessHelper.analytics != null)
                {
                    var events = AnalyticsAccessHelper.analytics.GetIntelligenceEvents(false);
                    var today = DateTime.UtcNow;
                    // Cutoffs are midnight-aligned: at 15:00 the day window reaches back 39 hours
                    // to the start of yesterday, and the Take(24) below trims it to the 24 newest
                    // hours that have events.
                    DateTime lastDayStart = today.Date.AddDays(-1);
                    DateTime lastWeekStart = today.Date.AddDays(-7);
                    DateTime lastMonthStart = today.Date.AddMonths(-1);
                    // Each series groups the events by hour or by date and sorts them newest
                    // first. It keeps the newest 24, 7 or 30 buckets, then Reverse puts them
                    // oldest first. Hours or days with no events get no bucket, so the series are
                    // not evenly spaced.
                    var optimizations = events
                    .Where(r => r.ProviderID == DBPROVIDER_NS && Globals.DictIntelEventToNotifType.ContainsKey(r.Type))
                    .GroupBy(r => r.Type)
                    .Select(g => new OptimizationsModel
                    {
                        Type = Globals.DictIntelEventToNotifType[g.Key],
                        LastDay = g.Where(n => n.Time >= lastDayStart)
                       .GroupBy(n => new { Date = n.Time.Date, Hour = n.Time.Hour })
                       .OrderByDescending(d => d.Key.Date)
                       .ThenByDescending(e => e.Key.Hour)
                       .Take(24)
                       .Select(i => new NotificationOccurrencesPerTime
                       {
                           TimeBucket = new DateTime(i.Key.Date.Year, i.Key.Date.Month, i.Key.Date.Day, i.Key.Hour, 0, 0),
                           NumberOfOccurrences = i.Count(),
                       })
                       .Reverse()
                       .ToList(),

                        LastWeek = g.Where(n => n.Time >= lastWeekStart)
                       .GroupBy(n => n.Time.Date)
                       .OrderByDescending(p => p.Key)
                       .Take(7)
                       .Select(r => new NotificationOccurrencesPerTime
                       {
                           TimeBucket = r.Key,
                           NumberOfOccurrences = r.Count(),
                       })
                       .Reverse()
                       .ToList(),

                        LastMonth = g.Where(n => n.Time >= lastMonthStart)
                       .GroupBy(n => n.Time.Date)
                       .OrderByDescending(v => v.Key)
                       .Take(30)
                       .Select(x => new NotificationOccurrencesPerTime
                       {
                           TimeBucket = x.Key,
                           NumberOfOccurrences = x.Count(),
                       })
                       .Reverse()
                       .ToList()
                    }
                    ).ToList();
                    // The histograms are handed over before any notifications from the dispatch
                    // loop below.
                    Globals.MainHelper.AddOptimization(optimizations);


                    UIUtils.StaticLogger.logger.SendVerbose("IntelligenceEvents - count " + events.Count);
                    // Events whose ProviderID matches neither constant are skipped.
                    foreach (IIntelligenceEvents row in events)
                    {
                        if (row.ProviderID == DBPROVIDER_KAPS)
                        {
                            KAPSHandler(row);
                        }
                        else if (row.ProviderID == DBPROVIDER_NS)
                        {
                            NSHandler(row);
                        }
                    }

                }
                else
                {
                    UIUtils.StaticLogger.logger.SendWarn("AnalyticsHelper was null!");
                }
            }
            catch (Exception ex)
            {
                // An exception stops the rest of the loop, but a link-rate event already recorded
                // is still handled below.
                UIUtils.StaticLogger.logger.SendError("Exception getting DB events in Analytics Helper. Ex - " + ex.Message);
            }

            // This runs outside the try, so an exception in EthLinkRateHandler reaches the caller.
            if (_latestEthLinkRateEvent != null)
            {
                EthLinkRateHandler(_latestEthLinkRateEvent);
            }
            return true;
        }

        void NSHandler(IIntelligenceEvents row)
        {
            // Both types compete for one slot: a strictly later Time replaces it, so on a tie the
            // event seen first is kept.
            if (row.Type == (int)AnalyticsDataAccess.IntelligterceNSEventsConstants.NS_EVENT_INT_INFO_DETAILED ||
                row.Type == (int)AnalyticsDataAccess.IntelligterceNSEventsConstants.NS_EVENT_SPEED_TEST_COMPLETED)
            {

                if (_latestEthLinkRateEvent == null || row.Time > _latestEthLinkRateEvent.Time)
                {
                    _latestEthLinkRateEvent = row;
                }
            }
            else
            {
                // Other NS types raise nothing.
                if (row.Type == (int)AnalyticsDataAccess.IntelligterceNSEventsConstants.NS_EVENT_INTELLIGENCE_APP_LAGGING_FRG)
                {
                    Globals.MainHelper.AddNotification(new UIUtils.NotificationInfo(UIUtils.NotificationType.AppLeggingNoEthFrg));
                }
                else if (row.Type == (int)AnalyticsDataAccess.IntelligterceNSEventsConstants.NS_EVENT_INTELLIGENCE_APP_LAGGING_BKG)
                {
                    Globals.MainHelper.AddNotification(new UIUtils.NotificationInfo(UIUtils.NotificationType.AppLeggingNoEthBkg));
                }
            }
        }
        void KAPSHandler(IIntelligenceEvents row)
        {
            // EAVData is parsed as a flat string-to-string map for every KAPS event, including
            // types the branch below ignores.
            Dictionary<string, string>? EavData = JsonConvert.DeserializeObject<Dictionary<string, string>>(row.EAVData);
            if (row.Type == (int)AnalyticsDataAccess.IntelligterceNSEventsConstants.NS_EVENT_INFO_IARS_AP_DETAILED)
            {
                // The loop stops at the first notification. For example, a "gatewayMAC" of X while
                // the field holds "" raises APWithDifferentSSID and stores X. A later event whose
                // "ClearingEvent" value is X raises AnotherAPInChannel and clears the field. The
                // result depends on the order in which the keys are enumerated.
                foreach (var kvp in EavData)
                {
                    if (kvp.Key.CompareTo("ClearingEvent") == 0 && _prev_DIFF_SSID_Gateway.CompareTo(kvp.Value) == 0)
                    {
                        Globals.MainHelper.AddNotification(new UIUtils.NotificationInfo(UIUtils.NotificationType.AnotherAPInChannel));
                        _prev_DIFF_SSID_Gateway = "";
                        break;
                    }
                    else if (kvp.Key.CompareTo("gatewayMAC") == 0)
                    {
                        // A repeated report of the stored gateway raises nothing.
                        if (_prev_DIFF_SSID_Gateway.CompareTo(kvp.Value) != 0)
                        {
                            Globals.MainHelper.AddNotification(new UIUtils.NotificationInfo(UIUtils.NotificationType.APWithDifferentSSID));
                            _prev_DIFF_SSID_Gateway = kvp.Value;
                            break;
                        }
                    }
                }
            }
        }
        void EthLinkRateHandler(IIntelligenceEvents latestEthLinkRateEvent)
        {
            // Only the single newest event reaches this point; its type decides between the
            // link-speed note and the speed-test tips.
            if (latestEthLinkRateEvent.Type == (int)IntelligterceNSEventsConstants.NS_EVENT_INT_INFO_DETAILED)
            {
                Dictionary<string, string>? EavData = JsonConvert.DeserializeObject<Dictionary<string, string>>(latestEthLinkRateEvent.EAVData);
                var note = Killer.KStringDB.KStringDB.RecEthLowLinkspeed;
                // %1 and %2 in the template are replaced with the Name and MACAddress values, or
                // with empty text when a key is missing.
                note = note.Replace("%1", EavData.ContainsKey("Name") ? EavData["Name"] : "");
                note = note.Replace("%2", EavData.ContainsKey("MACAddress") ? EavData["MACAddress"] : "");
                Globals.MainHelper.AddNotification(new UIUtils.NotificationInfo(UIUtils.NotificationType.EthLinkRateIssue, note));
            }
            else
            {
                Globals.MainHelper.AddNotification(new UIUtils.NotificationInfo(UIUtils.NotificationType.SpeedTestTips));
            }
        }

        public void Cleanup()
        {
            // Teardown is delegated to the access helper; the instance fields keep their values.
            AnalyticsAccessHelper.Cleanup();
        }
    }
}
