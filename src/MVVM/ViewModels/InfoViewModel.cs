/*
 * Builds a bindable list of per-adapter display rows from the global network interface table and
 * keeps that list in sync. The constructor takes the shared table, subscribes to its
 * PropertyChanged, fills the list once, then selects the first row. Whenever the table reports a
 * "networkInterfaces" change, SetAdapterInformationList matches rows to interfaces by MAC address.
 * It updates rows that match, adds rows for new interfaces and removes rows whose interface is
 * gone, then restores the selection by MAC. Dispose removes the event subscription.
 */
using Killer.DataAccess;
using Killer.KStringDB;
using Killer.MVVM.Models;
using KillerService;
using System;
using System.Collections.ObjectModel;
using UIUtils;
using System.Collections.Generic;
using System.Linq;

namespace Killer.MVVM.ViewModels
{
    public class InfoViewModel : Killer.Core.ViewModel
    {
        #region Properties

        /// <summary>
        /// Read from the executing assembly's version when the view model is constructed; the
        /// setter raises change notification, so a bound view refreshes if the value is replaced.
        /// </summary>
        private string _version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        #region VersionString

        public string VersionString
        {
            get { return _version; }
            set { _version = value; OnPropertyChanged(nameof(VersionString)); }
        }

        #endregion VersionString
        private NetworkInterfaceControlTable _networkInterfaceTable;


        #region NetworkInterfaceTable
        public NetworkInterfaceControlTable NetworkInterfaceTable
        {
            get { return _networkInterfaceTable; }
            set { _networkInterfaceTable = value; OnPropertyChanged(nameof(NetworkInterfaceTable)); }
        }
        #endregion NetworkInterfaceTable

        #region ToString
        public override string ToString()
        {
            return KStringDB.KStringDB.InfoTitle;
        }
        #endregion ToString

        /// <summary>
        /// The constructor creates this collection, and SetAdapterInformationList changes it in
        /// place rather than replacing it, so bound views get add and remove notifications.
        /// </summary>
        public ObservableCollection<AdapterInformationModel> AdapterInformationList { get; set; }
        private AdapterInformationModel _selectedAdapter;

        public AdapterInformationModel SelectedAdapter
        {
            get { return _selectedAdapter; }
            set
            {
                // Skips notification when the same row is assigned again, as happens when the
                // restore step picks the row that is already selected.
                if (_selectedAdapter != value)
                {
                    _selectedAdapter = value;
                    OnPropertyChanged(nameof(SelectedAdapter));
                }
            }
        }

        #endregion Properties
        public InfoViewModel()
        {
            NetworkInterfaceTable = Globals.NetworkInterfaceTable;
            AdapterInformationList = new ObservableCollection<AdapterInformationModel>();

            // The subscription holds a reference to this instance until Dispose removes it.
            NetworkInterfaceTable.PropertyChanged += NetworkInterfaceTable_PropertyChanged;

            SetAdapterInformationList();

            // SetAdapterInformationList has already chosen a row, but this line sets the first row
            // again; it is null when there are no interfaces.
            SelectedAdapter = AdapterInformationList.FirstOrDefault();
        }

        private void NetworkInterfaceTable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Must match the property name the table raises; any other property change is ignored.
            if(e.PropertyName == "networkInterfaces")
            {
                StaticLogger.logger.SendInfo("Network interface collection changed, updating adapter information list");
                SetAdapterInformationList();
            }
        }

        public void SetAdapterInformationList()
        {
            if(NetworkInterfaceTable != null)
            {
                // Fetched once per call and used only to look up each interface's connection state
                // by NetworkInfoID.
                List<INetworkInfo> networkList = Globals.MainHelper.getNetworkList();
                String wifiBandString = KStringDB.KStringDB.NotAvailable;
                String networkinfoStr = KStringDB.KStringDB.NotAvailable;
                // A null collection clears every row and the selection, then returns before any
                // reconciling.
                if (NetworkInterfaceTable.networkInterfaces == null)
                {
                    StaticLogger.logger.SendInfo("Network interface collection is null, clearing adapter information list");
                    AdapterInformationList.Clear();
                    SelectedAdapter = null;
                    return;
                }

                #region Update items and remove old ones 

                // The loop below works on this snapshot copy, not on the live collection.
                List<INetworkInterfaceInfoDetailed> networkInterfaces = NetworkInterfaceTable.networkInterfaces.ToList();
                //Set of MAC addresses currently in network interfaces
                HashSet<string> currentMacSet = new HashSet<string>(networkInterfaces.Select(i => i.MACAddress));

                // Captured before rows are changed or removed so the selection can be matched
                // again afterwards.
                string selectedMac = SelectedAdapter?.MACAddress;
                //Update existing ones and add new ones
                foreach (INetworkInterfaceInfoDetailed i in networkInterfaces)
                {
                    // Both text values are assigned on every pass, so nothing carries over from
                    // the previous interface.
                    wifiBandString = GetBandString(i.WirelessAPBand);
                    try
                    {
                        // For example, a matching network with Connected true gives Connected, a
                        // match with false gives NotConnected, and no match or a null list gives
                        // NotAvailable.
                        INetworkInfo? net = networkList?.FirstOrDefault(n => n.ID == i.NetworkInfoID);
                        if(net != null)
                            if (net?.Connected ?? false)
                                networkinfoStr = KStringDB.KStringDB.Connected;
                            else
                                networkinfoStr = KStringDB.KStringDB.NotConnected;
                        else
                            networkinfoStr = KStringDB.KStringDB.NotAvailable;
                    }
                    catch (Exception ex)
                    {
                        // If the lookup throws, this row's connection text becomes NotAvailable.
                        networkinfoStr = KStringDB.KStringDB.NotAvailable;
                        StaticLogger.logger.SendError($"Exception in getting networkname for interface - {ex.Message}");
                    }
                    // Rows are keyed by MAC address. An existing row is updated in place, so the
                    // same object stays in the list and stays selected. If two interfaces share a
                    // MAC, both update the first matching row.
                    AdapterInformationModel? existingAdapter = AdapterInformationList.FirstOrDefault(a => a.MACAddress == i.MACAddress);
                    if (existingAdapter != null)
                    {
                        existingAdapter.AdapterName = i.Name;
                        existingAdapter.NetworkConnection = networkinfoStr;
                        existingAdapter.IPAddress = i.IPV4Address;
                        // -1 marks an unknown value and becomes null; for example, LinkSpeedDown
                        // -1 sets TransmitSpeed to null, while 1000 sets it to 1000.
                        existingAdapter.TransmitSpeed = i.LinkSpeedDown == -1 ? null : i.LinkSpeedDown;
                        existingAdapter.IPV6Address = i.IPV6Address;
                        existingAdapter.ReceiveSpeed = i.LinkSpeedUp == -1 ? null : i.LinkSpeedUp;
                        existingAdapter.Gateway = string.IsNullOrEmpty(i.DefaultGateway) ? null : i.DefaultGateway;
                        existingAdapter.WirelessMode = i.WirelessLinkMode.ToString();
                        existingAdapter.NetMask = i.SubnetMask;
                        // Empty band text becomes null, as empty gateway text does two lines
                        // above.
                        existingAdapter.WirelessBand = string.IsNullOrEmpty(wifiBandString) ? null : wifiBandString;
                        existingAdapter.SignalStrength = i.WirelessSignalstrength == -1 ? null : i.WirelessSignalstrength;
                        existingAdapter.IsWireless = i.IsWireless();
                    }
                    else
                    {
                        // MACAddress is set only here, because existing rows were found by that
                        // same MAC.
                        AdapterInformationList.Add(new AdapterInformationModel
                        {
                            AdapterName = i.Name,
                            NetworkConnection = networkinfoStr,
                            IPAddress = i.IPV4Address,
                            TransmitSpeed = i.LinkSpeedDown == -1 ? null : i.LinkSpeedDown,
                            IPV6Address = i.IPV6Address,
                            ReceiveSpeed = i.LinkSpeedUp == -1 ? null : i.LinkSpeedUp,
                            Gateway = string.IsNullOrEmpty(i.DefaultGateway) ? null : i.DefaultGateway,
                            WirelessMode = i.WirelessLinkMode.ToString(),
                            NetMask = i.SubnetMask,
                            WirelessBand = string.IsNullOrEmpty(wifiBandString) ? null : wifiBandString,
                            MACAddress = i.MACAddress,
                            SignalStrength = i.WirelessSignalstrength == -1 ? null : i.WirelessSignalstrength,
                            IsWireless = i.IsWireless()
                        });
                    }
                }
                //Remove old ones that are no longer in network interfaces (reverse to avoid all index issues)
                for(int idx = AdapterInformationList.Count - 1; idx >= 0; idx--)
                {
                    // Walking from the end means RemoveAt shifts only indexes that have already
                    // been checked. With three rows and the middle one stale, index 2 is kept,
                    // index 1 is removed and index 0 is kept.
                    if(!currentMacSet.Contains(AdapterInformationList[idx].MACAddress))
                        AdapterInformationList.RemoveAt(idx);
                }

                #endregion Update items or remove old ones 

                //try to restore selected adapter by MAC. If missing, select first available
                AdapterInformationModel? restored = AdapterInformationList.FirstOrDefault(a => a.MACAddress == selectedMac);
                // If the previously selected adapter is gone, the first remaining row is selected,
                // or null when the list is empty.
                if (restored != null)
                    SelectedAdapter = restored;
                else
                    SelectedAdapter = AdapterInformationList.FirstOrDefault();
            }
        }

        /// <summary>
        /// Maps the 2.4, 5 and 6 GHz bands to their display strings; any other band value gives
        /// NotAvailable.
        /// </summary>
        private String GetBandString(KillerNetworkServiceLib.APBand band)
        {
            switch(band)
            {
                case KillerNetworkServiceLib.APBand.BAND_2_4GHZ:
                    return KStringDB.KStringDB.Band2_4;
                case KillerNetworkServiceLib.APBand.BAND_5GHZ:
                    return KStringDB.KStringDB.Band5;
                case KillerNetworkServiceLib.APBand.BAND_6GHZ:
                    return KStringDB.KStringDB.Band6;
                default:
                    return KStringDB.KStringDB.NotAvailable;
            }
        }

        public override void Dispose()
        {
            // Removing the handler stops the shared table from calling into this instance after
            // disposal.
            if (NetworkInterfaceTable != null)
            {
                NetworkInterfaceTable.PropertyChanged -= NetworkInterfaceTable_PropertyChanged;
            }
        }

    }
}
