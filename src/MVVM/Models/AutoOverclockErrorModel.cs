/*
 * Bindable record of one auto-overclock failure. It holds a title, a reason and resolution text,
 * several environment strings, a flag for a download-centre link and a Priority number. Every
 * notifying setter stores the value and then raises PropertyChanged with its property's name, so a
 * bound view redraws that field. The event is raised even when the new value equals the old one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Killer.MVVM.Models
{
    public class AutoOverclockErrorModel : INotifyPropertyChanged
    {
        private string _errorTitle;
        private string _reason;
        private string _resolution;
        private string _hwsku;
        private string _killerVersion;
        private string _biosUPVEnabled;
        private string _xtuVersion;
        private string _ipfVersion;
        private bool _showDownloadCenterLink;

        public string ErrorTitle
        {
            // The getters return the stored value as is; no formatting or defaulting happens in
            // this model.
            get => _errorTitle;
            set {
                _errorTitle = value;
                NotifyPropertyChanged("ErrorTitle");
            }
        }

        public string Reason
        {
            get => _reason;
            set
            {
                _reason = value;
                NotifyPropertyChanged("Reason");
            }
        }

        public string Resolution
        {
            get => _resolution;
            set
            {
                _resolution = value;
                NotifyPropertyChanged("Resolution");
            }
        }

        public string HWSKU
        {
            get => _hwsku;
            set
            {
                _hwsku = value;
                NotifyPropertyChanged("HWSKU");
            }
        }

        public string KillerVersion
        {
            get => _killerVersion;
            set
            {
                _killerVersion = value;
                NotifyPropertyChanged("KillerVersion");
            }
        }

        /// <summary>
        /// Held as text rather than a bool; whatever string is assigned is passed to bindings
        /// unchanged.
        /// </summary>
        public string BIOSUPVEnabled
        {
            get => _biosUPVEnabled;
            set
            {
                _biosUPVEnabled = value;
                NotifyPropertyChanged("BIOSUPVEnabled");
            }
        }

        public string XTUVersion
        {
            get => _xtuVersion;
            set
            {
                _xtuVersion = value;
                NotifyPropertyChanged("XTUVersion");
            }
        }

        public string IPFVersion
        {
            get => _ipfVersion;
            set
            {
                _ipfVersion = value;
                NotifyPropertyChanged("IPFVersion");
            }
        }

        public bool ShowDownloadCenterLink
        {
            get => _showDownloadCenterLink;
            set
            {
                _showDownloadCenterLink = value;
                NotifyPropertyChanged("ShowDownloadCenterLink");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setters pass explicit names; leaving the argument out inside a setter would give the
        /// same name through CallerMemberName. When no handler is attached, PropertyChanged is null
        /// and the call does nothing.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Unlike the other members, Priority has no backing field and raises no notification, so a
        /// view bound to it will not see later assignments.
        /// </summary>
        public int Priority { get; set; }
    }
}
