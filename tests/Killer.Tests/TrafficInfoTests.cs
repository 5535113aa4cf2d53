/*
 * Checks that TrafficInfo rebuilds its top-five pinned upload and download line series from the
 * current Pinned flags on every update. An application unpinned between two calls leaves both
 * series, and the one still pinned keeps exactly one line in each.
 */
using System.Collections.ObjectModel;
using Killer.DataAccess;
using Killer.MVVM.Models;
using Xunit;

namespace Killer.Tests
{
    public class TrafficInfoTests
    {
        [Fact]
        public void UnpinnedApplicationLosesItsPinnedLine()
        {
            var game = new ApplicationModel { Name = "game.exe", Pinned = true };
            var browser = new ApplicationModel { Name = "browser.exe", Pinned = true };
            var applications = new ObservableCollection<ApplicationModel> { game, browser };
            var traffic = new TrafficInfo();

            traffic.UpdateApplicationLineDataModel(applications);
            game.Pinned = false;
            // The same collection is passed again, and only game's Pinned flag has changed.
            traffic.UpdateApplicationLineDataModel(applications);

            Assert.Equal("browser.exe", Assert.Single(traffic.Top5PinnedBandwidthDiffDownOverTime).Application);
            Assert.Equal("browser.exe", Assert.Single(traffic.Top5PinnedBandwidthDiffUpOverTime).Application);
        }
    }
}
