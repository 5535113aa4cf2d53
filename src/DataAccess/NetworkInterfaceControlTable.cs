/*
 * Holds the network interface list and the interface currently picked by MAC address. It raises a
 * "networkInterfaces" change after asking Globals.MainHelper to refresh interface information.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Killer;
using KillerService;
using UIUtils;

namespace Killer.DataAccess
{
    public partial class NetworkInterfaceControlTable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<INetworkInterfaceInfoDetailed> networkInterfaces;

        public INetworkInterfaceInfoDetailed selectedNetworkInterface;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void SetSelectedNetworkInterface(string MACAddress)
        {
            // Uses an exact, case-sensitive MAC comparison, and the result is null when nothing
            // matches. networkInterfaces must already be assigned before this is called.
            selectedNetworkInterface = networkInterfaces.Where(i => i.MACAddress == MACAddress).FirstOrDefault();
        }

        public void GetInterfaceInfo()
        {
            Globals.MainHelper.GetInterfaceInfo();
            // The name is passed explicitly because CallerMemberName would otherwise supply
            // "GetInterfaceInfo".
            OnPropertyChanged("networkInterfaces");
        }
    }
}
