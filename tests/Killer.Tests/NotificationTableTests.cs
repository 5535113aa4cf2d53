/*
 * Expects a VPN_INSTALLED notice to be stored as a single NotificationVPNInhibited entry, and a
 * later VPN_REMOVED notice to remove it, leaving the collection empty.
 */
using Killer.DataAccess;
using UIUtils;
using Xunit;

namespace Killer.Tests
{
    public class NotificationTableTests
    {
        [Fact]
        public void VpnNoticeReachesRecommendationsAndIsClearedByItsRemoval()
        {
            var table = new NotificationTable();

            table.AddSingleToTable(new NotificationInfo(NotificationType.VPN_INSTALLED, "vpn"));
            Assert.Equal(NotificationType.NotificationVPNInhibited, Assert.Single(table.NotificationCollection).Type);

            table.AddSingleToTable(new NotificationInfo(NotificationType.VPN_REMOVED));
            Assert.Empty(table.NotificationCollection);
        }
    }
}
