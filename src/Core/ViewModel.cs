/*
 * Base view model: change notification plus a required Dispose.
 */
using System;
using Windows.UI.Popups;

namespace Killer.Core
{
    public abstract class ViewModel : ObservableObject, IDisposable
    {
        public abstract void Dispose();
    }
}
