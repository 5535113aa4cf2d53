// Stand-ins for the enums and data objects of the outside UIUtils assembly: UIStateMessage,
// UI_BOOT_STATE, PhyType, SimpleInterfaceType, NotificationType, NotificationInfo and APInfo.
namespace UIUtils
{
    public enum UIStateMessage
    {
        ApplicationStart,
        ApplicationClosePowerOn,
        ApplicationClosePowerOff,
        ApplicationMinimize
    }

    public enum UI_BOOT_STATE
    {
        DEFAULT,
        AT_STATE_RUNNING_PICMODE_HIDDEN,
        AT_STATE_RUNNING_PICMODE_ACTIVE
    }

    public enum PhyType
    {
        UNKNOWN,
        A,
        B,
        G,
        N,
        AC,
        AX,
        BE
    }

    public enum SimpleInterfaceType
    {
        UNKNOWN,
        WIFI,
        ETHERNET,
        MOBILE
    }

    /// <summary>
    /// The types NotificationTable can show (and the user can hide) are single bits, because the
    /// hidden types are kept as an int bit mask per access point. All other types have distinct
    /// values from 0x1000 up. Other names for a type the table shows are aliases of it.
    /// </summary>
    public enum NotificationType
    {
        NotificationAPBetter = 1 << 0,
        NotificationChannelToGoodness = 1 << 1,
        NotificationMALPLikelyHVAP = 1 << 2,
        NotificationGeneric = 1 << 3,
        NotificationServiceNotConnectedCleared = 1 << 4,
        NotificationVPNInhibited = 1 << 5,
        NotificationKillerCorp = 1 << 6,
        NotificationIT = 1 << 7,
        NotificationSSIDsDifferent = 1 << 8,
        NotificationIEWifiBadMoved = 1 << 9,
        NotificationFeatureTip = 1 << 10,
        NotificationTip = 1 << 11,

        NotificationHVAPCleared = 0x1000,
        NotificationIEWifiBadMovedCleared,
        NotificationIECleared,
        NotificationK50Cleared,
        NotificationOptimizationApplied,
        NotificationOptimizationAppliedCleared,
        NotificationOptimizationReverted,
        NotificationOptimizationRevertedCleared,
        NotificationOptimizationRevertError,
        NotificationOptimizationRevertErrorCleared,
        NotificationOptimizationApplyError,
        NotificationOptimizationApplyErrorCleared,
        NotificationOptimizationActive,
        NotificationOptimizationActiveCleared,
        NotificationVPNInhibitedCleared,
        NotificationGenericCleared,
        NotificationFeatureTipCleared,
        ServiceReconnected,
        ServiceDisconnected,
        NETWORK_CONNECTED,
        NETWORK_DISCONNECTED,
        OS24H2_LOCATION_OFF,
        OS24H2_LOCATION_OFF_HIDE_BELL,
        LearnedNewApp,
        LowBatteryMode,
        ExcessData,
        AppLeggingNoEthFrg,
        AppLeggingNoEthBkg,
        EthLinkRateIssue,
        SpeedTestTips,

        // Names the service raises for a type the table shows.
        VPN_INSTALLED = NotificationVPNInhibited,
        VPN_REMOVED = NotificationVPNInhibitedCleared,
        APWithDifferentSSID = NotificationSSIDsDifferent,
        AnotherAPInChannel = NotificationChannelToGoodness
    }

    public class NotificationInfo
    {
        public NotificationType type { get; set; }
        public string notificationStr { get; set; }
        public int numOccurances { get; set; }
        public object context_obj { get; set; }
        public APInfo apinfo { get; set; }

        public NotificationInfo(NotificationType type)
        {
            this.type = type;
        }

        public NotificationInfo(NotificationType type, string notificationStr)
        {
            this.type = type;
            this.notificationStr = notificationStr;
        }
    }

    /// <summary>
    /// One access point from a scan of the access-point service.
    /// </summary>
    public class APInfo
    {
        public string BSSID { get; set; }
        public string SSID { get; set; }
        public PhyType highestPhy { get; set; }
        public string band { get; set; }
        public string channel { get; set; }
        public bool isCurrent { get; set; }
        public bool hasProfile { get; set; }
        public double lq { get; set; }
        public double dscore { get; set; }
        public string channelWidths { get; set; }
        public string load { get; set; }
        public string classStr { get; set; }
        public string security { get; set; }
        public string securityStr { get; set; }
        public bool mumimo { get; set; }
        public long linkspeedInBytes { get; set; }
        public long netspeedUpInBytes { get; set; }
        public long netspeedDownInBytes { get; set; }
    }
}
