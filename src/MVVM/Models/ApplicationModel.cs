using System;
using Killer.Core;
using KillerService;

namespace Killer.MVVM.Models
{
    /// <summary>
    /// One application's row: its rule (pin, priority, limits) and its traffic since the previous
    /// update.
    /// </summary>
    public class ApplicationModel : ObservableObject
    {
        private string _category;
        private string _categoryIconBrushName;
        private bool _pinned;
        private int _priority;
        private int _bandwidthLimitUp;
        private int _bandwidthLimitDown;
        private double _bandwidthDiffUp;
        private double _bandwidthDiffDown;
        private string _interfaceFriendlyName;
        private string _interfaceIconBrushName;
        private long _bandwidthTotalUp;
        private long _bandwidthTotalDown;

        public string Name { get; set; }
        public string NameWithPath { get; set; }
        public string Description { get; set; }
        public DateTime TimeFirstConnected { get; set; }
        public ProcessDomainType ServiceType { get; set; }
        public int TicksSinceUpdate { get; set; }

        public string Category { get => _category; set => SetProperty(ref _category, value); }
        public string CategoryIconBrushName { get => _categoryIconBrushName; set => SetProperty(ref _categoryIconBrushName, value); }
        public bool Pinned { get => _pinned; set => SetProperty(ref _pinned, value); }
        public int Priority { get => _priority; set => SetProperty(ref _priority, value); }

        /// <summary>
        /// Limits in percent: 100 is unlimited, 0 blocks that direction.
        /// </summary>
        public int BandwidthLimitUp
        {
            get => _bandwidthLimitUp;
            set { SetProperty(ref _bandwidthLimitUp, value); OnPropertyChanged(nameof(IsBlocked)); }
        }
        public int BandwidthLimitDown
        {
            get => _bandwidthLimitDown;
            set { SetProperty(ref _bandwidthLimitDown, value); OnPropertyChanged(nameof(IsBlocked)); }
        }

        /// <summary>
        /// An application is blocked when both its limits are 0.
        /// </summary>
        public bool IsBlocked => BandwidthLimitUp == 0 && BandwidthLimitDown == 0;

        /// <summary>
        /// Set when the user changed the rule and the service has not reported it back yet; while
        /// set, the service's older rule does not overwrite the user's.
        /// </summary>
        public bool IsUpdatePending { get; set; }
        public DateTime UpdatesPendingSince { get; set; }

        /// <summary>
        /// When the running totals were last read; MinValue until the first update.
        /// </summary>
        public DateTime TimeStampLastUpdateUp { get; set; }
        public DateTime TimeStampLastUpdateDown { get; set; }

        /// <summary>
        /// Traffic since the previous update, in megabits.
        /// </summary>
        public double BandwidthDiffUp { get => _bandwidthDiffUp; set => SetProperty(ref _bandwidthDiffUp, value); }
        public double BandwidthDiffDown { get => _bandwidthDiffDown; set => SetProperty(ref _bandwidthDiffDown, value); }

        public string InterfaceFriendlyName { get => _interfaceFriendlyName; set => SetProperty(ref _interfaceFriendlyName, value); }
        public string InterfaceIconBrushName { get => _interfaceIconBrushName; set => SetProperty(ref _interfaceIconBrushName, value); }

        /// <summary>
        /// Takes the service's running totals (bits) and rule for this application. The first
        /// update only records the totals, so its traffic is 0; a total lower than the previous
        /// one means the service restarted its count, which also gives 0.
        /// </summary>
        public void updateStats(string nameWithPath, string category, long bandwidthUp, long bandwidthDown,
            int bandwidthLimitUp, int bandwidthLimitDown, bool pinned, int priority,
            string interfaceFriendlyName, string interfaceIconBrushName)
        {
            DateTime now = DateTime.UtcNow;
            BandwidthDiffUp = GetDiffMb(TimeStampLastUpdateUp, _bandwidthTotalUp, bandwidthUp);
            BandwidthDiffDown = GetDiffMb(TimeStampLastUpdateDown, _bandwidthTotalDown, bandwidthDown);
            _bandwidthTotalUp = bandwidthUp;
            _bandwidthTotalDown = bandwidthDown;
            TimeStampLastUpdateUp = now;
            TimeStampLastUpdateDown = now;

            NameWithPath = nameWithPath;
            Category = category;
            InterfaceFriendlyName = interfaceFriendlyName;
            InterfaceIconBrushName = interfaceIconBrushName;

            // A pending change ends once the service reports the rule the user set.
            if (IsUpdatePending && Pinned == pinned && Priority == priority
                && BandwidthLimitUp == bandwidthLimitUp && BandwidthLimitDown == bandwidthLimitDown)
            {
                IsUpdatePending = false;
            }
            if (!IsUpdatePending)
            {
                Pinned = pinned;
                Priority = priority;
                BandwidthLimitUp = bandwidthLimitUp;
                BandwidthLimitDown = bandwidthLimitDown;
            }
        }

        private static double GetDiffMb(DateTime lastUpdate, long lastTotal, long total)
        {
            if (lastUpdate == DateTime.MinValue || total < lastTotal)
            {
                return 0;
            }
            // Decimal megabits, as Globals.Get_Mb_From_b.
            return (total - lastTotal) / 1000000.0;
        }
    }
}
