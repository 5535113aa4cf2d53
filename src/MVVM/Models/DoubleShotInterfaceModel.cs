/*
 * Describes one network interface shown as a column: its name, interface info, MAC address and
 * horizontal position. Only IsConnected and colWidth raise change events, and only when the value
 * really changes, so bound views refresh for those two; the other properties raise none.
 */
using Killer.KStringDB;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Xaml;
using KillerService;

namespace Killer.MVVM.Models
{
    public class DoubleShotInterfaceModel : INotifyPropertyChanged
    {
        public string ColumnName { get; set; }
        public INetworkInterfaceInfo interfaceInfo { get; set; }
        public string MacAddr { get; set; }

        public int horizIndex { get; set; }
        private bool _IsConnected = false;
        public bool IsConnected { get { return _IsConnected; }
            set
            {
                if (_IsConnected != value)
                {
                    _IsConnected = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private int _colWidth = 0;
        public int colWidth { get { return _colWidth; }
            set
            {
                if (_colWidth != value)
                {
                    _colWidth = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the setter's property name. The null check skips raising the
        /// event when no listener is attached.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
