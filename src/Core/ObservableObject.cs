using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Killer.Core
{
    public class ObservableObject : INotifyPropertyChanged
    {
        //This doesn't have a backing field so it is fine to be an event.  should never
        //be set by the tools we use, hence this would only be fired from us anyways
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills name when it is omitted. For example, a call with no argument
        /// inside a setter passes that property's name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged, only when the value really changes.
        /// </summary>
        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (!Equals(field, value))
            {
                field = value;
                OnPropertyChanged(name);
            }
        }
    }
}
