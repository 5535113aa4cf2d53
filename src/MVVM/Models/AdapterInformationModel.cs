/*
 * Holds one network adapter's details as bindable properties: its name, connection, IPv4 and IPv6
 * addresses, gateway, mask, MAC address, wireless mode and band, link speeds, signal strength and
 * whether it is wireless. Each property reads its private backing field and writes through
 * SetProperty.
 */
using Killer.Core;

namespace Killer.MVVM.Models
{
    /// <summary>
    /// One row of the adapter table; rows are updated in place, so each field notifies.
    /// </summary>
    public class AdapterInformationModel : ObservableObject
    {
        private string _adapterName;
        private string _networkConnection;
        private string _ipAddress;
        private string _ipv6Address;
        private string _gateway;
        private string _wirelessMode;
        private string _netMask;
        private string _wirelessBand;
        private string _macAddress;
        /// <summary>
        /// Speeds and signal strength are nullable, so a row can hold no value for them, which is
        /// distinct from 0.
        /// </summary>
        private long? _transmitSpeed;
        private long? _receiveSpeed;
        private int? _signalStrength;
        /// <summary>
        /// IsWireless is a flag of its own, and nothing in this class keeps it consistent with
        /// WirelessMode or WirelessBand.
        /// </summary>
        private bool _isWireless;

        /// <summary>
        /// Each setter passes its backing field by ref, so SetProperty can replace the field in
        /// place; a new property needs its own field of the same type.
        /// </summary>
        public string AdapterName { get => _adapterName; set => SetProperty(ref _adapterName, value); }
        public string NetworkConnection { get => _networkConnection; set => SetProperty(ref _networkConnection, value); }
        public string IPAddress { get => _ipAddress; set => SetProperty(ref _ipAddress, value); }
        public string IPV6Address { get => _ipv6Address; set => SetProperty(ref _ipv6Address, value); }
        public string Gateway { get => _gateway; set => SetProperty(ref _gateway, value); }
        public string WirelessMode { get => _wirelessMode; set => SetProperty(ref _wirelessMode, value); }
        public string NetMask { get => _netMask; set => SetProperty(ref _netMask, value); }
        public string WirelessBand { get => _wirelessBand; set => SetProperty(ref _wirelessBand, value); }
        public string MACAddress { get => _macAddress; set => SetProperty(ref _macAddress, value); }
        public long? TransmitSpeed { get => _transmitSpeed; set => SetProperty(ref _transmitSpeed, value); }
        public long? ReceiveSpeed { get => _receiveSpeed; set => SetProperty(ref _receiveSpeed, value); }
        public int? SignalStrength { get => _signalStrength; set => SetProperty(ref _signalStrength, value); }
        public bool IsWireless { get => _isWireless; set => SetProperty(ref _isWireless, value); }
    }
}
