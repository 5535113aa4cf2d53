// Stand-in for the outside KillerNetworkServiceLib COM type library of the network service:
// the enums the program uses.
using System;

namespace KillerNetworkServiceLib
{
    /// <summary>
    /// 0 is no band (not wireless or not known).
    /// </summary>
    public enum APBand
    {
        BAND_2_4GHZ = 1,
        BAND_5GHZ = 2,
        BAND_6GHZ = 3
    }

    public enum ServiceState
    {
        SERVICESTATE_STOPPED = 1
    }

    public enum ServiceStart
    {
        SERVICESTART_DISABLED = 4
    }

    public enum GroupBoostState
    {
        GROUPBOOSTSTATE_MANUAL_OFF = 0,
        GROUPBOOSTSTATE_MANUAL_ON = 1,
        GROUPBOOSTSTATE_AUTO_OFF = 2,
        GROUPBOOSTSTATE_AUTO_ON = 3
    }

    [Flags]
    public enum NetworkInterfaceType_Type
    {
        NETWORKINTERFACETYPE_TYPE_WIRED = 0x1,
        NETWORKINTERFACETYPE_TYPE_WIRELESS = 0x2,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE = 0x4,
        NETWORKINTERFACETYPE_TYPE_WIRED_2 = 0x8,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_2 = 0x10
    }
}
