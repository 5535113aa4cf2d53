/*
 * Each setter stores a new value and raises PropertyChanged only when it differs from the current
 * one. NotifyPropertyChanged takes the property name from CallerMemberName, so the setters pass
 * none.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;

namespace Killer.MVVM.Models
{
    /// <summary>
    /// Bindable state of the VR hotspot.
    /// </summary>
    public class VRModel : INotifyPropertyChanged
    {
        private bool _VRModeOn;
        public bool VRModeOn
        {
            get { return _VRModeOn; }
            set
            {
                if (_VRModeOn != value)
                {
                    _VRModeOn = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private bool _VRStatusReady;
        public bool VRStatusReady
        {
            get { return _VRStatusReady; }
            set
            {
                if (_VRStatusReady != value)
                {
                    _VRStatusReady = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// SSID and Password start as empty strings, not null.
        /// </summary>
        private string _SSID = "";
        public string SSID
        {
            get => _SSID;
            set
            {
                // Strings compare by value here, so assigning equal text raises no event.
                if (_SSID != value) { _SSID = value; NotifyPropertyChanged(); }
            }
        }

        private string _Password = "";
        public string Password
        {
            get => _Password;
            set
            {
                if (_Password != value) {_Password = value; NotifyPropertyChanged(); }
            }
        }

        /// <summary>
        /// Starts as an empty BitmapImage, not null.
        /// </summary>
        private BitmapImage _qrimage = new BitmapImage();
        public BitmapImage QRImage
        {
            get => _qrimage;
            set
            {
                // Images compare by reference, so a new BitmapImage with the same picture still
                // raises the event.
                if (_qrimage != value) { _qrimage = value; NotifyPropertyChanged(); }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }
    }
}
