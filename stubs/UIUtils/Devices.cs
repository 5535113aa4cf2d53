// Stand-ins for the device/service clients of the outside UIUtils assembly: KAPSHelper (the
// access-point selection service) and AlririoLightEffect (RGB lighting). Neither service is on
// this machine: no access points are reported, and settings are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace UIUtils
{
    public class KAPSHelper
    {
        /// <summary>
        /// Notifications raised by the access-point service.
        /// </summary>
        public event EventHandler<NotificationInfo> KAPSEvent;

        public PhyType adapter_phy = PhyType.UNKNOWN;

        private bool _passiveMode = true;
        private ulong _theme;

        public List<APInfo> getAPs(bool includeAll)
        {
            return new List<APInfo>();
        }

        public void setPassiveMode(bool passive)
        {
            _passiveMode = passive;
        }

        /// <summary>
        /// Auto-connect is on when the service is not passive.
        /// </summary>
        public bool getAutoConnect()
        {
            return !_passiveMode;
        }

        public void ConnectToAP(APInfo ap)
        {
            StaticLogger.logger.SendInfo("KAPSHelper - no access-point service to connect to " + ap?.SSID);
        }

        public void SetTheme(ulong theme)
        {
            _theme = theme;
        }

        public bool isServiceRunning()
        {
            return false;
        }

        public bool isWifiInterfaceMissing()
        {
            return !NetworkInterface.GetAllNetworkInterfaces().Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);
        }

        public bool isWifiDisabled()
        {
            var wifi = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211).ToList();
            return wifi.Count > 0 && wifi.All(n => n.OperationalStatus != OperationalStatus.Up);
        }

        public bool isVPNInhibited()
        {
            return false;
        }

        public bool isCorpAP()
        {
            return false;
        }

        public bool isQuietPeriod()
        {
            return false;
        }

        public bool GetLTPSStatus()
        {
            return false;
        }

        public bool getIs24H2_And_LocationOff()
        {
            return false;
        }

        public bool getIs24H2_And_LocationServicesGPODisabled()
        {
            return false;
        }

        public bool UsingDriverScoring()
        {
            return false;
        }
    }

    public interface IAlririoLightEffect
    {
        void Initialize(SharedUIHelper owner, UI_BOOT_STATE bootState);
    }

    /// <summary>
    /// Lighting effect; without lighting hardware it only keeps its state.
    /// </summary>
    public class AlririoLightEffect : IAlririoLightEffect
    {
        private static bool _prioritizationEnabled;
        private static UI_BOOT_STATE _bootState = UI_BOOT_STATE.DEFAULT;
        private SharedUIHelper _owner;

        public AlririoLightEffect()
        {
        }

        public void Initialize(SharedUIHelper owner, UI_BOOT_STATE bootState)
        {
            _owner = owner;
            _bootState = bootState;
        }

        public static void PrioritizationEnabled(bool enabled)
        {
            _prioritizationEnabled = enabled;
        }

        public static void UpdateBootState(UI_BOOT_STATE bootState)
        {
            _bootState = bootState;
        }

        internal static void Stop(IAlririoLightEffect effect)
        {
            if (effect is AlririoLightEffect light)
            {
                light._owner = null;
            }
            _bootState = UI_BOOT_STATE.DEFAULT;
        }
    }
}
