/*
 * Central static holder for app-wide singletons: the main helper, the update thread, the data
 * tables, the info and helper objects, and the tray icon with its menu. It also provides lookups
 * that map status checkmarks to text and background brushes and map service event ids to
 * notification types. The static constructor creates every object except mainViewModel, which it
 * leaves null. StatusCheckmarksToBackground reads Application.Current.Resources during type
 * initialization. The first use of Globals therefore needs a running WPF Application that defines
 * those keys; otherwise initialization fails with TypeInitializationException. Two helpers round
 * it out: a bits-to-megabits converter and an in-place Sort extension for observable collections.
 */
using Killer.MVVM.ViewModels;
using KillerService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using UIUtils;
using Application = System.Windows.Application;
using ContextMenu = System.Windows.Forms.ContextMenuStrip;
using LinearGradientBrush = System.Windows.Media.LinearGradientBrush;
using NotifyIcon = System.Windows.Forms.NotifyIcon;

namespace Killer.DataAccess
{
    /// <summary>
    /// Summary description for Globals.
    /// </summary>
    public static partial class Globals
    {
        /// <summary>
        /// Each value is a distinct bit, so states combine with |. For example,
        /// SERVICE_DISCONNECTED | NETWORK_DISCONNECTED is 0x0005, and NONE means no bit is set.
        /// </summary>
        [Flags]
        public enum StatusFlags
        {
            NONE = 0,
            SERVICE_DISCONNECTED = 0x0001,
            BWC_DISABLED = 0x0002,
            NETWORK_DISCONNECTED = 0x0004,
            KAPS_DISCONNECTED = 0x0008,
            WIFI_DISABLED = 0x0010,
            VPN_INHIBITED = 0x0020,
            WIFI_MISSING = 0x0040,
            INVALID_PLATFORM = 0x0080
        }

        /// <summary>
        /// A single-valued status, not flags. Every member has an entry in both dictionaries below.
        /// </summary>
        public enum StatusCheckmarks
        {
            UNSET,
            NO_INTERFACES_CONNECTED,
            BWC_DISABLED,
            DYNAMICBW_DISABLED,
            HAVE_RECOMMENDATIONS,
            ALL_GOOD
        }

        /// <summary>
        /// UNSET shows an empty string.
        /// </summary>
        public static Dictionary<StatusCheckmarks, string> StatusCheckmarksToString = new Dictionary<StatusCheckmarks, string>
        {
            {StatusCheckmarks.UNSET, ""},
            {StatusCheckmarks.NO_INTERFACES_CONNECTED, KStringDB.KStringDB.StatusNoAdapter},
            {StatusCheckmarks.BWC_DISABLED, KStringDB.KStringDB.StatusBWCDisabled},
            {StatusCheckmarks.DYNAMICBW_DISABLED, KStringDB.KStringDB.StatusBWNotSet},
            {StatusCheckmarks.HAVE_RECOMMENDATIONS, KStringDB.KStringDB.StatusRecommendedActions},
            {StatusCheckmarks.ALL_GOOD, KStringDB.KStringDB.StatusAllGood}
        };

        /// <summary>
        /// UNSET shares the Good background with ALL_GOOD, NO_INTERFACES_CONNECTED alone gets Poor,
        /// and the other three get Fair. The direct casts throw InvalidCastException if a resource
        /// is not a LinearGradientBrush.
        /// </summary>
        public static Dictionary<StatusCheckmarks, LinearGradientBrush> StatusCheckmarksToBackground = new Dictionary<StatusCheckmarks, LinearGradientBrush>
        {
            { StatusCheckmarks.UNSET,                   (LinearGradientBrush)Application.Current.Resources["StatusCardBackgroundGood"] },
            { StatusCheckmarks.NO_INTERFACES_CONNECTED, (LinearGradientBrush)Application.Current.Resources["StatusCardBackgroundPoor"] },
            { StatusCheckmarks.BWC_DISABLED,            (LinearGradientBrush)Application.Current.Resources["StatusCardBackgroundFair"] },
            { StatusCheckmarks.DYNAMICBW_DISABLED,      (LinearGradientBrush)Application.Current.Resources["StatusCardBackgroundFair"] },
            { StatusCheckmarks.HAVE_RECOMMENDATIONS,    (LinearGradientBrush)Application.Current.Resources["StatusCardBackgroundFair"] },
            { StatusCheckmarks.ALL_GOOD,                (LinearGradientBrush)Application.Current.Resources["StatusCardBackgroundGood"] }
        };

        /// <summary>
        /// Keyed by the event id cast to int, so raw ids can be looked up. Only these three events
        /// have a mapping.
        /// </summary>
        public static Dictionary<int, NotificationType> DictIntelEventToNotifType = new Dictionary<int, NotificationType>
        {
            { (int)ServiceHelper.IntelEventID.NEW_PROCESS,          NotificationType.LearnedNewApp}, 
            { (int)ServiceHelper.IntelEventID.LOW_BATTERY_POWER,    NotificationType.LowBatteryMode},
            { (int)ServiceHelper.IntelEventID.BIG_DATAUSAGE,        NotificationType.ExcessData}
            
        };
        
        public static KUIHelper MainHelper;
        public static UpdateThread updateThread;

        public static AccessPointTable APTable;
        /// <summary>
        /// These are two independent instances with separate collections.
        /// </summary>
        public static ApplicationTable ApplicationTbl;
        public static ApplicationTable AnotherTbl;
        public static CategoryTable CategoryTbl;
        public static PriorityTable PriorityTbl;

        public static NotificationTable NotificationTbl;

        public static TrafficInfo TrafficInformation;
        public static AnalyticsHelper Analytics;
        public static GameFastInfo GameFastInformation;
        public static DoubleShotInfo DoubleShotInformation;
        public static NetworkInterfaceControlTable NetworkInterfaceTable;
        public static StatisticsHelper StatisticsInfo;
        public static BluetoothHelper BluetoothInfo;
        public static NetworkStatusHelper NetStatusHelper;

        public static ISOHelper ISOHelper;

        public static MainViewModel mainViewModel;

        public static VRInfo VRInformation;

        public static bool AllSettingsVisible;

        public static NotifyIcon TrayIcon;
        public static ContextMenu TrayContext;

        /// <summary>
        /// Runs once, after the field initializers above, on the first use of Globals.
        /// </summary>
        static Globals()
        {
            MainHelper = new KUIHelper();
            updateThread = new UpdateThread();

            APTable = new AccessPointTable();
            ApplicationTbl = new ApplicationTable();
            AnotherTbl = new ApplicationTable();
            CategoryTbl = new CategoryTable();
            PriorityTbl = new PriorityTable();
            NotificationTbl = new NotificationTable();

            TrafficInformation = new TrafficInfo();
            Analytics = new AnalyticsHelper();
            GameFastInformation = new GameFastInfo();
            DoubleShotInformation = new DoubleShotInfo();
            NetworkInterfaceTable = new NetworkInterfaceControlTable();
            StatisticsInfo = new StatisticsHelper();
            BluetoothInfo = new BluetoothHelper();
            NetStatusHelper = new NetworkStatusHelper();

            ISOHelper = new ISOHelper();

            mainViewModel = null;

            VRInformation = new VRInfo();

            AllSettingsVisible = false;

            TrayIcon = new NotifyIcon();
            TrayContext = new ContextMenu();
        }

        /// <summary>
        /// Divides by 1,000,000, not 1,048,576, in floating point. For example, 2,500,000 bits
        /// becomes 2.5.
        /// </summary>
        public static double Get_Mb_From_b(long bits) => bits / 1000000.0;

        /// <summary>
        /// Sorts in place with Move so bound views see moves. For example, [3,1,2] gives [1,2,3]:
        /// i=0 moves 1 from index 1 to get [1,3,2], then i=1 moves 2 from index 2 to get [1,2,3],
        /// and i=2 is a no-op.
        /// </summary>
        public static void Sort<T>(this System.Collections.ObjectModel.ObservableCollection<T> collection) where T : System.IComparable
        {
            var sortableList = collection.OrderBy(x => x).ToList();
            for (int i = 0; i < sortableList.Count(); i++)
                collection.Move(collection.IndexOf(sortableList[i]), i);
        }


    }
}
