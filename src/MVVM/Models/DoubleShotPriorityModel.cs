/*
 * Bindable row pairing a priority, an interface model and a category name with four selection
 * flags for interface positions 0 to 3. Each flag setter stores the value and raises
 * PropertyChanged with that flag's own name, but only when the value actually changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Killer.MVVM.Models
{
    public class DoubleShotPriorityModel : INotifyPropertyChanged
    {
        /// <summary>
        /// These three are plain auto-properties without change notification, so a binding does not
        /// see them change after it first reads them.
        /// </summary>
        public int Priority { get; set; }
        public DoubleShotInterfaceModel InterfaceModel { get; set; }
        public string CategoryName { get; set; }

        private bool _ifaceIndex0Selected = false;
        public bool ifaceIndex0Selected
        {
            get
            {
                return _ifaceIndex0Selected;
            }

            set
            {
                // Setting a flag to its current value raises no event.
                if (this._ifaceIndex0Selected != value)
                {
                    _ifaceIndex0Selected = value;
                    // The name is passed explicitly and must match the property name exactly, or
                    // bindings listening for that property miss the change.
                    NotifyPropertyChanged("ifaceIndex0Selected");
                }
            }
        }

        private bool _ifaceIndex1Selected = false;
        public bool ifaceIndex1Selected
        {
            get
            {
                return _ifaceIndex1Selected;
            }

            set
            {
                if (this._ifaceIndex1Selected != value)
                {
                    _ifaceIndex1Selected = value;
                    NotifyPropertyChanged("ifaceIndex1Selected");
                }
            }
        }

        private bool _ifaceIndex2Selected = false;
        public bool ifaceIndex2Selected
        {
            get
            {
                return _ifaceIndex2Selected;
            }

            set
            {
                if (this._ifaceIndex2Selected != value)
                {
                    _ifaceIndex2Selected = value;
                    NotifyPropertyChanged("ifaceIndex2Selected");
                }
            }
        }

        private bool _ifaceIndex3Selected = false;
        public bool ifaceIndex3Selected
        {
            get
            {
                return _ifaceIndex3Selected;
            }

            set
            {
                if (this._ifaceIndex3Selected != value)
                {
                    _ifaceIndex3Selected = value;
                    NotifyPropertyChanged("ifaceIndex3Selected");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers, the null-conditional call does nothing; when the name is omitted,
        /// CallerMemberName supplies the calling member's name.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
