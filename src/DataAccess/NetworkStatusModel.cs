/*
 * Defines two view-facing models. DoubleShotInfo holds DoubleShot state: the enabled flag, the
 * multi-interface mode, the pending-changes flag, error text, and the interface and priority
 * collections. It forwards enable and mode requests to Globals.MainHelper. NetworkStatusHelper
 * turns a StatusCheckmarks value into a display string and a background brush, using lookup tables
 * from Globals. Most setters raise PropertyChanged only when the stored value actually changes.
 */
using KillerService;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using static Killer.DataAccess.Globals;
using UIUtils;
using KillerServiceIPCv2;

namespace Killer.DataAccess
{
    public partial class DoubleShotInfo : INotifyPropertyChanged
    { 
   
        /// <summary>
        /// Starts as enabled until a caller sets IsDoubleShotEnabled to false.
        /// </summary>
        private bool _isDbsEnabled = true;
        private bool _areChangesPending;        
        private bool _isMoreThanOneConnected;
        private bool _is24H2LocationOff;
        private string _errorMsg = "";
        private ServiceHelper.MyMultiInterfaceMode _mode;
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Unlike the other properties, setting this raises no PropertyChanged, so bound views see
        /// a new value only when they read it again.
        /// </summary>
        public bool AreChangesPending { get { return _areChangesPending; } set { _areChangesPending = value; } }
        public bool IsDoubleShotEnabled { get { return _isDbsEnabled; } set { if (value != _isDbsEnabled) { _isDbsEnabled = value; NotifyPropertyChanged(); } } }
        public bool IsMoreThanOneConnected { get { return _isMoreThanOneConnected; } set { if (value != _isMoreThanOneConnected) { _isMoreThanOneConnected = value; NotifyPropertyChanged(); } } }
        public ServiceHelper.MyMultiInterfaceMode Mode { get => _mode; set { if (_mode != value) { _mode = value; NotifyPropertyChanged(); } } }
        public bool Is24H2LocationOff { get { return _is24H2LocationOff; } set { if (_is24H2LocationOff != value) { _is24H2LocationOff = value; NotifyPropertyChanged(); } } }
        public string ErrorMsg { get { return _errorMsg; } set { if (_errorMsg != value) { _errorMsg = value; NotifyPropertyChanged(); } } }
        /// <summary>
        /// These are public fields rather than properties, and they are created once, so callers
        /// fill or clear them in place.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Killer.MVVM.Models.DoubleShotInterfaceModel> DblShotInterfaces = new System.Collections.ObjectModel.ObservableCollection<Killer.MVVM.Models.DoubleShotInterfaceModel>();
        public System.Collections.ObjectModel.ObservableCollection<Killer.MVVM.Models.DoubleShotPriorityModel> DblShotPriorities = new System.Collections.ObjectModel.ObservableCollection<Killer.MVVM.Models.DoubleShotPriorityModel>();

        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void SetDoubleShotEnabled(Boolean enabled)
        {
         
            bool isChanged;        
            // The isChanged result is ignored, and GetDoubleShotInfo runs afterwards whether or
            // not anything changed.
            MainHelper.setDoubleConnectEnabled(enabled, out isChanged); 
            MainHelper.GetDoubleShotInfo();
        }

        public void SetDoubleShotMode(ServiceHelper.MyMultiInterfaceMode mode)
        {
            // The mode goes straight to the helper, and the local Mode property is left untouched
            // here.
            MainHelper.setMultiInterfaceMode(mode);
        }
    }

    public class NetworkStatusHelper : INotifyPropertyChanged
    {
        /// <summary>
        /// This Class encapsulates information about Network Status.
        /// </summary>

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private StatusCheckmarks _networkStatus;
        
        public StatusCheckmarks NetworkStatusCheckmarks
        {
            get { return _networkStatus; }
            
            set
            {
                // Re-assigning the same status raises no notifications.
                if (_networkStatus != value)
                {
                    _networkStatus = value;
                    // StatusString and BackgroundBrush are assigned only to trigger their change
                    // notices; their setters discard the value because their getters read the
                    // lookup tables. A status missing from either dictionary throws
                    // KeyNotFoundException.
                    StatusString = StatusCheckmarksToString[_networkStatus];
                    BackgroundBrush = StatusCheckmarksToBackground[_networkStatus];
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Always recomputed from _networkStatus through StatusCheckmarksToString, so it cannot
        /// drift from NetworkStatusCheckmarks.
        /// </summary>
        public string StatusString
        {
            get { return StatusCheckmarksToString[_networkStatus]; }
            set { NotifyPropertyChanged(); }
        }
        public LinearGradientBrush BackgroundBrush
        {
            // Recomputed from _networkStatus through StatusCheckmarksToBackground on every read.
            get { return StatusCheckmarksToBackground[_networkStatus]; }
            set { NotifyPropertyChanged(); }
        }

    }

}
