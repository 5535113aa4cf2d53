// Stand-in for UIUtils.SharedUIHelper of the outside UIUtils assembly: the client API of the
// network service. Settings are kept in memory and reported back; processes and network
// interfaces are read from this machine through .NET.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using AnalyticsDataAccess;
using KillerNetworkServiceLib;
using KillerService;
using Microsoft.Win32;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;
using static UIUtils.ServiceHelper;

namespace UIUtils
{
    public class SharedUIHelper : ServiceHelper
    {
        public enum UIColorTheme
        {
            Dark = 0,
            Light = 1,
            Midnight = 2,
            SystemDefault = 3
        }

        public const string GAMEFAST_STR = "GameFast";
        public const int NumOfPriorities = 7;
        public const int MaxNumOfInterfacesForDoubleShot = 4;

        /// <summary>
        /// Bluetooth caches filled by SubscribeToBTAnalyticsEvents from the service's events.
        /// </summary>
        public Dictionary<string, string> classicBattery = new Dictionary<string, string>();
        public Dictionary<string, string> classicAudioQuality = new Dictionary<string, string>();
        public Dictionary<string, string> leAudioQuality = new Dictionary<string, string>();
        public Dictionary<string, string> onCallDevices = new Dictionary<string, string>();

        public event EventHandler<bool> NetworkServiceStatusChanged;

        /// <summary>
        /// Priority the service gives each reported category (index = (int)CategoryID) until
        /// SetCategoryPrio changes it. A group leader and its companion share one priority.
        /// </summary>
        private static readonly int[] DefaultCategoryPriority = { 1, 1, 2, 2, 3, 4, 5, 6, 7 };

        private const string DefaultProcessCategory = "Productivity";

        private readonly Dictionary<string, int> _categoryPriority = new Dictionary<string, int>();
        private readonly Dictionary<string, IProcessDomainInfo> _rules = new Dictionary<string, IProcessDomainInfo>(StringComparer.OrdinalIgnoreCase);
        private List<IMultiInterfacePriority> _multiInterfaceMapping;
        private MyMultiInterfaceMode _multiInterfaceMode = MyMultiInterfaceMode.OFF;
        private bool _multiInterfaceEnabled;
        private bool _dynamicBWTesting;
        private bool _kapsServiceEnabled;
        private bool? _lastReportedServiceState;
        private long _bwLimitDown = -1;
        private long _bwLimitUp = -1;

        public SharedUIHelper()
        {
            ResetCategoryData();
        }

        #region static UI helpers

        /// <summary>
        /// Windows app mode from the registry: Light when apps use the light theme, Dark when not,
        /// the given theme when the value cannot be read.
        /// </summary>
        public static int CheckWindowsUIMode(UIColorTheme defaultTheme)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize"))
                {
                    object value = key?.GetValue("AppsUseLightTheme");
                    if (value is int lightTheme)
                    {
                        return lightTheme == 1 ? (int)UIColorTheme.Light : (int)UIColorTheme.Dark;
                    }
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendWarn("CheckWindowsUIMode - " + e.Message);
            }
            return (int)defaultTheme;
        }

        public static void RestoreAndActivateWindow(Window window, string reason)
        {
            if (window == null)
            {
                return;
            }
            StaticLogger.logger.SendVerbose("RestoreAndActivateWindow - " + reason);
            window.Show();
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
        }

        public static void StartUIFromToast()
        {
            RestoreAndActivateWindow(Application.Current?.MainWindow, "toast");
        }

        /// <summary>
        /// Mode of the installed service; 0 as no service is installed.
        /// </summary>
        public static int GetServiceMode()
        {
            return 0;
        }

        #endregion

        #region service state

        /// <summary>
        /// Raises NetworkServiceStatusChanged when the state differs from the last one reported,
        /// or always when forced.
        /// </summary>
        public void CheckServiceStatus(bool force)
        {
            bool connected = isServiceConnected();
            if (force || _lastReportedServiceState != connected)
            {
                _lastReportedServiceState = connected;
                NetworkServiceStatusChanged?.Invoke(this, connected);
            }
        }

        public bool isServiceConnected()
        {
            return _serviceRunning;
        }

        public void ServiceShutdown()
        {
            _serviceRunning = false;
            _killerService = null;
        }

        public bool isNetworkConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public bool isBWCEnabled()
        {
            return _bwcEnabled;
        }

        public bool isDynamicBWTestingEnabled()
        {
            return _dynamicBWTesting;
        }

        public void setDynamicBWTestingEnabled(bool enabled)
        {
            _dynamicBWTesting = enabled;
        }

        public void GetBWLimits(ref long down, ref long up)
        {
            down = _bwLimitDown;
            up = _bwLimitUp;
        }

        public void SetBWLimits(long down, long up)
        {
            _bwLimitDown = down;
            _bwLimitUp = up;
        }

        public void UpdateSettingsCustomized(bool customized)
        {
        }

        public bool getKAPSServiceEnabled()
        {
            return _kapsServiceEnabled;
        }

        public void setKAPSServiceEnabled(bool enabled)
        {
            _kapsServiceEnabled = enabled;
        }

        #endregion

        #region categories and processes

        public List<ICategoryInfo> getCatList()
        {
            return _categoryPriority.Select(kv => (ICategoryInfo)new CategoryInfo(kv.Key, kv.Value)).ToList();
        }

        public void SetCategoryPrio(string catName, int prio)
        {
            if (_categoryPriority.ContainsKey(catName))
            {
                _categoryPriority[catName] = prio;
            }
        }

        public void ResetCategoryData()
        {
            _categoryPriority.Clear();
            for (int i = 0; i < DefaultCategoryPriority.Length; i++)
            {
                _categoryPriority[categoryStrs[i]] = DefaultCategoryPriority[i];
            }
        }

        /// <summary>
        /// One entry per running executable, with the rule UpdateRule stored for it. Without
        /// activeOnly, rules of executables that are not running are listed too.
        /// </summary>
        public List<IProcessDomainInfo> getProcessList(bool activeOnly)
        {
            Dictionary<string, IProcessDomainInfo> processes = new Dictionary<string, IProcessDomainInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (Process process in Process.GetProcesses())
            {
                using (process)
                {
                    string name;
                    DateTime started = DateTime.Now;
                    try
                    {
                        name = process.MainModule?.FileName ?? process.ProcessName;
                        started = process.StartTime;
                    }
                    catch
                    {
                        name = process.ProcessName;
                    }
                    if (processes.ContainsKey(name))
                    {
                        continue;
                    }
                    ProcessDomainInfo info = new ProcessDomainInfo(name, DefaultProcessCategory, default(ProcessDomainType))
                    {
                        Description = process.ProcessName,
                        TimeFirstConnected = started
                    };
                    if (_rules.TryGetValue(name, out IProcessDomainInfo rule))
                    {
                        CopyRule(rule, info);
                    }
                    processes[name] = info;
                }
            }
            if (!activeOnly)
            {
                foreach (IProcessDomainInfo rule in _rules.Values.Where(r => !processes.ContainsKey(r.Name)))
                {
                    processes[rule.Name] = rule;
                }
            }
            return processes.Values.ToList();
        }

        public void UpdateRule(IProcessDomainInfo info)
        {
            _rules[info.Name] = info;
        }

        public void ResetServiceData()
        {
            _rules.Clear();
            ResetCategoryData();
        }

        private static void CopyRule(IProcessDomainInfo rule, IProcessDomainInfo info)
        {
            info.Category = rule.Category;
            info.Pinned = rule.Pinned;
            info.Priority = rule.Priority;
            info.BandwidthLimitUp = rule.BandwidthLimitUp;
            info.BandwidthLimitDown = rule.BandwidthLimitDown;
        }

        #endregion

        #region interfaces

        /// <summary>
        /// The machine's network interfaces except loopback and tunnels; an interface's ID is its
        /// position in this list.
        /// </summary>
        private static List<NetworkInterface> GetMachineInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                .ToList();
        }

        private static NetworkInterfaceType_Type GetInterfaceType(NetworkInterface nic, List<NetworkInterface> all)
        {
            int sameKindBefore = all.TakeWhile(n => n != nic).Count(n => n.NetworkInterfaceType == nic.NetworkInterfaceType);
            switch (nic.NetworkInterfaceType)
            {
                case NetworkInterfaceType.Wireless80211:
                    return sameKindBefore == 0 ? NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS : NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_2;
                case NetworkInterfaceType.Wwanpp:
                case NetworkInterfaceType.Wwanpp2:
                    return NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE;
                default:
                    return sameKindBefore == 0 ? NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED : NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED_2;
            }
        }

        public int numOfConnectedInterfaces()
        {
            return GetMachineInterfaces().Count(n => n.OperationalStatus == OperationalStatus.Up);
        }

        public SimpleInterfaceType GetTypeFromInterfaceID(int id)
        {
            List<NetworkInterface> all = GetMachineInterfaces();
            if (id < 0 || id >= all.Count)
            {
                return SimpleInterfaceType.UNKNOWN;
            }
            switch (all[id].NetworkInterfaceType)
            {
                case NetworkInterfaceType.Wireless80211:
                    return SimpleInterfaceType.WIFI;
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.GigabitEthernet:
                case NetworkInterfaceType.FastEthernetT:
                case NetworkInterfaceType.FastEthernetFx:
                    return SimpleInterfaceType.ETHERNET;
                case NetworkInterfaceType.Wwanpp:
                case NetworkInterfaceType.Wwanpp2:
                    return SimpleInterfaceType.MOBILE;
                default:
                    return SimpleInterfaceType.UNKNOWN;
            }
        }

        public List<INetworkInterfaceInfo> getInterfaceList()
        {
            List<NetworkInterface> all = GetMachineInterfaces();
            return all.Select(n => (INetworkInterfaceInfo)new NetworkInterfaceInfo()
            {
                MACAddress = n.GetPhysicalAddress().ToString(),
                Connected = n.OperationalStatus == OperationalStatus.Up,
                NetworkInterfaceType = new NetworkInterfaceTypeInfo(GetInterfaceType(n, all))
            }).ToList();
        }

        public INetworkInterfaceInfoDetailed getInterfaceInfoDetailed(string mac)
        {
            List<NetworkInterface> all = GetMachineInterfaces();
            NetworkInterface nic = all.FirstOrDefault(n => n.GetPhysicalAddress().ToString() == mac);
            if (nic == null)
            {
                return null;
            }
            IPInterfaceProperties props = nic.GetIPProperties();
            UnicastIPAddressInformation v4 = props.UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            UnicastIPAddressInformation v6 = props.UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetworkV6);
            int speedMbps = nic.Speed > 0 && nic.Speed < long.MaxValue ? (int)Math.Min(nic.Speed / 1000000, int.MaxValue) : -1;
            return new NetworkInterfaceInfoDetailed(nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
            {
                MACAddress = mac,
                Name = nic.Name,
                NetworkInfoID = all.IndexOf(nic),
                IPV4Address = v4?.Address.ToString(),
                IPV6Address = v6?.Address.ToString(),
                SubnetMask = v4?.IPv4Mask?.ToString(),
                DefaultGateway = props.GatewayAddresses.FirstOrDefault()?.Address.ToString(),
                LinkSpeedDown = speedMbps,
                LinkSpeedUp = speedMbps,
                WirelessSignalstrength = -1
            };
        }

        public List<INetworkInfo> getNetworkList()
        {
            List<NetworkInterface> all = GetMachineInterfaces();
            return all.Select((n, i) => (INetworkInfo)new NetworkInfo(i, n.OperationalStatus == OperationalStatus.Up)).ToList();
        }

        #endregion

        #region DoubleShot (multi interface)

        public bool isMultiInterfaceEnabled()
        {
            return _multiInterfaceEnabled;
        }

        public void setDoubleConnectEnabled(bool enabled, out bool changed)
        {
            changed = _multiInterfaceEnabled != enabled;
            _multiInterfaceEnabled = enabled;
        }

        public MyMultiInterfaceMode getMultiInterfaceMode()
        {
            return _multiInterfaceMode;
        }

        public void setMultiInterfaceMode(MyMultiInterfaceMode mode)
        {
            _multiInterfaceMode = mode;
        }

        /// <summary>
        /// The mapping last set; until one is set, every priority goes to the first connected
        /// interface (none when no interface is connected).
        /// </summary>
        public List<IMultiInterfacePriority> getMultiInterfaceMapping()
        {
            if (_multiInterfaceMapping != null)
            {
                return new List<IMultiInterfacePriority>(_multiInterfaceMapping);
            }
            INetworkInterfaceInfo first = getInterfaceList().FirstOrDefault(i => i.Connected);
            return first == null ? new List<IMultiInterfacePriority>()
                : Enumerable.Range(1, NumOfPriorities).Select(p => (IMultiInterfacePriority)new MultiInterfacePriority(p, first.MACAddress)).ToList();
        }

        public void setMultiInterfaceMapping(List<IMultiInterfacePriority> mapping)
        {
            _multiInterfaceMapping = new List<IMultiInterfacePriority>(mapping);
        }

        public IMultiInterfacePriority CreateMultiInterfacePriority(int priority, NetworkInterfaceType_Type type, string mac)
        {
            return new MultiInterfacePriority(priority, mac);
        }

        #endregion

        #region GameFast

        public GroupBoostState GetGameFastState()
        {
            return _groupBoostState;
        }

        public void SetGameFastState(GroupBoostState state)
        {
            _groupBoostState = state;
        }

        /// <summary>
        /// Bytes of memory freed by pausing services; none here.
        /// </summary>
        public long GetGameFastMemory()
        {
            return 0;
        }

        #endregion

        #region lighting, hotspot, Bluetooth

        /// <summary>
        /// Returns the started thread that stops the effect, for the caller to join.
        /// </summary>
        public Thread StopAlririoLightEffect(IAlririoLightEffect effect)
        {
            Thread thread = new Thread(() => AlririoLightEffect.Stop(effect)) { IsBackground = true };
            thread.Start();
            return thread;
        }

        public void StopVrMode()
        {
            VRModeMobileHotspot.Active = false;
        }

        public void SetVRHotSpotOn(bool on)
        {
        }

        /// <summary>
        /// The service sends no Bluetooth events here, so the caches stay empty.
        /// </summary>
        public void SubscribeToBTAnalyticsEvents(IAnalyticsDataAccess analytics)
        {
        }

        /// <summary>
        /// LE audio appearance comes from the service; empty without it.
        /// </summary>
        public Task<string> GetBTLeAppearance(BluetoothLEDevice device)
        {
            return Task.FromResult("");
        }

        /// <summary>
        /// Reads the GATT battery level, e.g. "85%"; empty when the device has none.
        /// </summary>
        public async Task<string> GetBTBatteryLevel(BluetoothLEDevice device, ulong address)
        {
            try
            {
                GattDeviceServicesResult services = await device.GetGattServicesForUuidAsync(GattServiceUuids.Battery);
                GattDeviceService service = services.Services.FirstOrDefault();
                if (service == null)
                {
                    return "";
                }
                using (service)
                {
                    GattCharacteristicsResult characteristics = await service.GetCharacteristicsForUuidAsync(GattCharacteristicUuids.BatteryLevel);
                    GattCharacteristic level = characteristics.Characteristics.FirstOrDefault();
                    if (level == null)
                    {
                        return "";
                    }
                    GattReadResult result = await level.ReadValueAsync();
                    if (result.Status != GattCommunicationStatus.Success || result.Value.Length == 0)
                    {
                        return "";
                    }
                    return DataReader.FromBuffer(result.Value).ReadByte() + "%";
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendVerbose($"GetBTBatteryLevel {address} - {e.Message}");
                return "";
            }
        }

        #endregion
    }
}
