// Stand-ins for the device/service clients of the outside UIUtils assembly: KAPSHelper (the
// access-point selection service) and AlririoLightEffect (RGB lighting). The access points are
// the ones Windows reports through Windows.Devices.WiFi (none without a Wi-Fi adapter or off
// Windows); the service's own settings are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Windows.Devices.WiFi;
using Windows.Networking.Connectivity;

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
        private List<APInfo> _aps = new List<APInfo>();
        private Dictionary<string, (WiFiAdapter adapter, WiFiAvailableNetwork network)> _networks = new Dictionary<string, (WiFiAdapter, WiFiAvailableNetwork)>();
        private Task _read = Task.CompletedTask;

        /// <summary>
        /// The access points of the last completed read; each call starts a new read when none is
        /// running, so the answer may be one call late.
        /// </summary>
        public List<APInfo> getAPs(bool includeAll)
        {
            if (OperatingSystem.IsWindows() && _read.IsCompleted)
            {
                _read = Task.Run(ReadNetworksAsync);
            }
            return new List<APInfo>(_aps);
        }

        private async Task ReadNetworksAsync()
        {
            List<APInfo> aps = new List<APInfo>();
            Dictionary<string, (WiFiAdapter, WiFiAvailableNetwork)> networks = new Dictionary<string, (WiFiAdapter, WiFiAvailableNetwork)>();
            try
            {
                HashSet<string> profiles = NetworkInformation.GetConnectionProfiles().Where(p => p.IsWlanConnectionProfile).Select(p => p.ProfileName).ToHashSet();
                foreach (WiFiAdapter adapter in await WiFiAdapter.FindAllAdaptersAsync())
                {
                    ConnectionProfile connected = await adapter.NetworkAdapter.GetConnectedProfileAsync();
                    string connectedSsid = connected?.WlanConnectionProfileDetails?.GetConnectedSsid();
                    foreach (WiFiAvailableNetwork network in adapter.NetworkReport.AvailableNetworks.Where(n => !networks.ContainsKey(n.Bssid)))
                    {
                        (string band, int channel) = BandAndChannel(network.ChannelCenterFrequencyInKilohertz / 1000);
                        aps.Add(new APInfo()
                        {
                            BSSID = network.Bssid,
                            SSID = network.Ssid,
                            band = band,
                            channel = channel.ToString(),
                            channelWidths = "",
                            lq = Math.Clamp(2 * (network.NetworkRssiInDecibelMilliwatts + 100), 0, 100),
                            highestPhy = ToPhyType(network.PhyKind),
                            securityStr = network.SecuritySettings.NetworkAuthenticationType.ToString(),
                            isCurrent = !string.IsNullOrEmpty(connectedSsid) && network.Ssid == connectedSsid,
                            hasProfile = profiles.Contains(network.Ssid)
                        });
                        networks[network.Bssid] = (adapter, network);
                    }
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendWarn("KAPSHelper - cannot read Wi-Fi networks: " + e.Message);
            }
            _networks = networks;
            _aps = aps;
        }

        /// <summary>
        /// Band ("2.4", "5" or "6") and channel number of a centre frequency in MHz.
        /// </summary>
        private static (string band, int channel) BandAndChannel(int mhz)
        {
            if (mhz < 3000)
            {
                return ("2.4", mhz == 2484 ? 14 : (mhz - 2407) / 5);
            }
            if (mhz < 5925)
            {
                return ("5", (mhz - 5000) / 5);
            }
            return ("6", (mhz - 5950) / 5);
        }

        private static PhyType ToPhyType(WiFiPhyKind kind)
        {
            switch (kind)
            {
                case WiFiPhyKind.Ofdm:
                    return PhyType.A;
                case WiFiPhyKind.Dsss:
                case WiFiPhyKind.Hrdsss:
                    return PhyType.B;
                case WiFiPhyKind.Erp:
                    return PhyType.G;
                case WiFiPhyKind.HT:
                    return PhyType.N;
                case WiFiPhyKind.Vht:
                    return PhyType.AC;
                case WiFiPhyKind.HE:
                    return PhyType.AX;
                case (WiFiPhyKind)11: // Eht (802.11be), which the targeted SDK does not name yet
                    return PhyType.BE;
                default:
                    return PhyType.UNKNOWN;
            }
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

        /// <summary>
        /// Connects through the adapter that reported the access point in the last read.
        /// </summary>
        public void ConnectToAP(APInfo ap)
        {
            if (ap == null || !_networks.TryGetValue(ap.BSSID, out var found))
            {
                StaticLogger.logger.SendWarn("KAPSHelper - access point not in the last scan: " + ap?.SSID);
                return;
            }
            _ = ConnectAsync(found.adapter, found.network);
        }

        private static async Task ConnectAsync(WiFiAdapter adapter, WiFiAvailableNetwork network)
        {
            try
            {
                WiFiConnectionResult result = await adapter.ConnectAsync(network, WiFiReconnectionKind.Automatic);
                StaticLogger.logger.SendInfo($"KAPSHelper - connect to {network.Ssid}: {result.ConnectionStatus}");
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError($"KAPSHelper - connect to {network.Ssid} failed: {e.Message}");
            }
        }

        /// <summary>
        /// The service draws no UI, so the theme needs nothing here.
        /// </summary>
        public void SetTheme(ulong theme)
        {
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
    /// Lighting effect; without lighting hardware there is nothing to drive.
    /// </summary>
    public class AlririoLightEffect : IAlririoLightEffect
    {
        public void Initialize(SharedUIHelper owner, UI_BOOT_STATE bootState)
        {
        }

        public static void PrioritizationEnabled(bool enabled)
        {
        }

        public static void UpdateBootState(UI_BOOT_STATE bootState)
        {
        }

        internal static void Stop(IAlririoLightEffect effect)
        {
        }
    }
}
