/*
 * Connects the WPF views to the background network service. The static tables map categories,
 * interface types, Bluetooth device types, PHY types and filters to resource names and localized
 * strings. The instance methods query the service and fill the shared tables in Globals:
 * categories, applications, access points, traffic, GameFast and DoubleShot. Initialize hooks the
 * service-status, KAPS, high-contrast and user-preference events, and nothing is forwarded until
 * it runs. GetDoubleShotMapping builds ordered interface columns and priority rows from the
 * service's saved mapping, and ApplyCurrentDblShotPriorities later sends those rows back.
 * UpdateStatusFlags compares each new flag set with the previous one to decide which notifications
 * to add.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Killer.MVVM.Models;
using KillerService;
using KillerNetworkServiceLib;
using Microsoft.Win32;
using UIUtils;
using Windows.Devices.Bluetooth;
using static UIUtils.ServiceHelper;
using static Killer.DataAccess.Globals;
using static Killer.KStringDB.KStringDB;

namespace Killer.DataAccess
{
    public partial class KUIHelper : SharedUIHelper
    {
        /// <summary>
        /// Maps each category to the name of a graph colour resource. Security has no entry here,
        /// unlike the drawing-brush table, so an indexer lookup for it throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<CategoryID, string> DictCatIDToSolidColorBrush = new()
        {
            {CategoryID.Overclocking, "GraphYellow" },
            {CategoryID.VoiceandVideo2, "GraphLightBlue" },
            {CategoryID.Portability, "GraphOrange" },
            {CategoryID.VoiceandVideo, "GraphLightBlue" },
            {CategoryID.Download, "GraphPink" },
            {CategoryID.UserDefined, "GraphPurple" },
            {CategoryID.Productivity,"GraphPurple" },
            {CategoryID.Stability, "GraphGreen" },
            {CategoryID.Streaming,"GraphYellow" }
        };
        /// <summary>
        /// Each brush is fixed per key and does not follow the category's name; for example,
        /// Overclocking gets GamingDrawingBrush. Changing what a category shows means editing this
        /// entry.
        /// </summary>
        public static Dictionary<CategoryID,string> DictCatIDToDrawingBrushName = new Dictionary<CategoryID,string>()
        {
            {CategoryID.Overclocking, "GamingDrawingBrush" },
            {CategoryID.VoiceandVideo2, "ClockDrawingBrush" },
            {CategoryID.Portability, "StreamingDrawingBrush" },
            {CategoryID.VoiceandVideo, "NormalDrawingBrush" },
            {CategoryID.Download, "Web_DownloadDrawingBrush" },
            {CategoryID.UserDefined, "LaptopDrawingBrush" },
            {CategoryID.Productivity,"UserDrawingBrush" },
            {CategoryID.Stability, "CreatorDrawingBrush" },
            {CategoryID.Streaming,"OverclockDrawingBrush" },
            {CategoryID.Security, "AlertDrawingBrush" }
        };
        /// <summary>
        /// The values are read from the statically imported string members once, when the type is
        /// initialized. A string member that changes later is not reflected in this table.
        /// </summary>
        public static Dictionary<CategoryID,string> DictCategoryIDToLocalizedStrings = new Dictionary<CategoryID,string>()
        {
            {CategoryID.Streaming, AI },
            {CategoryID.Stability, Creator },
            {CategoryID.VoiceandVideo, Productivity },
            {CategoryID.UserDefined, Downloads },
            {CategoryID.Download, WebDownloads },
            {CategoryID.Overclocking, Gaming },
            {CategoryID.VoiceandVideo2, VoiceVideo},
            {CategoryID.Portability, Streaming },
            {CategoryID.Productivity, userDefined }
        };
        /// <summary>
        /// Every SimpleInterfaceType member used here has an icon name. MOBILE uses
        /// TypeDrawingBrush.
        /// </summary>
        public static Dictionary<SimpleInterfaceType,string> DictInterfaceTypeToDrawingBrushName = new Dictionary<SimpleInterfaceType,string>()
        {
            {SimpleInterfaceType.UNKNOWN, "NetworkQuestionDrawingBrush" },
            {SimpleInterfaceType.WIFI, "WifiDrawingBrush" },
            {SimpleInterfaceType.ETHERNET, "EthernetDrawingBrush" },
            {SimpleInterfaceType.MOBILE, "TypeDrawingBrush" }
        };
        /// <summary>
        /// Gives the same four interface types a localized display name instead of an icon.
        /// </summary>
        public static Dictionary<SimpleInterfaceType,string> DictInterfaceTypeToFriendlyString = new Dictionary<SimpleInterfaceType,string>()
        {
            {SimpleInterfaceType.UNKNOWN, UnknownDevice },
            {SimpleInterfaceType.WIFI, Wireless },
            {SimpleInterfaceType.ETHERNET, Ethernet },
            {SimpleInterfaceType.MOBILE, Cellular }
        };
        /// <summary>
        /// All fourteen BTDeviceType members have an entry, so indexer lookups with any enum value
        /// succeed. The LE mouse and keyboard share icons with their classic counterparts.
        /// </summary>
        public static Dictionary<BTDeviceType,string> DictBTTypeToDrawingBrushName = new Dictionary<BTDeviceType,string>()
        {
            {BTDeviceType.UNKNOWN, "QuestionDrawingBrush" },
            {BTDeviceType.AUDIO, "AudioDrawingBrush" },
            {BTDeviceType.DISPLAY, "DesktopDrawingBrush" },
            {BTDeviceType.PHONE, "PhoneDrawingBrush" },
            {BTDeviceType.KEYBOARD, "KeyboardDrawingBrush" },
            {BTDeviceType.HEADSET, "HeadSetDrawingBrush" },
            {BTDeviceType.MOUSE, "MouseDrawingBrush" },
            {BTDeviceType.LAPTOP, "LaptopDrawingBrush" },
            {BTDeviceType.MOUSE_LE, "MouseDrawingBrush" },
            {BTDeviceType.KEYBOARD_LE, "KeyboardDrawingBrush" },
            {BTDeviceType.PRINTER,"PrinterDrawingBrush" },
            {BTDeviceType.EARBUDS, "EarbudsDrawingBrush" },
            {BTDeviceType.SPEAKER, "SpeakerDrawingBrush" },
            {BTDeviceType.TV, "TVDrawingBrush" }
        };
        /// <summary>
        /// A, B and G use literal standard names, while N through BE use localized generation
        /// strings. UNKNOWN is a literal that is not localized.
        /// </summary>
        public static Dictionary<PhyType,string> DictPhyToString = new Dictionary<PhyType,string>()
        {
            {PhyType.UNKNOWN,"Unknown" },
            {PhyType.A, "802.11A" },
            {PhyType.B, "802.11B"},
            {PhyType.G,"802.11G" },
            {PhyType.N, wifi4 },
            {PhyType.AC, wifi5 },
            {PhyType.AX, wifi6 },
            {PhyType.BE, wifi7 }
        };
        /// <summary>
        /// Holds a localized label for each of the ten FilterID members.
        /// </summary>
        public static Dictionary<FilterID,string> FilterToStringDict = new Dictionary<FilterID, string>()
        {
            {FilterID.Top3Apps, Top3Apps },
            {FilterID.Top3PinnedApps, Top3PinnedApps },
            {FilterID.Download, Download },
            {FilterID.Upload, Upload },
            {FilterID.OneMin, _1Minute },
            {FilterID.TenMins, _10Minutes },
            {FilterID.ThirtyMins, _30Minutes },
            {FilterID.OneHour, _1Hour },
            {FilterID.TwelveHours, _12Hours },
            {FilterID.OneDay, _1Day }
        };
        public static readonly string SPEEDTESTCUSTOMURL = "http://netspeed-portal.example/";
        /// <summary>
        /// These are config attribute keys for GetConfigAttribute* and SetConfigAttribute.
        /// ResetAllSettings writes a default for each of the ten keys, and UpdateConfigValues reads
        /// four of them back.
        /// </summary>
        public static readonly string CONFIG_WIFIANALYZERAUTH = "WifiAnalyzerAuth";
        public static readonly string CONFIG_WIFIANALYZERBAND = "WifiAnalyzerBand";
        public static readonly string CONFIG_SHOWINACTIVEAPPS = "ShowInactiveApps";
        public static readonly string CONFIG_HIDDENRECS = "HiddenRecs";
        public static readonly string CONFIG_ONLYSHOWAUTHNET = "OnlyShowAuthNetworks";
        public static readonly string CONFIG_SEENMULTIIFACES = "SeenMultipleInterfaces";
        public static readonly string CONFIG_ALLOWTOASTS = "AllowAPNotifications";
        public static readonly string CONFIG_HIDDENTOASTS = "HiddenPopUps";
        public static readonly string CONFIG_VRMODEENABLED = "VRModeEnabled";
        public static readonly string CONFIG_AUTOGAMEFASTENABLED = "GameFastAutoEnable";

        /// <summary>
        /// Holds -1, the same number isBandwidthNotSetForAGateway tests the reported bandwidth
        /// limits against.
        /// </summary>
        private readonly int NOSETVALUE = -1;

        /// <summary>
        /// Raised in three places: from Initialize only when high contrast is already on, from the
        /// SystemParameters handler on each change, and from UpdateConfigValues with the live
        /// value.
        /// </summary>
        public event HighContrastHandler HighContrastChanged;

        private Dictionary<string, Killer.DataAccess.BWItem<IProcessDomainInfo>> _dictionaryPDNameToIItemStatistics = new Dictionary<string, Killer.DataAccess.BWItem<IProcessDomainInfo>>();

        /// <summary>
        /// Supplies access-point lists, passive mode and the location checks. After Initialize,
        /// each KAPSEvent it raises becomes a notification.
        /// </summary>
        public KAPSHelper kaps = new KAPSHelper();

        private Dictionary<string, bool> _dictionaryServiceNameToStopAction = new Dictionary<string, bool>();

        /// <summary>
        /// Stored as an int under CONFIG_WIFIANALYZERBAND and cast back in UpdateConfigValues. The
        /// reset default 0 corresponds to UNSET.
        /// </summary>
        public enum BandID
        {
            UNSET,
            BAND24,
            BAND5,
            BAND6
        }

        /// <summary>
        /// These are the keys of FilterToStringDict.
        /// </summary>
        public enum FilterID
        {
            Top3Apps,
            Top3PinnedApps,
            Download,
            Upload,
            OneMin,
            TenMins,
            ThirtyMins,
            OneHour,
            TwelveHours,
            OneDay
        }

        /// <summary>
        /// These are the keys of DictBTTypeToDrawingBrushName.
        /// </summary>
        public enum BTDeviceType
        {
            UNKNOWN,
            AUDIO,
            DISPLAY,
            PHONE,
            KEYBOARD,
            HEADSET,
            MOUSE,
            LAPTOP,
            MOUSE_LE,
            KEYBOARD_LE,
            PRINTER,
            EARBUDS,
            SPEAKER,
            TV
        }

        /// <summary>
        /// isHighContrast carries the SystemParameters.HighContrast value that was current when the
        /// event was raised.
        /// </summary>
        public delegate void HighContrastHandler(object sender, bool isHighContrast);

        /// <summary>
        /// Raised when the system's light/dark mode changes while the saved theme follows the
        /// system (Midnight).
        /// </summary>
        public event Action UIThemeAutoChanged;

        /// <summary>
        /// The last flag set given to UpdateStatusFlags, used to detect flags that have just
        /// cleared. It starts with no flags, so the first call can only add problem notifications,
        /// never recovery ones.
        /// </summary>
        public StatusFlags SavedStatus { get; set; }

        /// <summary>
        /// A cached copy that Initialize and the SystemParameters handler refresh; isHighContrast()
        /// ignores it and reads the live value.
        /// </summary>
        private bool _isHighContrast;

        /// <summary>
        /// Set once the location dialog has been shown, so this instance never shows it a second
        /// time.
        /// </summary>
        private bool _ShowedLocationPopup;

        // Bluetooth caches kept between scans, keyed by device address.
        public Dictionary<ulong, string> batteryLevel = new Dictionary<ulong, string>();
        public Dictionary<ulong, int> timeoutForBatteryLevel = new Dictionary<ulong, int>();
        public Dictionary<ulong, string> leAppearance = new Dictionary<ulong, string>();

        /// <summary>
        /// Subscribed in Initialize. The saved skin attribute is read on every event, so a theme
        /// chosen after startup is honoured.
        /// </summary>
        private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // The light/dark mode is a General preference; only Midnight follows it.
            if (e.Category == UserPreferenceCategory.General && GetUISkinConfigAttribute((int)UISkinConfigAttribute.UIColorMode) == (int)UIColorTheme.Midnight)
            {
                UIThemeAutoChanged?.Invoke();
            }
        }

        /// <summary>
        /// Must be called once after construction. The status handler is attached before
        /// CheckServiceStatus runs, so any status event that check raises is handled. Each further
        /// call attaches every handler again, and each event would then run its handler repeatedly.
        /// </summary>
        public void Initialize()
        {
            this.NetworkServiceStatusChanged += NSEvent_ServiceStatusChanged;
            base.CheckServiceStatus(true);
            kaps.KAPSEvent += Kaps_KAPSEvent;
            System.Windows.SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
            SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
            // At startup the event is raised only when high contrast is already on; the off state
            // produces no event here.
            _isHighContrast = System.Windows.SystemParameters.HighContrast;
            if (_isHighContrast)
                HighContrastChanged?.Invoke(this, _isHighContrast);
        }

        /// <summary>
        /// Handles three flags the same way. A recovery notification is added when a flag was set
        /// in SavedStatus and is clear in newflags, and a problem notification is added on every
        /// call where the flag is set, even if it was already set. For example, going from
        /// SERVICE_DISCONNECTED to none adds ServiceReconnected, and going from none to
        /// SERVICE_DISCONNECTED adds ServiceDisconnected.
        /// </summary>
        public void UpdateStatusFlags(StatusFlags newflags)
        {
            if(SavedStatus.HasFlag(StatusFlags.SERVICE_DISCONNECTED))
            {
                if(!(newflags.HasFlag(StatusFlags.SERVICE_DISCONNECTED)))
                {
                    AddNotification(new(NotificationType.ServiceReconnected));
                    // After a reconnect, the stored configuration is pushed back into the UI
                    // tables.
                    UpdateConfigValues();
                }
            }
            if(newflags.HasFlag(StatusFlags.SERVICE_DISCONNECTED))
            {
                AddNotification(new(NotificationType.ServiceDisconnected, KillerErrServiceDisconnected));
            }

            if (SavedStatus.HasFlag(StatusFlags.VPN_INHIBITED))
            {
                if (!(newflags.HasFlag(StatusFlags.VPN_INHIBITED)))
                {
                    AddNotification(new(NotificationType.VPN_REMOVED));
                }
            }
            if (newflags.HasFlag(StatusFlags.VPN_INHIBITED))
            {
                AddNotification(new(NotificationType.VPN_INSTALLED,ErrVPNInhibited));
            }

            if (SavedStatus.HasFlag(StatusFlags.NETWORK_DISCONNECTED))
            {
                if (!(newflags.HasFlag(StatusFlags.NETWORK_DISCONNECTED)))
                {
                    AddNotification(new(NotificationType.NETWORK_CONNECTED));
                }
            }
            if (newflags.HasFlag(StatusFlags.NETWORK_DISCONNECTED))
            {
                AddNotification(new(NotificationType.NETWORK_DISCONNECTED));
            }

            // This has to come last, because every check above compares the old set with the new
            // one.
            SavedStatus = newflags;
        }
        /// <summary>
        /// The first matching condition wins. With zero connected interfaces the result is
        /// NO_INTERFACES_CONNECTED even if BWC is also disabled. DYNAMICBW_DISABLED needs both
        /// dynamic testing to be off and a limit of -1. A null notification collection makes the
        /// null-conditional comparison false, so the result falls through to ALL_GOOD.
        /// </summary>
        public void UpdateStatusCheckMarks()
        {
            var checkmark = StatusCheckmarks.UNSET;
            if (this.numOfConnectedInterfaces() == 0)
                checkmark = StatusCheckmarks.NO_INTERFACES_CONNECTED;
            else if (!this.isBWCEnabled())
                checkmark = StatusCheckmarks.BWC_DISABLED;
            else if (!this.isDynamicBWTestingEnabled() && this.isBandwidthNotSetForAGateway())
                checkmark = StatusCheckmarks.DYNAMICBW_DISABLED;
            else if (Globals.NotificationTbl.NotificationCollection?.Count > 0)
                checkmark = StatusCheckmarks.HAVE_RECOMMENDATIONS;
            else
                checkmark = StatusCheckmarks.ALL_GOOD;
            Globals.NetStatusHelper.NetworkStatusCheckmarks = checkmark;
        }
        
        /// <summary>
        /// Returns true when either direction reports -1. For example, down 100000 with up -1 gives
        /// true, while any two non-negative limits give false.
        /// </summary>
        private bool isBandwidthNotSetForAGateway()
        {
            long down = 0;
            long up = 0;
            GetBWLimits(ref down, ref up);
            if (up == -1 || down == -1)
                return true;
            return false;
        }


        /// <summary>
        /// Ignores every other static property. The value is re-read instead of toggled, so
        /// repeated events cannot leave the cached flag inverted.
        /// </summary>
        private void SystemParameters_StaticPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HighContrast")
            {
                _isHighContrast = System.Windows.SystemParameters.HighContrast;
                StaticLogger.logger.SendVerbose("High Contrast Changed - " + _isHighContrast.ToString());
                HighContrastChanged?.Invoke(this, _isHighContrast);
            }
        }
        public bool isHighContrast()
        {
            return System.Windows.SystemParameters.HighContrast;
        }

        /// <summary>
        /// Runs on service connect. The state sent from here is always an off state: AUTO_OFF when
        /// the auto config key is true, otherwise MANUAL_OFF. GameFastInformation.IsAutoEnabled is
        /// updated as a side effect.
        /// </summary>
        private void SetGameFastStateFromUserConfigOnNSConnected()
        {
            var gbState = GroupBoostState.GROUPBOOSTSTATE_MANUAL_OFF;
            GameFastInformation.IsAutoEnabled = GetConfigAttributeBool(CONFIG_AUTOGAMEFASTENABLED, false);
            if (GameFastInformation.IsAutoEnabled)
            {
                gbState = GroupBoostState.GROUPBOOSTSTATE_AUTO_OFF;
                UpdateSettingsCustomized(false);
            }
            ServiceHelper.SetGroupBoostEnabledState(gbState);
        }

        /// <summary>
        /// Only a transition to connected does any work; a disconnect is just logged.
        /// </summary>
        private void NSEvent_ServiceStatusChanged(object sender, bool IsConnected)
        {
            if (IsConnected == true)
            {
                SetGameFastStateFromUserConfigOnNSConnected();
            }
            StaticLogger.logger.SendVerbose($"NetworkService Event - ServiceStatusChanged {IsConnected}");
        }

        /// <summary>
        /// Routes KAPS notifications through AddNotification so they are logged like the others.
        /// </summary>
        private void Kaps_KAPSEvent(object? sender, NotificationInfo ni)
        {
            AddNotification(ni);
        }
        /// <summary>
        /// Categories are sorted by ascending Priority before the table update. GroupPriorities
        /// then reads the updated CategoryCollection, so the two steps must stay in this order.
        /// </summary>
        public void UpdateCategoryList()
        {
            List<ICategoryInfo> catList = this.getCatList();
            CategoryTbl.UpdateTable(catList.OrderBy(o => o.Priority).ToList());
            PriorityTbl.GroupPriorities(CategoryTbl.CategoryCollection);
            PriorityTbl.IsBWCEnabled = this.isBWCEnabled();
        }
        public void UpdateApplicationList()
        {
            // The argument is the negation of the show-inactive setting, which is loaded by
            // UpdateConfigValues.
            List<IProcessDomainInfo> appList = this.getProcessList(!PriorityTbl.IsShowInactiveEnabled);
            ApplicationTbl.UpdateTable(appList);
            // The pinned ordering is rebuilt after the table refresh so it reflects the new list.
            ApplicationTbl.UpdateSortedPinnedApplications();
        }
        public void UpdateAccessPointList()
        {
            List<APInfo> APs = kaps.getAPs(true);
            APTable.UpdateTable(APs);
            APTable.IsAPSEnabled = this.getKAPSServiceEnabled();
        }
        /// <summary>
        /// All notifications in this class go through here, so each one is also written to the
        /// verbose log.
        /// </summary>
        public void AddNotification(NotificationInfo newni)
        {
            NotificationTbl.AddSingleToTable(newni);
            StaticLogger.logger.SendVerbose("new ni - " + newni.notificationStr + " type " + newni.type);
        }
        /// <summary>
        /// A blocked app is written with both limits set to 0, which overrides its own limits. The
        /// rule's category is always replaced with the user-defined string, whatever category was
        /// passed to the factory.
        /// </summary>
        public void UpdateAppInfo(ApplicationModel app)
        {
            IProcessDomainInfo info = ProcessDomainInfoFactory.CreateProcessDomainInfo(app.NameWithPath, app.Category, app.ServiceType);

            if (app.IsBlocked)
            {
                info.BandwidthLimitUp = 0;
                info.BandwidthLimitDown = 0;
            }
            else
            {
                info.BandwidthLimitDown = app.BandwidthLimitDown;
                info.BandwidthLimitUp = app.BandwidthLimitUp;
            }
            info.Pinned = app.Pinned;
            info.Priority = app.Priority;
            info.Category = ServiceHelper.STR_CATEGORY_USERDEFINED;
            this.UpdateRule(info);
        }

        /// <summary>
        /// Unlike UpdateAppInfo, the category stays as the factory created it from app.Category,
        /// and the blocked state is not applied; the limits are copied as they are.
        /// </summary>
        public void UpdateApp_PinnedOnly(ApplicationModel app)
        {
            IProcessDomainInfo info = ProcessDomainInfoFactory.CreateProcessDomainInfo(app.NameWithPath, app.Category, app.ServiceType);
            info.BandwidthLimitDown = app.BandwidthLimitDown;
            info.BandwidthLimitUp = app.BandwidthLimitUp;
            info.Pinned = app.Pinned;
            info.Priority = app.Priority;
            this.UpdateRule(info);
        }

        /// <summary>
        /// Only types in listOfOptimizationsWeShow are kept. An existing entry of the same Type has
        /// its three counters overwritten in place, and otherwise the incoming object itself is
        /// added. If two inputs share a Type, the first is added and the second then overwrites the
        /// first's counters.
        /// </summary>
        public void AddOptimization(List<OptimizationsModel> opt)
        {
            foreach (OptimizationsModel o in opt.Where(o => Globals.NotificationTbl.listOfOptimizationsWeShow.Contains(o.Type)))
            {
                OptimizationsModel? found = Globals.NotificationTbl.OptimizationCollection.FirstOrDefault(x => x.Type == o.Type);
                if (found != null)
                {
                    found.LastDay = o.LastDay;
                    found.LastWeek = o.LastWeek;
                    found.LastMonth = o.LastMonth;
                }
                else
                {
                    Globals.NotificationTbl.OptimizationCollection.Add(o);
                }
            }
        }
        /// <summary>
        /// The limits are copied as reported, including -1 when unset. The per-application line
        /// data is refreshed only when the application collection exists.
        /// </summary>
        public void UpdateTrafficInfo()
        {
            long down = 0;
            long up = 0;
            GetBWLimits(ref down, ref up);
            PriorityTbl.IsAutoBWEnabled = isDynamicBWTestingEnabled();
            TrafficInformation.MaxBandwidthDown = down;
            TrafficInformation.MaxBandwidthUp = up;
            if (ApplicationTbl.ApplicationsColl != null)
            {
        
                TrafficInformation.UpdateApplicationLineDataModel(ApplicationTbl.SortApplicationTable());
            }
        }
        /// <summary>
        /// Does nothing when the service handle is null. The paused service names are sent before
        /// the state. bManual wins over bAuto: (true, any) gives MANUAL_ON with customized false,
        /// (false, true) gives AUTO_OFF with customized true, and (false, false) gives MANUAL_OFF
        /// with customized true.
        /// </summary>
        public void SetEnableGameFast(bool bManual, bool bAuto)
        {
            if (ServiceHelper._killerService != null)
            {
                if (Globals.GameFastInformation.ServiceCollection != null)
                {
                    List<string> pausedServiceList = new List<string>();
                    foreach (GameFastServiceModel service in Globals.GameFastInformation.ServiceCollection.Where(x => x.IsPaused))
                    {
                        pausedServiceList.Add(service.ServiceName);
                    }
                    SetGameFastActions(pausedServiceList);

                }
                else
                {
                    StaticLogger.logger.SendWarn("Warning - SetEnableGameFast - Globals.GameFastInformation.ServiceCollection is null");
                }

                GroupBoostState state = GroupBoostState.GROUPBOOSTSTATE_MANUAL_OFF;
                if (bManual)
                {
                    state = GroupBoostState.GROUPBOOSTSTATE_MANUAL_ON;
                }else if (bAuto)
                {
                    state = GroupBoostState.GROUPBOOSTSTATE_AUTO_OFF;
                }


                base.SetGameFastState(state);
                if (!bManual)
                {
                    base.UpdateSettingsCustomized(true);
                }
                else
                {
                    base.UpdateSettingsCustomized(false);
                }
                
            }
        }
        /// <summary>
        /// Each name becomes an action with a disabled start type and a stopped state, and an empty
        /// list sends an empty action list. The service handle is used without a null check, so
        /// callers must ensure it is set. The result is only logged and is not returned.
        /// </summary>
        public void SetGameFastActions(List<string> listServiceNames)
        {
            List<IGroupBoostActionInfo> actionInfoList = new List<IGroupBoostActionInfo>();
            foreach (var serviceName in listServiceNames)
            {
                actionInfoList.Add(GroupBoostActionInfoFactory.CreateGroupBoostActionInfo(GAMEFAST_STR, serviceName, ServiceStart.SERVICESTART_DISABLED, ServiceState.SERVICESTATE_STOPPED, false));
            }
            bool bReturn = ServiceHelper._killerService.GroupBoostManager.SetBoostedGroupCategoryActionList(GAMEFAST_STR, actionInfoList);
            StaticLogger.logger.SendVerbose($"{(bReturn ? "" : "ERROR: ")}GameFast SetBoostedGroupCategoryActionList count == {actionInfoList.Count}, {bReturn}");
        }
        /// <summary>
        /// Does nothing without a service handle. The Win32 service list must load first; otherwise
        /// only an error is logged. Each GameFast action is matched to a system service by name,
        /// ignoring case under the current culture. The display name falls back to the service name
        /// when there is no match, and every entry is added with IsPaused true.
        /// </summary>
        public void InitGameFastServices()
        {
            if (ServiceHelper._killerService != null)
            {
                if (Globals.GameFastInformation.ServiceCollection == null)
                {
                    Globals.GameFastInformation.ServiceCollection = new();
                }
                var state = GetGameFastState();
                Globals.GameFastInformation.IsEnabled = (state == GroupBoostState.GROUPBOOSTSTATE_MANUAL_ON || state == GroupBoostState.GROUPBOOSTSTATE_AUTO_ON);
                List<IWin32ServiceInfo> sysServices;
                if (ServiceHelper._killerService.ServiceManager.GetWin32ServiceList(false, out sysServices))
                {
                    List<IGroupBoostActionInfo> actionInfoList = null;
                    // The action list starts as null and is filled by reference by the service
                    // call.
                    ServiceHelper._killerService.GroupBoostManager.GetBoostedGroupCategoryActionList(GAMEFAST_STR, ref actionInfoList);
                    foreach (IGroupBoostActionInfo actioninfo in actionInfoList)
                    {
                        IWin32ServiceInfo? sys = sysServices.FirstOrDefault(x => x.Name.ToString().Equals(actioninfo.ServiceName, StringComparison.CurrentCultureIgnoreCase));
                        string? dispname = sys?.DisplayName;
                        Globals.GameFastInformation.AddServiceToTable(new GameFastServiceModel()
                        {
                            ServiceName = actioninfo.ServiceName,
                            DisplayName = dispname == null ? actioninfo.ServiceName : dispname,
                            Category = actioninfo.Category,
                            Priority = actioninfo.Priority,
                            ServiceState = actioninfo.ServiceState,
                            Description = sys?.Description,
                            IsPaused = true
                        });
                    }
                }
                else
                {
                    StaticLogger.logger.SendError("InitGameFastServices - Error in GetWin32ServiceList");
                }
            }
        }
        
        /// <summary>
        /// Units are converted with integer division. For example, 16777216 KB of installed memory
        /// gives TotalMB 16384, and 3145728 saved bytes gives MBSaved 3, while a -1 result gives 0.
        /// Paused services are counted only while GameFast is on. Any exception, including one from
        /// Where on a null ServiceCollection, is logged at info level and the remaining fields keep
        /// their old values.
        /// </summary>
        public void GetGameFastUpdates()
        {
            try
            {
                if (ServiceHelper._killerService != null)
                {
                    long memSaved = -1;
                    Win32APIs.GetPhysicallyInstalledSystemMemory(out long paramPhysicalMemoryInKBytes);
                    Globals.GameFastInformation.TotalMB = paramPhysicalMemoryInKBytes / 1024;
                    var state = GetGameFastState();
                    Globals.GameFastInformation.IsEnabled = (state == GroupBoostState.GROUPBOOSTSTATE_MANUAL_ON || state == GroupBoostState.GROUPBOOSTSTATE_AUTO_ON);
                    memSaved = GetGameFastMemory();
                    Globals.GameFastInformation.MBSaved = memSaved / (1024 * 1024);
                    if (Globals.GameFastInformation.IsEnabled)
                        Globals.GameFastInformation.ServicesPaused = Globals.GameFastInformation.ServiceCollection.Where(x => x.IsPaused).ToList().Count;
                    else
                        Globals.GameFastInformation.ServicesPaused = 0;
                    StaticLogger.logger.SendVerbose($"GetGameFastUpdates IsEnabled {Globals.GameFastInformation.IsEnabled}, ServicesPaused {Globals.GameFastInformation.ServicesPaused}, MBSaved {Globals.GameFastInformation.MBSaved}");
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendInfo("Exception getting GameFastUpdates -> " + e.Message);
            }
        }
        /// <summary>
        /// The collection is cleared and refilled in service order on each call. The selected
        /// interface is set to the first entry only when nothing is selected yet, so an earlier
        /// selection is kept.
        /// </summary>
        public void GetInterfaceInfo()
        {       
            List<INetworkInterfaceInfo> ifaces = this.getInterfaceList();
            if(Globals.NetworkInterfaceTable.networkInterfaces == null)
            {
                Globals.NetworkInterfaceTable.networkInterfaces = new ObservableCollection<INetworkInterfaceInfoDetailed>();
            }
            Globals.NetworkInterfaceTable.networkInterfaces.Clear();
            foreach (INetworkInterfaceInfo imodel in ifaces)
            {
                var info = this.getInterfaceInfoDetailed(imodel.MACAddress);
                Globals.NetworkInterfaceTable.networkInterfaces.Add(info);
                if(Globals.NetworkInterfaceTable.selectedNetworkInterface == null)
                {
                    Globals.NetworkInterfaceTable.selectedNetworkInterface = info;
                }
            }
        }

        /// <summary>
        /// The config writes are chained with &amp;&amp;, so after the first failure the remaining
        /// writes are skipped. The service-data, VR, DoubleShot and customized resets below still
        /// run every time. Notifications go back to -1 rather than a boolean, and the overall
        /// result is only logged.
        /// </summary>
        public void ResetAllSettings()
        {
            StaticLogger.logger.SendVerbose("ResetAllSettings START");
            var bIsSuccess = SetConfigAttribute(CONFIG_HIDDENRECS,"");
            bIsSuccess = bIsSuccess && SetConfigAttribute(CONFIG_ONLYSHOWAUTHNET, false);
            bIsSuccess = bIsSuccess && SetConfigAttribute(CONFIG_SEENMULTIIFACES, false);
            bIsSuccess = bIsSuccess && SetConfigAttribute(CONFIG_ALLOWTOASTS, -1);
            bIsSuccess = bIsSuccess && SetConfigAttribute(CONFIG_HIDDENTOASTS, "");
            bIsSuccess = bIsSuccess && SetConfigAttribute(CONFIG_WIFIANALYZERAUTH, false);
            bIsSuccess = bIsSuccess && SetConfigAttribute(CONFIG_WIFIANALYZERBAND, 0);
            bIsSuccess = bIsSuccess && SetConfigAttribute(CONFIG_SHOWINACTIVEAPPS, false);
            bIsSuccess = bIsSuccess && SetConfigAttribute(CONFIG_AUTOGAMEFASTENABLED, false);
            bIsSuccess = bIsSuccess && SetConfigAttribute(CONFIG_VRMODEENABLED, false);
            bIsSuccess = bIsSuccess && SetUISkinConfigAttribute((int)UIColorTheme.Midnight);
            ResetServiceData();
            Globals.VRInformation.UserToggleVRMode(false);
            Globals.DoubleShotInformation.SetDoubleShotMode(MyMultiInterfaceMode.OFF);
            Globals.DoubleShotInformation.SetDoubleShotEnabled(false);
            UpdateSettingsCustomized(true);

            StaticLogger.logger.SendVerbose($"ResetAllSettings FINISHED result = {bIsSuccess}");
        }

        /// <summary>
        /// Checks run in this order and the first full mask match wins, so a value carrying both
        /// WIRED_2 and WIRED bits is named Ethernet2. A value matching none of the masks returns
        /// the empty string.
        /// </summary>
        public string GetFriendlyIfaceTypeName(NetworkInterfaceType_Type type)
        {
            string retval = "";
            if ((type & NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED_2) == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED_2)
            {
                retval = Ethernet2;
            }
            else if ((type & NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED) == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED)
            {
                retval = Ethernet;
            }
            else if ((type & NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_2) == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_2)
            {
                retval = Wireless2;
            }
            else if ((type & NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS) == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS)
            {
                retval = Wireless;
            }
            else if ((type & NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE) == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE)
            {
                retval = Cellular;
            }

            return retval;
        }
        /// <summary>
        /// IsMoreThanOneConnected needs at least two connected interfaces; exactly one gives false.
        /// Any exception, including one from GetDoubleShotMapping, is logged and leaves the partly
        /// updated state in place.
        /// </summary>
        public void GetDoubleShotInfo()
        {
            try
            {
                Globals.DoubleShotInformation.IsDoubleShotEnabled = this.isMultiInterfaceEnabled();
                Globals.DoubleShotInformation.Mode = this.getMultiInterfaceMode();
                Globals.DoubleShotInformation.IsMoreThanOneConnected = (numOfConnectedInterfaces() > 1);
                GetDoubleShotMapping();

            }
            catch(Exception e)
            {
                StaticLogger.logger.SendError("Exception getting DoubleShotInfo - " + e.Message);
            }
        }
        /// <summary>
        /// Rebuilds DblShotInterfaces as ordered columns. Connected interfaces come first in
        /// getInterfaceList order with width 100, followed by zero-width fillers up to
        /// MaxNumOfInterfacesForDoubleShot. Each saved priority is then linked to its column and
        /// the row's selection flags are set from the column index. Nothing changes without a
        /// service handle or while edits are pending.
        /// </summary>
        public void GetDoubleShotMapping()
        {
            if (ServiceHelper._killerService != null)
            {
                // manual mapping may have pending changes, in which case this should not run.
                if(Globals.DoubleShotInformation.AreChangesPending)
                {
                    Console.WriteLine("Changes are pending, not updating Doubleshot UI manual mapping");
                    return;
                }

                List<IMultiInterfacePriority> manual_mapping = this.getMultiInterfaceMapping();
                List<INetworkInterfaceInfo> iface_info = this.getInterfaceList();
                string categoryName = "";

                // Set prio names on the doubleshot priority model to the categories user sees
                if (Globals.DoubleShotInformation.DblShotPriorities.Count != NumOfPriorities)
                {
                    for (int i = 0; i < NumOfPriorities; i++)
                    {
                        categoryName = CategoryTbl.CategoryCollection.FirstOrDefault(x => x.Priority == i + 1)?.FriendlyName;
                        Globals.DoubleShotInformation.DblShotPriorities.Add(new DoubleShotPriorityModel()
                        {
                            Priority = i + 1,
                            CategoryName = categoryName
                        });
                    }
                }
                // Go through interface info to set up column data for doubleshot priority model
                if (iface_info.Count > 0)
                {
                    DoubleShotPriorityModel columnPriorityModel = null;
                    DoubleShotInterfaceModel interfaceDataModel = null;

                    int currHoriz = 0; // position of interface being worked on as we go along 'this' is the current 1-based position
                    int otherHoriz = 0; // position we are are currently in the collection, need to compare the two to tell us if we need to move the item rather than add it from scratch


                    foreach (var iinfo in iface_info.Where(x => x.Connected))
                    {
                        // MACs are compared case-insensitively. Filler columns have a null MacAddr
                        // and never match.
                        interfaceDataModel = Globals.DoubleShotInformation.DblShotInterfaces.FirstOrDefault(x => x.MacAddr != null && x.MacAddr.ToLowerInvariant().Equals(iinfo.MACAddress.ToLowerInvariant()));
                        if (interfaceDataModel == null)
                        {
                            // find the matching iface info
                            INetworkInterfaceInfo? correctiface = iface_info.FirstOrDefault(x => x.MACAddress == iinfo.MACAddress);
                            if (correctiface != null)
                            {
                                // A new column is appended at the end and then moved into place by
                                // the Move below.
                                interfaceDataModel = new DoubleShotInterfaceModel()
                                {
                                    horizIndex = currHoriz,
                                    MacAddr = iinfo.MACAddress,
                                    ColumnName = GetFriendlyIfaceTypeName(correctiface.NetworkInterfaceType.InterfaceType),
                                    interfaceInfo = iinfo,
                                    colWidth = 100
                                };
                                Globals.DoubleShotInformation.DblShotInterfaces.Add(interfaceDataModel);
                            } else
                            {
                                StaticLogger.logger.SendWarn($"no interfaces with matching mac for connected iface {iinfo.MACAddress} - skipping");
                                continue;
                            }
                        }
                        
                        // For a newly appended model this is the last index.
                        otherHoriz = Globals.DoubleShotInformation.DblShotInterfaces.IndexOf(interfaceDataModel);

                        // Sort into correct position
                        if (otherHoriz != currHoriz)
                        {
                            StaticLogger.logger.SendVerbose($"GetDoubleShotMapping: Moving interface {interfaceDataModel.interfaceInfo.NetworkInterfaceType.InterfaceType} from index {otherHoriz} to {currHoriz}");
                            Globals.DoubleShotInformation.DblShotInterfaces.Move(otherHoriz, currHoriz);
                        }
                        Globals.DoubleShotInformation.DblShotInterfaces.ElementAt(currHoriz).horizIndex = currHoriz;
                        currHoriz++;

                    }
                    // Make sure to fill remaining space with empty priority model columns with 0 width. We always display this number of columns, but they 
                    // may only have expanded size ones until the mode changes
                    for (; currHoriz < MaxNumOfInterfacesForDoubleShot; currHoriz++)
                    {
                        if(Globals.DoubleShotInformation.DblShotInterfaces.Count < MaxNumOfInterfacesForDoubleShot || Globals.DoubleShotInformation.DblShotInterfaces[currHoriz] == null || Globals.DoubleShotInformation.DblShotInterfaces[currHoriz].colWidth != 0)
                        {
                            interfaceDataModel = new DoubleShotInterfaceModel()
                            {
                                horizIndex = currHoriz,
                                colWidth = 0
                            };
                            // ensure we add them or replace them with empty if they were null, or didn't have the width.
                            if (Globals.DoubleShotInformation.DblShotInterfaces.Count <= currHoriz)
                            {
                                Globals.DoubleShotInformation.DblShotInterfaces.Add(interfaceDataModel);
                            }
                            else
                            {
                                Globals.DoubleShotInformation.DblShotInterfaces[currHoriz] = interfaceDataModel;
                            }
                            StaticLogger.logger.SendVerbose($"GetDoubleShotMapping: Added filler DoubleShotInterfaceModel at index {currHoriz}");
                        }
                        Globals.DoubleShotInformation.DblShotInterfaces[currHoriz].horizIndex = currHoriz;
                    }

                    // Trims the entries beyond the maximum from the end, where moves have pushed
                    // columns that are no longer shown.
                    while (Globals.DoubleShotInformation.DblShotInterfaces.Count > MaxNumOfInterfacesForDoubleShot)
                    {
                        Globals.DoubleShotInformation.DblShotInterfaces.RemoveAt(Globals.DoubleShotInformation.DblShotInterfaces.Count - 1);
                    }

                    // Set up doubleshot priorities columns accordingly.
                    foreach (var prio in manual_mapping)
                    {
                        // Only real columns can match, because fillers have no MacAddr.
                        interfaceDataModel = Globals.DoubleShotInformation.DblShotInterfaces.FirstOrDefault(x => x.MacAddr != null && x.MacAddr.ToLowerInvariant().Equals(prio.MACAddress.ToLowerInvariant()));
                        if (interfaceDataModel == null)
                        {
                            INetworkInterfaceInfo correctiface = iface_info.FirstOrDefault(x => x.MACAddress == prio.MACAddress);
                            if (correctiface != null)
                            {
                                // An interface that appears in the saved mapping but is not
                                // connected is added without colWidth, after the shown columns.
                                // Its horizIndex is that position, so none of the
                                // ifaceIndexNSelected flags below picks a shown column for it.
                                interfaceDataModel = new()
                                {
                                    horizIndex = Globals.DoubleShotInformation.DblShotInterfaces.Count,
                                    MacAddr = prio.MACAddress,
                                    ColumnName = GetFriendlyIfaceTypeName(correctiface.NetworkInterfaceType.InterfaceType)
                                };
                                Globals.DoubleShotInformation.DblShotInterfaces.Add(interfaceDataModel);
                            } else
                            {
                                // That priority is skipped, and its row keeps whatever interface
                                // model it had before.
                                StaticLogger.logger.SendError($"no interfaces with matching mac for prio {prio.PriorityNumber}");
                                continue;
                            }
                        }
                        columnPriorityModel = Globals.DoubleShotInformation.DblShotPriorities.FirstOrDefault(x => x.Priority == prio.PriorityNumber);
                        if (columnPriorityModel != null)
                        {
                            // always set as true or false even if was already true, in case someone clicked away while it was loading.
                            columnPriorityModel.InterfaceModel = interfaceDataModel;
                            // At most one flag is true. A horizIndex of 4 or more, such as a saved
                            // but disconnected interface appended above, leaves all four false.
                            columnPriorityModel.ifaceIndex0Selected = (interfaceDataModel.horizIndex == 0);
                            columnPriorityModel.ifaceIndex1Selected = (interfaceDataModel.horizIndex == 1);
                            columnPriorityModel.ifaceIndex2Selected = (interfaceDataModel.horizIndex == 2);
                            columnPriorityModel.ifaceIndex3Selected = (interfaceDataModel.horizIndex == 3);
                        }
                        else
                        {
                            // A new row is created when the saved mapping has a priority number
                            // that no existing row holds; its selection flags are not set here.
                            columnPriorityModel = new()
                            {
                                Priority = prio.PriorityNumber,
                                CategoryName = CategoryTbl.CategoryCollection.FirstOrDefault(x => x.Priority == prio.PriorityNumber)?.FriendlyName,
                                InterfaceModel = interfaceDataModel
                            };
                            Globals.DoubleShotInformation.DblShotPriorities.Add(columnPriorityModel);
                        }
                        

                    }
                }

            }
        }
        /// <summary>
        /// Builds one entry per priority row from its interface model's interfaceInfo. A row whose
        /// model has no interfaceInfo makes the dereference throw. The exception is caught and
        /// logged, so setMultiInterfaceMapping is not reached and nothing is sent.
        /// AreChangesPending is cleared either way, which lets GetDoubleShotMapping refresh the
        /// columns again.
        /// </summary>
        internal void ApplyCurrentDblShotPriorities()
        {
            try
            {
                StaticLogger.logger.SendVerbose("ApplyCurrentDblShotPriorities: ApplyCurrentDblShotPriorities start");
                List<IMultiInterfacePriority> prioList = new List<IMultiInterfacePriority>();
                foreach (DoubleShotPriorityModel prio in Globals.DoubleShotInformation.DblShotPriorities)
                {
                    prioList.Add(this.CreateMultiInterfacePriority(prio.Priority, prio.InterfaceModel.interfaceInfo.NetworkInterfaceType.InterfaceType, prio.InterfaceModel.MacAddr));
                    StaticLogger.logger.SendVerbose($"ApplyCurrentDblShotPriorities: " +
                        $"setting up interfaceprio prio {prio.Priority}" +
                        $"{prio.InterfaceModel.interfaceInfo.NetworkInterfaceType.InterfaceType}");
                }
                this.setMultiInterfaceMapping(prioList);
                StaticLogger.logger.SendVerbose($"ApplyCurrentDblShotPriorities: sent prio list count {prioList.Count}");
            }
            catch (Exception e)
            {

                StaticLogger.logger.SendError("Exception in ApplyCurrentDblShotPriorities - " + e.Message);

            }
            Globals.DoubleShotInformation.AreChangesPending = false;
            StaticLogger.logger.SendVerbose("ApplyCurrentDblShotPriorities: ApplyCurrentDblShotPriorities end");
        }
        /// <summary>
        /// Called after a service reconnect. It reloads the analyzer, inactive-apps and
        /// auto-GameFast settings, casts the stored band integer to BandID, pushes the BWC state to
        /// the light effect, and raises HighContrastChanged with the live value.
        /// </summary>
        public void UpdateConfigValues()
        {
            StaticLogger.logger.SendVerbose("UpdateConfigValues");
            APTable.IsWifiAnalyzer_AuthOnlyEnabled = GetConfigAttributeBool(CONFIG_WIFIANALYZERAUTH);
            int bandValue = 0;
            APTable.WifiAnalyzerBandConfig = (BandID)GetConfigAttributeInt(CONFIG_WIFIANALYZERBAND, 0, ref bandValue);
            PriorityTbl.IsShowInactiveEnabled = GetConfigAttributeBool(CONFIG_SHOWINACTIVEAPPS);
            Globals.GameFastInformation.IsAutoEnabled = GetConfigAttributeBool(CONFIG_AUTOGAMEFASTENABLED);
            UpdateAlririoLightEffectPrioritization(isBWCEnabled());
            HighContrastChanged?.Invoke(this, isHighContrast());
        }
        public void connectAlways()
        {
            // Turns passive mode off on the KAPS helper.
            kaps.setPassiveMode(false);
        }
        public void connectOnce(string BSSID)
        {
            // Delegates to the access-point table for the given BSSID.
            APTable.ConnectToBSSID(BSSID);
        }
        /// <summary>
        /// Static, so every KUIHelper instance shares one light-effect object, created when the
        /// type is initialized.
        /// </summary>
        private static IAlririoLightEffect _IAlririoLightEffect = new AlririoLightEffect();
        public void InitializeAlririoLightEffect(UIUtils.UI_BOOT_STATE BootState)
        {
            _IAlririoLightEffect?.Initialize(this, BootState);
        }
        /// <summary>
        /// Returns whatever thread the base stop routine gives back for this shared effect.
        /// </summary>
        public Thread? StopAlririoLightEffect()
        {
            return base.StopAlririoLightEffect(_IAlririoLightEffect);
        }
        /// <summary>
        /// Calls a static method on the effect class rather than the shared instance;
        /// UpdateConfigValues calls it with the BWC state.
        /// </summary>
        public void UpdateAlririoLightEffectPrioritization(bool bPrioritizationToggle)
        {
            AlririoLightEffect.PrioritizationEnabled(bPrioritizationToggle);
        }
        public void UpdateAlririoLightEffectBootState(UIUtils.UI_BOOT_STATE BootState)
        {
            AlririoLightEffect.UpdateBootState(BootState);
        }
        /// <summary>
        /// Shows a modal dialog owned by the WPF main window, so it must run on the UI thread. The
        /// flag is set only after a dialog has actually been shown, so when no popup is needed the
        /// check repeats on the next call. Button 0 stores the dismissed value false, button 1
        /// stores true, and any other index stores nothing. Exceptions are logged as warnings.
        /// </summary>
        public void CheckForPopupsNeeded()
        {
            try
            {
                if (_ShowedLocationPopup == false)
                {
                    string message;
                    if (NeedLocationPopUp(out message))
                    {
                        StaticLogger.logger.SendInfo("NeedLocationPopUp - " + message);
                        Killer.MVVM.Views.PopUpWindow ppw = new Killer.MVVM.Views.PopUpWindow(message, System.Windows.Application.Current.MainWindow, new List<string>() { KStringDB.KStringDB.AskLater, KStringDB.KStringDB.Dismiss });
                        ppw.ShowDialog();
                        _ShowedLocationPopup = true;

                        if (ppw.btnPressedIndex == 0)
                        {
                            // Ask Me Later
                            ServiceHelper.SetConfigAttribute("OS24H2LocPopup_Dismissed", false);
                        }

                        if (ppw.btnPressedIndex == 1)
                        {
                            // Don't Ask Me Again
                            ServiceHelper.SetConfigAttribute("OS24H2LocPopup_Dismissed", true);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                StaticLogger.logger.SendWarn("Exception in CheckForPopupsNeeded: " + e.Message);

            }
        }
        /// <summary>
        /// A non-zero test registry value forces the popup. Otherwise, the popup applies only
        /// outside the quiet period, when the LTPS status is false, and when location is off or
        /// disabled by group policy; the location-off message wins when both hold. When it applies
        /// and has not been dismissed, a notification is added, the DoubleShot error is set and the
        /// result is true. A dismissal instead adds the hide-bell notification and clears the
        /// error. When it does not apply, the result is false and message stays null.
        /// </summary>
        public bool NeedLocationPopUp(out string message)
        {
            message = null;
            String ds = "";
            bool needtopopup = false;
            bool forceshow = false;

            var testForceLocationPopup = RegistryHelper.GetRegKeyValue<int>("SYSTEM\\CurrentControlSet\\Services\\Killer Network Service\\Parameters", "TEST_ForceLocationPopup", 0);
            if (testForceLocationPopup != 0)
            {
                forceshow = true;
                message = KStringDB.KStringDB.OS24H2LocationPopUp;
                ds = KStringDB.KStringDB.OS24H2LocationDS;
            }

            if (forceshow || (!kaps.isQuietPeriod() && !kaps.GetLTPSStatus() && (kaps.getIs24H2_And_LocationOff() || kaps.getIs24H2_And_LocationServicesGPODisabled())))
            {
                if (kaps.getIs24H2_And_LocationOff())
                {
                    message = KStringDB.KStringDB.OS24H2LocationPopUp;
                    ds = KStringDB.KStringDB.OS24H2LocationDS;
                }
                else
                    if (kaps.getIs24H2_And_LocationServicesGPODisabled())
                {
                    message = KStringDB.KStringDB.OS24H2LocationPopUpOutsideOrg;
                    ds = KStringDB.KStringDB.OS24H2LocationDSOutsideOrg;

                }

                if (forceshow || !ServiceHelper.GetConfigAttributeBool("OS24H2LocPopup_Dismissed", false))
                {
                    needtopopup = true;
                    AddNotification(new NotificationInfo(NotificationType.OS24H2_LOCATION_OFF, message));
                    Globals.DoubleShotInformation.ErrorMsg = ds;
                    Globals.DoubleShotInformation.Is24H2LocationOff = true;
                }
                else
                {
                    // remove the notification bell if the user clicked don't ask me again
                    AddNotification(new NotificationInfo(NotificationType.OS24H2_LOCATION_OFF_HIDE_BELL));
                    Globals.DoubleShotInformation.ErrorMsg = "";
                    Globals.DoubleShotInformation.Is24H2LocationOff = false;
                }
            }
            return needtopopup;
        }
        /// <summary>
        /// A thin async wrapper over the base method, awaited directly.
        /// </summary>
        public async Task<string> GetBluetoothLEAppearanceAsync(BluetoothLEDevice bluetoothLeDevice)
        {
            return await GetBTLeAppearance(bluetoothLeDevice);
        }

        /// <summary>
        /// Passes the address through unchanged to the base battery-level lookup.
        /// </summary>
        public async Task<string> GetBluetoothBatteryLevelAsync(BluetoothLEDevice bluetoothLeDevice, UInt64 Address)
        {
            return await GetBTBatteryLevel(bluetoothLeDevice, Address);
        }

        /// <summary>
        /// Does no setup; Initialize must be called separately to attach the event handlers.
        /// </summary>
        public KUIHelper()
        {
        }

    }
    
}
