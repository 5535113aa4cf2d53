/*
 * Writes two records for one application into a temporary SQLite file. It then points the shared
 * analytics accessor at that file and checks the per-application totals and week bandwidth that
 * StatisticsHelper reads from it. The setup connection is disposed before the accessor opens the
 * file. The finally block resets the accessor and deletes the file even when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using Killer.DataAccess;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Killer.Tests
{
    public class ActivityDatabaseTests
    {
        /// <summary>
        /// Exposes one read pass, Clear followed by UpdateAppData, whose return value the test
        /// expects to be 0.
        /// </summary>
        private class Statistics : StatisticsHelper
        {
            public int Read()
            {
                Clear();
                return UpdateAppData();
            }
        }

        [Fact]
        public void StatisticsTotalTheDatabaseRecordsPerApplication()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            // Pooling=False lets the disposed connection let go of the file, so the accessor and
            // File.Delete can use it.
            using (var connection = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText =
                    "CREATE TABLE AppDomainStatistics (Name TEXT, Description TEXT, Category TEXT, Type INTEGER, Duration INTEGER, BandwidthUp INTEGER, BandwidthDown INTEGER, NetworkInterfaceType INTEGER, Score INTEGER, NetworkName TEXT, MACAddress TEXT, TimeStart TEXT, TimeEnd TEXT);" +
                    "INSERT INTO AppDomainStatistics VALUES ('game.exe', 'Game', 'Gaming', 0, 3600, 100, 300, 1, 0, 'home', '00:11', $t, $t), ('game.exe', 'Game', 'Gaming', 0, 1800, 50, 150, 1, 0, 'home', '00:11', $t, $t);";
                // The same timestamp, one hour into today, is bound to both rows and to both time
                // columns.
                command.Parameters.AddWithValue("$t", DateTime.Today.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss"));
                command.ExecuteNonQuery();
            }
            // This is a static field, so Cleanup in the finally block has to undo it for other
            // tests.
            AnalyticsAccessHelper.analytics = new AnalyticsDataAccess.AnalyticsDataAccess(path);
            try
            {
                var statistics = new Statistics();
                Assert.Equal(0, statistics.Read());

                var game = statistics.StatisticsAppDataList.Single();
                // 600 is 100+50 up plus 300+150 down. 3600+1800 seconds of Duration come to 90
                // minutes.
                Assert.Equal(600, game.BandwidthTotalBits);
                Assert.Equal(TimeSpan.FromMinutes(90), game.TimeSpanTotal);
                // Summed over every day, the week arrays must hold the same 600 as the application
                // total.
                Assert.Equal(600, statistics.BandwidthPast7Days.TotalDown.Sum() + statistics.BandwidthPast7Days.TotalUp.Sum());
            }
            finally
            {
                AnalyticsAccessHelper.Cleanup();
                File.Delete(path);
            }
        }
    }
}
