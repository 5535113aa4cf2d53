using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Killer.Core;
using UIUtils;

namespace Killer.MVVM.Models
{
    /// <summary>
    /// One scanned access point. Band and channel come as comma-separated lists, one entry per
    /// link; an access point with more than two links is a multi-link (MLD) one.
    /// </summary>
    public class AccessPointModel : ObservableObject
    {
        private APInfo _data;
        private string _band;
        private int _intChannel;
        private SolidColorBrush _accessPointColor;

        public APInfo data { get => _data; private set => SetProperty(ref _data, value); }

        /// <summary>
        /// Scans in a row that did not report this access point.
        /// </summary>
        public int TicksSinceUpdate { get; set; }

        public bool isCurrent => data.isCurrent;
        public string SSID => data.SSID;
        public bool StatusAuthorized => data.hasProfile;
        public double Score => data.dscore;
        public double SignalStrength => data.lq;
        public string ChannelWidth => data.channelWidths;
        public string ChannelCSV => data.channel;

        /// <summary>
        /// The channel of each band the access point has a link on.
        /// </summary>
        public Dictionary<string, int> MLDBandChannelDict { get; private set; }

        /// <summary>
        /// More than two links; two links are resolved to one band by AccessPointTable.
        /// </summary>
        public bool IsMLD { get; private set; }

        /// <summary>
        /// The band shown ("2.4", "5" or "6") and the channel the analyzer plots.
        /// </summary>
        public string Band { get => _band; set => SetProperty(ref _band, value); }
        public int intChannel { get => _intChannel; set => SetProperty(ref _intChannel, value); }

        public SolidColorBrush AccessPointColor { get => _accessPointColor; set => SetProperty(ref _accessPointColor, value); }

        /// <summary>
        /// The name of the access point's line in the analyzer chart.
        /// </summary>
        public string WA_Display => SSID;

        public AccessPointModel(APInfo info)
        {
            updateStats(info);
        }

        public void updateStats(APInfo info)
        {
            data = info;
            var bands = (info.band ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            var channels = (info.channel ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            MLDBandChannelDict = new Dictionary<string, int>();
            for (int i = 0; i < Math.Min(bands.Length, channels.Length); i++)
            {
                if (bands[i] != "unknown" && int.TryParse(channels[i], out int channel))
                {
                    MLDBandChannelDict[bands[i]] = channel;
                }
            }
            IsMLD = bands.Length > 2;
            Band = info.band;
            intChannel = channels.Length > 0 && int.TryParse(channels[0], out int firstChannel) ? firstChannel : 0;
            OnPropertyChanged(nameof(isCurrent));
            OnPropertyChanged(nameof(SSID));
            OnPropertyChanged(nameof(Score));
            OnPropertyChanged(nameof(SignalStrength));
        }
    }
}
