/*
 * Exercises updateStats, which takes running byte totals and a limit and priority snapshot from
 * the service. One test checks that per-update diffs come from two totals in a row. The other
 * checks that a rule set locally with IsUpdatePending holds until a report carries it.
 */
using Killer.MVVM.Models;
using Xunit;

namespace Killer.Tests
{
    public class ApplicationModelTests
    {
        /// <summary>
        /// Passes one limit for both upload and download.
        /// </summary>
        private static void Update(ApplicationModel app, long up, long down, int limit = 100, int priority = 3) =>
            app.updateStats(@"C:\apps\game.exe", "Gaming", up, down, limit, limit, false, priority, "Wireless", "WifiDrawingBrush");

        [Fact]
        public void RunningTotalsBecomeTrafficSinceTheLastUpdate()
        {
            var app = new ApplicationModel();

            Update(app, 5_000_000, 9_000_000);
            // The first report has no earlier total, so both diffs are 0.
            Assert.Equal(0, app.BandwidthDiffUp);
            Assert.Equal(0, app.BandwidthDiffDown);

            Update(app, 7_000_000, 12_000_000);
            // The expected diffs are the byte differences divided by 1,000,000:
            // 7,000,000−5,000,000 gives 2 and 12,000,000−9,000,000 gives 3.
            Assert.Equal(2, app.BandwidthDiffUp);
            Assert.Equal(3, app.BandwidthDiffDown);

            // A lower total means the service restarted its count.
            Update(app, 1_000_000, 12_000_000);
            Assert.Equal(0, app.BandwidthDiffUp);
            Assert.Equal(0, app.BandwidthDiffDown);
        }

        [Fact]
        public void PendingUserRuleIsKeptUntilTheServiceReportsIt()
        {
            var app = new ApplicationModel();
            Update(app, 0, 0);

            app.BandwidthLimitUp = 0;
            app.BandwidthLimitDown = 0;
            app.IsUpdatePending = true;
            Assert.True(app.IsBlocked);

            // A report that still shows limit 100 must not overwrite the pending block.
            Update(app, 0, 0, limit: 100);
            Assert.True(app.IsBlocked);
            Assert.True(app.IsUpdatePending);

            // A report with limit 0 matches the pending rule, so the flag clears.
            Update(app, 0, 0, limit: 0);
            Assert.False(app.IsUpdatePending);

            // With nothing pending, the report's limits and priority replace the local values.
            Update(app, 0, 0, limit: 100, priority: 5);
            Assert.False(app.IsBlocked);
            Assert.Equal(5, app.Priority);
        }
    }
}
