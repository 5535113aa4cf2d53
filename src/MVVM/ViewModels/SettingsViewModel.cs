/*
 * Keeps a settings view model in step with shared settings sources: the priority table, game-fast
 * and double-shot information, the AP table and the VR model. The constructor attaches a
 * PropertyChanged handler to each source, then InitValues copies the current values into bindable
 * properties. Each handler matches the event's property name against a string literal and re-reads
 * only that value from its source. The setters raise OnPropertyChanged only when the value
 * actually differs. Dispose detaches the same five handlers, and until it runs the sources keep
 * delivering updates to this instance.
 */
using Killer.DataAccess;
using System.Collections.ObjectModel;
using UIUtils;
using static Killer.DataAccess.Globals;
using static Killer.DataAccess.KUIHelper;

namespace Killer.MVVM.ViewModels
{
    public partial class SettingsViewModel : Core.ViewModel
    {
        /// <summary>
        /// Assigned once in InitValues from CategoryTbl.CategoryCollection; as an auto-property it
        /// raises no change notification, so a later replacement would not reach existing bindings.
        /// </summary>
        public ObservableCollection<Models.CategoryModel> CategoriesList { get; set; }
        /// <summary>
        /// Assigned once in InitValues from PriorityTbl.PriorityCollection, with the same lack of
        /// change notification as CategoriesList.
        /// </summary>
        public ObservableCollection<Models.PriorityGroupModel> PrioritiesList { get; set; }
        

        /// <summary>
        /// Written only by InitValues, from whether ServiceHelper.VRModeMobileHotspot is non-null
        /// at construction; no event handler changes it afterwards.
        /// </summary>
        public bool IsVrVisible
        {
            get
            {
                return _isVrVisible;
            }
            set
            {
                // Every setter in this class follows this pattern, so a source event that repeats
                // the current value produces no notification for the view.
                if (_isVrVisible != value)
                {
                    _isVrVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsBWCEnabled
        {
            get
            {
                return _isBWCEnabled;
            }
            set
            {
                if (_isBWCEnabled != value)
                {
                    _isBWCEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Backed by _isAutoBWCEnabled and fed from PriorityTbl.IsAutoBWEnabled, both in InitValues
        /// and in PriorityTbl_PropertyChanged.
        /// </summary>
        public bool IsAutoBWEnabled
        {
            get
            {
                return _isAutoBWCEnabled;
            }
            set
            {
                if (value != _isAutoBWCEnabled)
                {
                    _isAutoBWCEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Fed from PriorityTbl.IsShowInactiveEnabled; the handler matches the source's name
        /// "IsShowInactiveEnabled", not this property's name.
        /// </summary>
        public bool IsInactiveAppsEnabled
        {
            get
            {
                return _isInactiveAppsEnabled;
            }
            set
            {
                if (value != _isInactiveAppsEnabled)
                {
                    _isInactiveAppsEnabled = value;
                    OnPropertyChanged();
                }
            }
        }


        public bool IsGameFastEnabled
        {
            get
            {
                return _isGamefastEnabled;
            }
            set
            {
                if (_isGamefastEnabled != value)
                {
                    _isGamefastEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        public bool IsGameFastAutoEnabled
        {
            get
            {
                return _isGameFastAutoEnabled;
            }
            set
            {
                if (value != _isGameFastAutoEnabled)
                {
                    _isGameFastAutoEnabled = value;
                    OnPropertyChanged();
                }
            }
        }


        public bool IsDoubleShotEnabled
        {
            get
            {
                return _isDblShtEnabled;
            }
            set
            {
                if (_isDblShtEnabled != value)
                {
                    _isDblShtEnabled = value;
                    OnPropertyChanged();
                }
            }
        }       
        /// <summary>
        /// This flag and IsDoubleShotMaxEnabled are both derived from DoubleShotInformation.Mode.
        /// At most one of them is true, and both are false when Mode is neither Auto nor Max.
        /// </summary>
        public bool IsDoubleShotAutoEnabled
        {
            get
            {
                return _isDblShtAutoEnabled;
            }
            set
            {
                if (_isDblShtAutoEnabled != value)
                {
                    _isDblShtAutoEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        public bool IsDoubleShotMaxEnabled
        {
            get
            {
                return _isDblShtMaxEnabled;
            }
            set
            {
                if (_isDblShtMaxEnabled != value)
                {
                    _isDblShtMaxEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        public bool IsMoreThanOneConnected
        {
            get
            {
                return _isMoreThanOneConnected;
            }
            set
            {
                if (value != _isMoreThanOneConnected)
                {
                    _isMoreThanOneConnected = value;
                    OnPropertyChanged();
                }
            }
        }


        public bool IsAPSEnabled
        {
            get
            {
                return _isAPSEnabled;
            }
            set
            {
                if (value != _isAPSEnabled)
                {
                    _isAPSEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        public bool IsWifiAnalyzer_AuthOnlyEnabled
        {
            get
            {
                return _isWifiAnalyzer_AuthOnlyEnabled;
            }
            set
            {
                if (value != _isWifiAnalyzer_AuthOnlyEnabled)
                {
                    _isWifiAnalyzer_AuthOnlyEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Starts as BandID.UNSET in the constructor; the three WABand flags are derived from it
        /// whenever it changes.
        /// </summary>
        private BandID _wifiAnalyzerBandConfig;

        public BandID WifiAnalyzerBandConfig
        {
            get
            {
                return _wifiAnalyzerBandConfig;
            }
            set
            {
                // Example: moving to BAND5 sets WABand24 false, WABand5 true and WABand6 false
                // before this property's own notification. Because the constructor starts at UNSET
                // with all three flags true, a source that also reports UNSET leaves everything
                // unchanged and all bands true. Moving back to UNSET from a band sets all three
                // false.
                if (value != _wifiAnalyzerBandConfig)
                {
                    _wifiAnalyzerBandConfig = value;
                    WABand24 = _wifiAnalyzerBandConfig == BandID.BAND24;
                    WABand5 = _wifiAnalyzerBandConfig == BandID.BAND5;
                    WABand6 = _wifiAnalyzerBandConfig == BandID.BAND6;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Derived from WifiAnalyzerBandConfig but publicly settable; a value written here directly
        /// is overwritten the next time the band config changes.
        /// </summary>
        public bool WABand24
        {
            get
            {
                return _wABand24;
            }
            set
            {
                if (value != _wABand24)
                {
                    _wABand24 = value;
                    OnPropertyChanged();
                }
            }
        }
        public bool WABand5
        {
            get
            {
                return _wABand5;
            }
            set
            {
                if (value != _wABand5)
                {
                    _wABand5 = value;
                    OnPropertyChanged();
                }
            }
        }
        public bool WABand6
        {
            get
            {
                return _wABand6;
            }
            set
            {
                if (value != _wABand6)
                {
                    _wABand6 = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool VRModeOn
        {
            get
            {
                return _VRModeOn;
            }
            set
            {
                if (_VRModeOn != value)
                {
                    _VRModeOn = value;
                    OnPropertyChanged();
                }
            }
        }
        public bool VRStatusReady
        {
            get
            {
                return _VRStatusReady;
            }
            set
            {
                if (_VRStatusReady != value)
                {
                    _VRStatusReady = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// String inequality compares contents, so assigning an equal string from a new event
        /// raises no notification.
        /// </summary>
        public string SSID
        {
            get
            {
                return _SSID;
            }
            set
            {
                if (_SSID != value)
                {
                    _SSID = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Mirrors VRInformation.VRModel.Password through the same compare-then-notify setter as
        /// SSID.
        /// </summary>
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                if (_Password != value)
                {
                    _Password = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Compared by reference, so a different BitmapImage object always notifies, even if it
        /// holds the same picture.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage QRImage
        {
            get
            {
                return _qrimage;
            }
            set
            {
                if (_qrimage != value)
                {
                    _qrimage = value;
                    OnPropertyChanged();
                }
            }
        }

        bool _isVrVisible;

        bool _isBWCEnabled;
        bool _isAutoBWCEnabled;
        bool _isInactiveAppsEnabled;

        bool _isGamefastEnabled;
        bool _isGameFastAutoEnabled;

        bool _isDblShtEnabled;
        bool _isDblShtAutoEnabled;
        bool _isDblShtMaxEnabled;
        bool _isMoreThanOneConnected;

        bool _isAPSEnabled;
        bool _isWifiAnalyzer_AuthOnlyEnabled;
        bool _wABand24;
        bool _wABand5;
        bool _wABand6;

        bool _VRModeOn;
        bool _VRStatusReady;
        string _SSID;
        string _Password;
        System.Windows.Media.Imaging.BitmapImage _qrimage;


        public SettingsViewModel()
        {
            // UNSET paired with all three band flags true is the starting state that the band
            // setter's worked example relies on.
            _wifiAnalyzerBandConfig = BandID.UNSET;
            _wABand24 = true;
            _wABand5 = true;
            _wABand6 = true;
            _SSID = "";
            _Password = "";
            // Gives QRImage a non-null image before any VR value is copied in, and keeps it
            // non-null when the VR branch of InitValues is skipped.
            _qrimage = new System.Windows.Media.Imaging.BitmapImage();

            // Handlers are attached before InitValues reads the sources, so a change raised after
            // subscription still reaches this instance even while the initial values are being
            // copied.
            PriorityTbl.PropertyChanged += PriorityTbl_PropertyChanged;
            GameFastInformation.PropertyChanged += GameFastInformation_PropertyChanged;
            DoubleShotInformation.PropertyChanged += DoubleShotInformation_PropertyChanged;
            APTable.PropertyChanged += APTable_PropertyChanged;
            VRInformation.VRModel.PropertyChanged += VRModel_PropertyChanged;

            InitValues();
        }

        /// <summary>
        /// Copies every mirrored value once. It assigns through the public setters rather than the
        /// fields, so notifications fire and WifiAnalyzerBandConfig also derives the three band
        /// flags.
        /// </summary>
        void InitValues()
        {
            CategoriesList = CategoryTbl.CategoryCollection;
            PrioritiesList = PriorityTbl.PriorityCollection;

            IsGameFastEnabled = GameFastInformation.IsEnabled;
            IsDoubleShotEnabled = DoubleShotInformation.IsDoubleShotEnabled;
            IsMoreThanOneConnected = DoubleShotInformation.IsMoreThanOneConnected;
            IsDoubleShotAutoEnabled = (DoubleShotInformation.Mode == ServiceHelper.MyMultiInterfaceMode.Auto);
            IsDoubleShotMaxEnabled = (DoubleShotInformation.Mode == ServiceHelper.MyMultiInterfaceMode.Max);

            IsBWCEnabled = PriorityTbl.IsBWCEnabled;
            IsAutoBWEnabled = PriorityTbl.IsAutoBWEnabled;
            IsInactiveAppsEnabled = PriorityTbl.IsShowInactiveEnabled;

            IsAPSEnabled = APTable.IsAPSEnabled;
            IsWifiAnalyzer_AuthOnlyEnabled = APTable.IsWifiAnalyzer_AuthOnlyEnabled;
            // Going through the property setter here is what sets WABand24, WABand5 and WABand6 to
            // match the source's band.
            WifiAnalyzerBandConfig = APTable.WifiAnalyzerBandConfig;

            IsGameFastAutoEnabled = GameFastInformation.IsAutoEnabled;

            // The VR values are copied only when the mobile hotspot object exists; otherwise SSID
            // and Password stay empty and VRModeOn and VRStatusReady stay false.
            if (ServiceHelper.VRModeMobileHotspot != null)
            {
                SSID = VRInformation.VRModel.SSID;
                Password = VRInformation.VRModel.Password;
                QRImage = VRInformation.VRModel.QRImage;
                VRModeOn = VRInformation.VRModel.VRModeOn;
                VRStatusReady = VRInformation.VRModel.VRStatusReady;

                IsVrVisible = true;
            }
            else
            {
                // VRModel_PropertyChanged stays subscribed in this branch, so later VR model
                // events still update SSID, Password and the other VR properties while IsVrVisible
                // is false.
                IsVrVisible = false;
            }
        }

        /// <summary>
        /// Unlike the other handlers, each update here runs through Dispatcher.Invoke, which
        /// executes on the application's UI thread and blocks the raising thread until it
        /// completes. The other handlers set properties on whichever thread raised the source
        /// event.
        /// </summary>
        void APTable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsAPSEnabled")
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    IsAPSEnabled = APTable.IsAPSEnabled;
                });
            }
            if (e.PropertyName == "IsWifiAnalyzer_AuthOnlyEnabled")
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    IsWifiAnalyzer_AuthOnlyEnabled = APTable.IsWifiAnalyzer_AuthOnlyEnabled;
                });
            }
            if (e.PropertyName == "WifiAnalyzerBandConfig")
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    WifiAnalyzerBandConfig = APTable.WifiAnalyzerBandConfig;
                });
            }
        }
        /// <summary>
        /// Each if is checked independently, so an event name matching none of the three is
        /// ignored.
        /// </summary>
        void DoubleShotInformation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsDoubleShotEnabled")
            {
                IsDoubleShotEnabled = DoubleShotInformation.IsDoubleShotEnabled;
            }

            if (e.PropertyName == "Mode")
            {
                // Both flags are recomputed from one read of the mode event, keeping Auto and Max
                // mutually exclusive.
                IsDoubleShotAutoEnabled = DoubleShotInformation.Mode == ServiceHelper.MyMultiInterfaceMode.Auto;
                IsDoubleShotMaxEnabled = DoubleShotInformation.Mode == ServiceHelper.MyMultiInterfaceMode.Max;
            }

            // IsMoreThanOneConnected is read in InitValues and then follows these events.
            if (e.PropertyName == "IsMoreThanOneConnected")
            {
                IsMoreThanOneConnected = DoubleShotInformation.IsMoreThanOneConnected;
            }
        }
        void GameFastInformation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsEnabled")
            {
                IsGameFastEnabled = GameFastInformation.IsEnabled;
            }
            if (e.PropertyName == "IsAutoEnabled")
            {
                IsGameFastAutoEnabled = GameFastInformation.IsAutoEnabled;
            }
        }
        /// <summary>
        /// Maps each PriorityTbl property name to its mirror here; a renamed source property would
        /// silently stop updating because the names are string literals.
        /// </summary>
        void PriorityTbl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBWCEnabled")
            {
                IsBWCEnabled = PriorityTbl.IsBWCEnabled;
            }
            if (e.PropertyName == "IsAutoBWEnabled")
            {
                IsAutoBWEnabled = PriorityTbl.IsAutoBWEnabled;
            }
            if (e.PropertyName == "IsShowInactiveEnabled")
            {
                IsInactiveAppsEnabled = PriorityTbl.IsShowInactiveEnabled;
            }
        }


        /// <summary>
        /// Copies only the single VR value named by the event, leaving the other four untouched.
        /// </summary>
        void VRModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SSID")
            {
                SSID = VRInformation.VRModel.SSID;
            }
            if (e.PropertyName == "Password")
            {
                Password = VRInformation.VRModel.Password;
            }
            if (e.PropertyName == "QRImage")
            {
                QRImage = VRInformation.VRModel.QRImage;
            }
            if (e.PropertyName == "VRModeOn")
            {
                VRModeOn = VRInformation.VRModel.VRModeOn;
            }
            if (e.PropertyName == "VRStatusReady")
            {
                VRStatusReady = VRInformation.VRModel.VRStatusReady;
            }
        }


        /// <summary>
        /// Removes exactly the five handlers added in the constructor. Without this, each source's
        /// event keeps a delegate referring to this view model and keeps updating it after the view
        /// is gone.
        /// </summary>
        public override void Dispose()
        {
            PriorityTbl.PropertyChanged -= PriorityTbl_PropertyChanged;
            GameFastInformation.PropertyChanged -= GameFastInformation_PropertyChanged;
            DoubleShotInformation.PropertyChanged -= DoubleShotInformation_PropertyChanged;
            APTable.PropertyChanged -= APTable_PropertyChanged;
            VRInformation.VRModel.PropertyChanged -= VRModel_PropertyChanged;
        }
    }

}
