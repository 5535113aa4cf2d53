/*
 * Mirrors the shared Globals.DoubleShotInformation object into bindable properties. The
 * constructor first copies its current values, then listens for its PropertyChanged events and for
 * changes to its interface list, and copies each changed value again. SetupModes turns the Mode
 * value into three flags plus IsUserModifyManualEnabled, which requires Double Shot to be enabled
 * and the mode to be Manual. Changes are also reported under the name "ResetGridWidths". Dispose
 * removes both subscriptions.
 */
using System;
using Killer.Core;
using Killer.DataAccess;
using Killer.KStringDB;
using Killer.MVVM.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using static UIUtils.ServiceHelper;
using System.Collections.Specialized;

namespace Killer.MVVM.ViewModels
{
    public class DoubleShotViewModel : ViewModel, INotifyPropertyChanged
    {
        private string _ErrorPopupMessage = "";
        /// <summary>
        /// Starts true, but the constructor replaces it at once with Is24H2LocationOff, so from
        /// then on this flag follows that source value.
        /// </summary>
        private bool _ShowErrorPopup = true;

        /// <summary>
        /// These properties refer to the same DoubleShotInformation object and the same collection
        /// instances that Globals holds, not to copies, so edits made through either side are
        /// visible to both.
        /// </summary>
        public DoubleShotInfo DoubleShotInfo { get; set; }
        public override String ToString() { return KStringDB.KStringDB.DoubleShotTitle; }
        public ObservableCollection<DoubleShotPriorityModel> DoubleShotPriorityList { get; set; }
        public ObservableCollection<DoubleShotInterfaceModel> DoubleShotInterfaceList { get; set; }
        /// <summary>
        /// Each setter here first compares with the stored value and raises a change only when the
        /// value differs, so when the Globals handler assigns an unchanged value, no extra
        /// notification is raised.
        /// </summary>
        public string ErrorPopupMessage
        {
            get => _ErrorPopupMessage;
            set
            {
                if (value != _ErrorPopupMessage)
                {
                    _ErrorPopupMessage = value;
                    NotifyPropertyChanged();
                }
            }
        }
        public bool ShowErrorPopup
        {
            get => _ShowErrorPopup;
            set
            {
                if (value != _ShowErrorPopup)
                {
                    _ShowErrorPopup = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private bool _isDbsEnabled = true;
        public bool IsDoubleShotEnabled
        {
            get => _isDbsEnabled;
            set
            {
                if (value != _isDbsEnabled)
                {
                    _isDbsEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private bool _isDbsAutoModeEnabled;
        public bool IsDoubleShotAutoModeEnabled
        {
            get => _isDbsAutoModeEnabled;
            set
            {
                if (value != _isDbsAutoModeEnabled)
                {
                    _isDbsAutoModeEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private bool _isDbsMaxEnabled;
        public bool IsDoubleShotMaxModeEnabled
        {
            get => _isDbsMaxEnabled;
            set
            {
                if (value != _isDbsMaxEnabled)
                {
                    _isDbsMaxEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private bool _isDbsManualEnabled;
        public bool IsDoubleShotManualModeEnabled
        {
            get => _isDbsManualEnabled;
            set
            {
                if (value != _isDbsManualEnabled)
                {
                    _isDbsManualEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private bool _isMoreThanOneConnected;
        public bool IsMoreThanOneConnected
        {
            get => _isMoreThanOneConnected;
            set
            {
                if (value != _isMoreThanOneConnected)
                {
                    _isMoreThanOneConnected = value;
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// True only when Double Shot is enabled and the mode is Manual; both SetupModes and the
        /// IsDoubleShotEnabled branch of the handler recompute it, because either input can change
        /// on its own.
        /// </summary>
        private bool _isUserModifyManualEnabled;
        public bool IsUserModifyManualEnabled
        {
            get => _isUserModifyManualEnabled;
            set
            {
                if (value != _isUserModifyManualEnabled)
                {
                    _isUserModifyManualEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so each setter raises a
        /// change for itself through the base OnPropertyChanged.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "") { OnPropertyChanged(propertyName); }
        public DoubleShotViewModel()
        {
            this.DoubleShotInfo = Globals.DoubleShotInformation;
            this.DoubleShotPriorityList = Globals.DoubleShotInformation.DblShotPriorities;
            this.DoubleShotInterfaceList = Globals.DoubleShotInformation.DblShotInterfaces;
            IsMoreThanOneConnected = Globals.DoubleShotInformation.IsMoreThanOneConnected;
            // IsDoubleShotEnabled must be set before SetupModes below, because SetupModes combines
            // it with the Manual flag to compute IsUserModifyManualEnabled.
            IsDoubleShotEnabled = Globals.DoubleShotInformation.IsDoubleShotEnabled;
            ErrorPopupMessage = Globals.DoubleShotInformation.ErrorMsg;
            ShowErrorPopup = Globals.DoubleShotInformation.Is24H2LocationOff;

            // Both subscriptions keep this instance reachable from the shared Globals object until
            // Dispose removes them.
            Globals.DoubleShotInformation.PropertyChanged += DoubleShotInformation_PropertyChanged;
            DoubleShotInterfaceList.CollectionChanged += DoubleShotInterfaceList_CollectionChanged;

            SetupModes();
        }

        private void DoubleShotInterfaceList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // "ResetGridWidths" is not declared as a property in this class; it is raised only as
            // a signal name for listeners that watch for that string.
            NotifyPropertyChanged("ResetGridWidths");
        }

        /// <summary>
        /// The branches are checked independently, and each one reads its value again from Globals
        /// instead of taking it from the event arguments.
        /// </summary>
        private void DoubleShotInformation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Mode")
            {
                SetupModes();
            }

            if (e.PropertyName == "IsMoreThanOneConnected")
            {
                IsMoreThanOneConnected = Globals.DoubleShotInformation.IsMoreThanOneConnected;
                NotifyPropertyChanged("ResetGridWidths");
            }

            if (e.PropertyName == "IsDoubleShotEnabled")
            {
                IsDoubleShotEnabled = Globals.DoubleShotInformation.IsDoubleShotEnabled;
                // Example: in Manual mode, when Double Shot is switched off, this becomes false
                // even though Mode itself did not change.
                IsUserModifyManualEnabled = IsDoubleShotEnabled && IsDoubleShotManualModeEnabled;
            }

            if (e.PropertyName == "ErrorMsg")
            {
                ErrorPopupMessage = Globals.DoubleShotInformation.ErrorMsg;
            }

            if (e.PropertyName == "Is24H2LocationOff")
            {
                ShowErrorPopup = Globals.DoubleShotInformation.Is24H2LocationOff;
            }

            // Raised after every change reported by DoubleShotInformation, including names not
            // handled above, so an IsMoreThanOneConnected change sends this signal twice.
            NotifyPropertyChanged("ResetGridWidths");
        }

        private void SetupModes()
        {
            // Mode is compared with three distinct values, so at most one flag can be true; any
            // other Mode value leaves all three false and also clears IsUserModifyManualEnabled.
            IsDoubleShotAutoModeEnabled = Globals.DoubleShotInformation.Mode == MyMultiInterfaceMode.Auto;
            IsDoubleShotManualModeEnabled = Globals.DoubleShotInformation.Mode == MyMultiInterfaceMode.Manual;
            IsDoubleShotMaxModeEnabled = Globals.DoubleShotInformation.Mode == MyMultiInterfaceMode.Max;
            IsUserModifyManualEnabled = IsDoubleShotEnabled && IsDoubleShotManualModeEnabled;
        }

        public override void Dispose()
        {
            Globals.DoubleShotInformation.PropertyChanged -= DoubleShotInformation_PropertyChanged;
            DoubleShotInterfaceList.CollectionChanged -= DoubleShotInterfaceList_CollectionChanged;
        }
    }
}
