/*
 * Covers day bucketing in the statistics models. BandwidthPast7Days spreads one record over every
 * day it spans. GraphDataHelpers puts occurrence counts in day slots that end with today.
 * StatisticsAccessPoint averages only the samples added after Clear.
 */
using System;
using System.Collections.Generic;
using Killer.MVVM.Models;
using Xunit;

namespace Killer.Tests
{
    public class StatisticsModelTests
    {
        [Fact]
        public void RecordOverSeveralDaysIsSplitOverItsDays()
        {
            var week = new BandwidthPast7Days();
            // The record runs from two days ago to today, which covers three days, so 60 down and
            // 30 up split into 20 and 10 per day in slots 0 to 2.
            week.Add(NetworkInterface_ConnectionType.WIFI, 30, 60, DateTime.Today.AddDays(-2), DateTime.Today);

            Assert.Equal(new long[] { 20, 20, 20, 0, 0, 0, 0 }, week.TotalDown);
            Assert.Equal(new long[] { 10, 10, 10, 0, 0, 0, 0 }, week.WifiUp);
            // A WIFI record leaves every wired slot at zero.
            Assert.Equal(new long[7], week.WiredUp);
        }

        [Fact]
        public void OptimizationCountsFillTheirDayOfTheWeek()
        {
            var model = new OptimizationsModel
            {
                LastWeek = new List<NotificationOccurrencesPerTime>
                {
                    new NotificationOccurrencesPerTime { TimeBucket = DateTime.UtcNow.Date, NumberOfOccurrences = 4 },
                    new NotificationOccurrencesPerTime { TimeBucket = DateTime.UtcNow.Date.AddDays(-3), NumberOfOccurrences = 2 },
                }
            };

            // Today's 4 lands at index 6 and the count from three days ago at index 3, so the
            // slots run from oldest to newest.
            var (labels, counts) = GraphDataHelpers.GetLast7Days(model);

            Assert.Equal(7, labels.Length);
            Assert.Equal(new double[] { 0, 0, 0, 2, 0, 0, 4 }, counts);
        }

        [Fact]
        public void ClearedAccessPointAveragesOnlyNewWifiScores()
        {
            // Only the third value differs between the two samples, 80 then 60. An average of 60
            // therefore shows that Clear dropped the first sample.
            var ap = new StatisticsAccessPoint("Home", "00-11-22-33-44-55", 60, 100, 80, NetworkInterface_ConnectionType.WIFI);
            ap.Clear();
            ap.Add(60, 100, 60, NetworkInterface_ConnectionType.WIFI);

            Assert.Equal(60, ap.AvgWifiScore);
        }

        [Fact]
        public void MonthSlotTakesOnlyItsOwnDatesCount()
        {
            // The year-2000 entry shares today's day of the month but must not be counted in
            // today's slot.
            var model = new OptimizationsModel
            {
                LastMonth = new List<NotificationOccurrencesPerTime>
                {
                    new NotificationOccurrencesPerTime { TimeBucket = new DateTime(2000, 1, DateTime.UtcNow.Day), NumberOfOccurrences = 7 },
                    new NotificationOccurrencesPerTime { TimeBucket = DateTime.UtcNow.Date, NumberOfOccurrences = 4 },
                }
            };

            var (_, counts) = GraphDataHelpers.GetLast30Days(model);

            // Index 29 is the last of the 30 slots, which is today.
            Assert.Equal(4, counts[29]);
        }
    }
}
