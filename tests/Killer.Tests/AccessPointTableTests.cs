/*
 * Tests the access point table that merges each scan list into a kept collection and a filtered
 * view. The first test feeds three scans in order. An access point missing from one scan stays in
 * fullColl, but one missing from two scans in a row is removed, and ConnectedSSID follows the
 * entry flagged current. The second test fills the table once, sets the band and profile-only
 * settings, then calls updateFilteredColl to rebuild filteredColl.
 */
using System.Collections.Generic;
using System.Linq;
using Killer.DataAccess;
using UIUtils;
using Xunit;

namespace Killer.Tests
{
    public class AccessPointTableTests
    {
        /// <summary>
        /// Builds the SSID from the BSSID ("a" gives "net-a"), so a ConnectedSSID assertion points
        /// to one scan entry.
        /// </summary>
        private static APInfo AP(string bssid, string band, string channel, bool current = false, bool profile = true) =>
            new APInfo { BSSID = bssid, SSID = "net-" + bssid, band = band, channel = channel, isCurrent = current, hasProfile = profile, channelWidths = "20" };

        [Fact]
        public void AccessPointMissingFromTwoScansIsDropped()
        {
            var table = new AccessPointTable();
            table.UpdateTable(new List<APInfo> { AP("a", "5", "36", current: true), AP("b", "5", "40") });
            Assert.Equal("net-a", table.ConnectedSSID);

            // This scan leaves out "b" and flags no entry as current. "b" is still kept (count 2)
            // and ConnectedSSID becomes empty.
            table.UpdateTable(new List<APInfo> { AP("a", "5", "36") });
            Assert.Equal(2, table.fullColl.Count);
            Assert.Equal("", table.ConnectedSSID);

            // A second scan without "b" in a row removes it.
            table.UpdateTable(new List<APInfo> { AP("a", "5", "36") });
            Assert.Equal(new[] { "a" }, table.fullColl.Select(ap => ap.data.BSSID));
        }

        [Fact]
        public void FilterKeepsTheBandAndAuthorizedNetworks()
        {
            var table = new AccessPointTable();
            table.UpdateTable(new List<APInfo>
            {
                AP("a", "2.4", "6"),
                AP("b", "5", "36"),
                AP("c", "5", "44", profile: false),
                // Two entries where the first is unknown: only the second link is real.
                AP("d", "unknown,5", "0,149"),
                // More than two links: the channel shown is the one on the filtered band.
                AP("e", "2.4,5,6", "1,52,37"),
            });

            // Expected: "a" drops out for its band and "c" for having no profile. "d" and "e" stay
            // through their 5 link, and intChannel is the channel at the same comma position as
            // "5": 149 for "d", 52 for "e".
            table.WifiAnalyzerBandConfig = KUIHelper.BandID.BAND5;
            table.IsWifiAnalyzer_AuthOnlyEnabled = true;
            table.updateFilteredColl();

            // Sorted so the check does not depend on the order of filteredColl.
            Assert.Equal(new[] { "b", "d", "e" }, table.filteredColl.Select(ap => ap.data.BSSID).OrderBy(b => b));
            Assert.Equal(149, table.filteredColl.Single(ap => ap.data.BSSID == "d").intChannel);
            Assert.Equal(52, table.filteredColl.Single(ap => ap.data.BSSID == "e").intChannel);
        }
    }
}
