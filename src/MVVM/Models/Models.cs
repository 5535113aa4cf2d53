/*
 * Declares the connection kinds a network interface can have and a zero-valued invalid Wi-Fi
 * score.
 */
using KillerNetworkServiceLib;

using System.Security;

namespace Killer.MVVM.Models
{
    public enum NetworkInterface_ConnectionType
    {
        OTHER,
        ALL,
        WIFI,
        WIRED
    }

    public enum WifiScores
    {
        INVALID_WIFI_SCORE_VALUE = 0
    }
}
