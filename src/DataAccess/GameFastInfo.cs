/*
 * Holds the observable state of the GameFast feature for binding: enable flags, megabyte totals, a
 * paused-service count and a list of service rows. Each setter raises PropertyChanged only when
 * the incoming value differs from the stored one. The two megabyte setters clamp negative input to
 * zero. AddServiceToTable upserts rows by service name. The two Set methods update one local flag,
 * send both flags to the main helper and request fresh updates; only the auto flag is also written
 * to config.
 */
using Killer.MVVM.Models;
using Killer.MVVM.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using UIUtils;

namespace Killer.DataAccess
{
    /// <summary>
    /// Summary description for GameFastInfo.
    /// </summary>
    public class GameFastInfo : INotifyPropertyChanged
    {
        private bool _isEnabled;
        /// <summary>
        /// No code here derives this flag from the manual and auto flags; it is set independently.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value != _isEnabled)
                {
                    _isEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private bool _isManualEnabled;
        public bool IsManualEnabled
        {
            get { return _isManualEnabled; }
            set
            {
                if (value != _isManualEnabled)
                {
                    _isManualEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private bool _isAutoEnabled;
        public bool IsAutoEnabled
        {
            get { return _isAutoEnabled; }
            set
            {
                if (value != _isAutoEnabled)
                {
                    _isAutoEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private long _totalMB;
        /// <summary>
        /// Negative input is stored as 0. The change check compares the raw input, so setting -5
        /// while the value is already 0 still raises PropertyChanged.
        /// </summary>
        public long TotalMB
        {
            get { return _totalMB; }
            set
            {
                if (value != _totalMB)
                {
                    if (value >= 0)
                    {
                        _totalMB = value;
                    }
                    else
                    {
                        _totalMB = 0L;
                    }

                    NotifyPropertyChanged();
                }
            }
        }

        private long _MBSaved;
        /// <summary>
        /// Clamps like TotalMB: -1 is stored as 0, and a notification fires even when the stored
        /// value was already 0.
        /// </summary>
        public long MBSaved
        {
            get { return _MBSaved; }
            set
            {
                if (value != _MBSaved)
                {
                    if (value >= 0)
                    {
                        _MBSaved = value;
                    }
                    else
                    {
                        _MBSaved = 0L;
                    }

                    NotifyPropertyChanged();
                }
            }
        }

        private int _ServicesPaused;
        public int ServicesPaused
        {
            get { return _ServicesPaused; }
            set
            {
                if (value != _ServicesPaused)
                {
                    _ServicesPaused = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The setter is public, so the property can become null; AddServiceToTable rebuilds it in
        /// that case.
        /// </summary>
        public ObservableCollection<GameFastServiceModel> ServiceCollection { get; set; } = new ObservableCollection<GameFastServiceModel>();

        /// <summary>
        /// Matches on ServiceName with ordinal string equality. An existing row keeps its object so
        /// bindings stay attached, and only its state, description and paused flag are copied from
        /// newservice.
        /// </summary>
        public void AddServiceToTable(GameFastServiceModel newservice)
        {
            if (ServiceCollection == null)
            {
                ServiceCollection = new ObservableCollection<GameFastServiceModel>();
            }
            var foundService = ServiceCollection.FirstOrDefault(x => x.ServiceName == newservice.ServiceName);
            if (foundService == null)
            {
                ServiceCollection.Add(newservice);
            }
            else
            {
                // we've seen this service before
                foundService.ServiceState = newservice.ServiceState;
                foundService.Description = newservice.Description;
                foundService.IsPaused = newservice.IsPaused;

            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters pass no argument.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The local flag is set before the call so the helper receives the current auto flag
        /// alongside the new manual one. The manual flag is not written to config.
        /// </summary>
        public void SetManualEnabled(bool enabled)
        {
            StaticLogger.logger.SendVerbose($"GameFast SetManualEnabled {enabled}");
            IsManualEnabled = enabled;
            Globals.MainHelper.SetEnableGameFast(enabled, IsAutoEnabled);
            Globals.MainHelper.GetGameFastUpdates();
        }

        /// <summary>
        /// Updates the flag, informs the helper, persists the auto setting to config, then asks for
        /// updates, in that order.
        /// </summary>
        public void SetAutoEnabled(bool autoenabled)
        {
            StaticLogger.logger.SendVerbose($"GameFast SetAutoEnabled {autoenabled}");
            IsAutoEnabled = autoenabled;
            Globals.MainHelper.SetEnableGameFast(IsManualEnabled, autoenabled);
            ServiceHelper.SetConfigAttribute(KUIHelper.CONFIG_AUTOGAMEFASTENABLED, IsAutoEnabled);
            Globals.MainHelper.GetGameFastUpdates();
        }


    }


}
