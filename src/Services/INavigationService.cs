/*
 * Contract for switching the current view model by type and name, optionally with a tab index,
 * with an event for view changes.
 */
using Killer.Core;
using System;

namespace Killer.Services
{
    public interface INavigationService
    {
        void NavigateTo<T>(string name, int tab) where T : Killer.Core.ViewModel;
        event EventHandler<Killer.Core.ViewModel> CurrentViewChange;
        Killer.Core.ViewModel CurrentView { get; }
        void NavigateTo<T>(string name) where T : Killer.Core.ViewModel;
    }
}
