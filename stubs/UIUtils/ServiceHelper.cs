// Stand-in for UIUtils.ServiceHelper of the outside UIUtils assembly: the static config store
// (kept in a JSON file under the user's local application data), the category tables, the
// front end of the network service client (_killerService) and the mobile hotspot.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using KillerNetworkServiceLib;
using KillerService;
using KillerServiceIPCv2;
using Newtonsoft.Json;

namespace UIUtils
{
    public class ServiceHelper
    {
        /// <summary>
        /// Categories of the network service. Each distinct value is an index into categoryStrs.
        /// Names that are not keys of one dictionary together are aliases of one category:
        /// Gaming/Multimedia lead the group that Creator joins, Streaming/UpdatesAndDownloads lead
        /// the group that CloudAndCollab/AI joins, and every name for "not a category the
        /// program shows" is MISC.
        /// </summary>
        public enum CategoryID
        {
            Overclocking = 0,
            Gaming = Overclocking,
            Multimedia = Overclocking,
            Stability = 1,
            Creator = Stability,
            Streaming = 2,
            UpdatesAndDownloads = Streaming,
            VoiceandVideo = 3,
            CloudAndCollab = VoiceandVideo,
            AI = VoiceandVideo,
            UserDefined = 4,
            Downloads = UserDefined,
            Download = 5,
            Browsing = Download,
            VoiceandVideo2 = 6,
            RealTime = VoiceandVideo2,
            Portability = 7,
            Productivity = 8,
            Security = 9,
            MISC = 10,
            OTHER = MISC,
            Other = MISC,
            Unknown = MISC,
            Unclassified = MISC
        }

        public enum MyMultiInterfaceMode
        {
            OFF = 0,
            Auto = 1,
            MyMultiInterfaceModeAuto = Auto,
            mimAuto = Auto,
            Manual = 2,
            MyMultiInterfaceModeManual = Manual,
            Max = 3,
            MyMultiInterfaceModeMax = Max,
            mimFixed2 = Max
        }

        public enum IntelEventID
        {
            NEW_PROCESS = 1,
            LOW_BATTERY_POWER = 2,
            BIG_DATAUSAGE = 3
        }

        public enum UISkinConfigAttribute
        {
            UIColorMode = 2
        }

        /// <summary>
        /// Values match SharedUIHelper.UIColorTheme.
        /// </summary>
        public enum UIColorMode
        {
            SystemDefault = 3
        }

        public const string STR_CATEGORY_CREATOR = "Creator";
        public const string STR_CATEGORY_AI = "AI";
        public const string STR_CATEGORY_USERDEFINED = "UserDefined";

        /// <summary>
        /// Service string of each category, indexed by (int)CategoryID.
        /// </summary>
        public static List<string> categoryStrs = new List<string>()
        {
            "Gaming",
            STR_CATEGORY_CREATOR,
            "Streaming",
            STR_CATEGORY_AI,
            STR_CATEGORY_USERDEFINED,
            "Browsing",
            "RealTime",
            "Portability",
            "Productivity",
            "Security",
            "Other"
        };

        public static Dictionary<CategoryID, string> DictCatIDToServiceString = categoryStrs.Select((s, i) => new KeyValuePair<CategoryID, string>((CategoryID)i, s)).ToDictionary(kv => kv.Key, kv => kv.Value);

        public static Dictionary<string, CategoryID> DictServiceStrToCatID = DictCatIDToServiceString.ToDictionary(kv => kv.Value, kv => kv.Key);

        /// <summary>
        /// Client of the network service; null until CallProcess has started the service.
        /// </summary>
        public static KillerServiceClient _killerService = null;

        public static MobileHotspot VRModeMobileHotspot = new MobileHotspot();

        protected static bool _serviceRunning = false;
        protected static bool _bwcEnabled = true;
        protected static GroupBoostState _groupBoostState = GroupBoostState.GROUPBOOSTSTATE_MANUAL_OFF;

        private const int UISKIN_DEFAULT = (int)SharedUIHelper.UIColorTheme.Midnight;
        private static readonly object _configLock = new object();
        private static Dictionary<string, string> _config;
        private static readonly string _configFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Killer", "UIConfig.json");

        #region config store

        private static Dictionary<string, string> Config
        {
            get
            {
                if (_config == null)
                {
                    try
                    {
                        if (File.Exists(_configFile))
                        {
                            _config = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_configFile));
                        }
                    }
                    catch (Exception e)
                    {
                        StaticLogger.logger.SendWarn("ServiceHelper - cannot read config file: " + e.Message);
                    }
                    if (_config == null)
                    {
                        _config = new Dictionary<string, string>();
                    }
                }
                return _config;
            }
        }

        private static bool SetConfigValue(string key, string value)
        {
            lock (_configLock)
            {
                Config[key] = value;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_configFile));
                    File.WriteAllText(_configFile, JsonConvert.SerializeObject(Config, Formatting.Indented));
                    return true;
                }
                catch (Exception e)
                {
                    StaticLogger.logger.SendError("ServiceHelper - cannot write config file: " + e.Message);
                    return false;
                }
            }
        }

        private static bool TryGetConfigValue(string key, out string value)
        {
            lock (_configLock)
            {
                return Config.TryGetValue(key, out value);
            }
        }

        public static bool SetConfigAttribute(string key, string value)
        {
            return SetConfigValue(key, value ?? "");
        }

        public static bool SetConfigAttribute(string key, bool value)
        {
            return SetConfigValue(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static bool SetConfigAttribute(string key, int value)
        {
            return SetConfigValue(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static bool SetConfigAttribute(string key, double value)
        {
            return SetConfigValue(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static bool SetConfigAttribute(string key, decimal value)
        {
            return SetConfigValue(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetConfigAttributeString(string key, string defaultValue)
        {
            return TryGetConfigValue(key, out string value) ? value : defaultValue;
        }

        public static bool GetConfigAttributeBool(string key, bool defaultValue = false)
        {
            return TryGetConfigValue(key, out string value) && bool.TryParse(value, out bool result) ? result : defaultValue;
        }

        /// <summary>
        /// Returns the stored value, or defaultValue when there is none; val gets the same.
        /// </summary>
        public static int GetConfigAttributeInt(string key, int defaultValue, ref int val)
        {
            val = TryGetConfigValue(key, out string value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;
            return val;
        }

        /// <summary>
        /// The only skin attribute is UISkinConfigAttribute.UIColorMode; Midnight (2) when unset,
        /// as after a reset.
        /// </summary>
        public int GetUISkinConfigAttribute(int attribute)
        {
            int val = 0;
            return GetConfigAttributeInt("UISkinConfigAttribute" + attribute.ToString(CultureInfo.InvariantCulture), UISKIN_DEFAULT, ref val);
        }

        public bool SetUISkinConfigAttribute(int value)
        {
            return SetConfigAttribute("UISkinConfigAttribute" + ((int)UISkinConfigAttribute.UIColorMode).ToString(CultureInfo.InvariantCulture), value);
        }

        /// <summary>
        /// 1 when AP toasts are allowed (config AllowAPNotifications, -1 when unset).
        /// </summary>
        public static int isToastEnabled()
        {
            int val = 0;
            return GetConfigAttributeInt("AllowAPNotifications", -1, ref val);
        }

        #endregion

        #region service

        /// <summary>
        /// Starts the stand-in network service. 0 means it runs.
        /// </summary>
        public int CallProcess()
        {
            if (_killerService == null)
            {
                _killerService = new KillerServiceClient();
            }
            _serviceRunning = true;
            StaticLogger.logger.SendInfo("ServiceHelper - service started");
            return 0;
        }

        public static void SetGroupBoostEnabledState(GroupBoostState state)
        {
            _groupBoostState = state;
        }

        public bool toggleBWC(bool enable, ref bool resetUsedDefault)
        {
            _bwcEnabled = enable;
            resetUsedDefault = false;
            return true;
        }

        #endregion

        #region conversions

        /// <summary>
        /// Bits to megabytes (1,000,000 bytes).
        /// </summary>
        public static long LongBitsToMegaBytes(long bits)
        {
            return bits / 8 / 1000000;
        }

        /// <summary>
        /// Scales a score to 0-100 against the best score seen. Benchmark (driver) scores are
        /// already on that scale and are only clamped.
        /// </summary>
        public static double NormalizeScore(double currentScore, double maxScore, bool isBenchmark)
        {
            double score;
            if (isBenchmark)
            {
                score = currentScore;
            }
            else if (maxScore > 0)
            {
                score = currentScore / maxScore * 100.0;
            }
            else
            {
                score = 0;
            }
            return Math.Round(Math.Clamp(score, 0, 100));
        }

        #endregion
    }
}
