/*
 * Keeps a bindable list of wrappers in step with BluetoothInfo.BluetoothCollection. Each wrapper
 * adds an IsEditing flag to one BluetoothModel. Any change to the source collection clears the
 * list and rebuilds it in full on the UI dispatcher. Dispose removes the change handler.
 */
using Killer.Core;
using static Killer.DataAccess.Globals;
using Killer.KStringDB;
using Killer.MVVM.Models;
using SkiaSharp;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows;


namespace Killer.MVVM.ViewModels
{
    public class BlueToothViewModel : ViewModel
    {
        /// <summary>
        /// The lambda is kept in a field so that Dispose can remove the same delegate instance it
        /// added.
        /// </summary>
        private NotifyCollectionChangedEventHandler _collectionChangedHandler;

        public ObservableCollection<BluetoothModelWrapper> BluetoothDevices { get; set; }


        public override string ToString()
        {
            return KStringDB.KStringDB.BluetoothTitle;
        }

        private void UpdateWrapperCollection()
        {
            // The collection is created on first use only. Later rebuilds reuse the same instance,
            // so existing bindings stay attached.
            if (BluetoothDevices == null)
            {
                BluetoothDevices = new ObservableCollection<BluetoothModelWrapper>();
            }
            // Invoke runs the rebuild synchronously on the application's dispatcher thread, which
            // WPF requires for changes to a UI-bound collection.
            App.Current.Dispatcher.Invoke(() =>
            {
                // Every change rebuilds all wrappers. For example, a device marked as editing gets
                // a new wrapper with IsEditing false when any other device is added or removed.
                BluetoothDevices.Clear();
                foreach (var bluetoothModel in BluetoothInfo.BluetoothCollection)
                {
                    BluetoothDevices.Add(new BluetoothModelWrapper(bluetoothModel));
                }
            });
        }

        public BlueToothViewModel()
        {
            _collectionChangedHandler = (_, __) =>
            {
                UpdateWrapperCollection();
            };
            // The handler is attached before the first fill. This instance stays attached to the
            // collection until Dispose.
            BluetoothInfo.BluetoothCollection.CollectionChanged += _collectionChangedHandler;
            UpdateWrapperCollection();
        }

        public class BluetoothModelWrapper : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            private bool _isEditing;

            public BluetoothModel Device { get; set; }

            public bool IsEditing
            {
                get => _isEditing;
                set
                {
                    // The notification is raised only when the value really changes. Setting the
                    // same value twice raises nothing.
                    if (_isEditing != value)
                    {
                        _isEditing = value;
                        OnPropertyChanged(nameof(IsEditing));
                    }
                }
            }

            public BluetoothModelWrapper(BluetoothModel device)
            {
                Device = device;
            }

           

            /// <summary>
            /// CallerMemberName fills in the calling property's name when no name is passed.
            /// </summary>
            protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override void Dispose()
        {
            BluetoothInfo.BluetoothCollection.CollectionChanged -= _collectionChangedHandler;
        }
    }
}
