/*
 * Wraps one AccessPointModel as a flat set of bindable properties, copying the channel from the
 * model itself and every other value from its data member. The copy happens once, in the
 * constructor. Later changes to the model do not reach these properties, which raise no change
 * notifications.
 */
using Killer.Core;
using static Killer.DataAccess.Globals;
using Killer.KStringDB;
using Killer.MVVM.Models;

namespace Killer.MVVM.ViewModels
{
    public class AccessPointDataViewModel : ViewModel
    {
        public AccessPointModel accessPoint { get; set; }

        public int Channel { get; set; }

        public double LQ { get; set; }

        public string BSSID { get; set; }

        public double DScore { get; set; }

        public string Band { get; set; }

        public string ChannelWidths { get; set; }

        public string HighestPhy { get; set; }

        public string Load { get; set; }

        public string ClassStr { get; set; }

        public bool Mumimo { get; set; }

        public string Security { get; set; }

        public string SecurityStr { get; set; }
        public long LinkspeedInBytes { get; set; }
        public long NetspeedUpInBytes { get; set; }
        public long NetspeedDownInBytes { get; set; }


        /// <summary>
        /// Each property is read from point once here, so the view model stays a fixed picture of
        /// the access point as it was at construction.
        /// </summary>
        public AccessPointDataViewModel(AccessPointModel point)
        {
            accessPoint = point;
            Channel = point.intChannel;
            LQ = point.data.lq;
            BSSID = point.data.BSSID;
            DScore = point.data.dscore;
            Band = point.data.band;
            ChannelWidths = point.data.channelWidths;
            // The only converted value: highestPhy is turned into its string form, so the view
            // gets text rather than the source type.
            HighestPhy = point.data.highestPhy.ToString();
            Load = point.data.load;
            ClassStr = point.data.classStr;
            Mumimo = point.data.mumimo;
            Security = point.data.security;
            SecurityStr = point.data.securityStr;
            LinkspeedInBytes = point.data.linkspeedInBytes;
            NetspeedUpInBytes = point.data.netspeedUpInBytes;
            NetspeedDownInBytes = point.data.netspeedDownInBytes;
        }

        /// <summary>
        /// Empty, because the constructor subscribes to nothing and holds nothing that needs
        /// releasing.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
