using System;
using System.Windows;
using Killer.Core;
using Killer.MVVM.ViewModels;

namespace Killer.Services
{
    /// <summary>
    /// Holds the current page view model and title. Every NavigateTo call asks the factory for a
    /// view model of the requested type.
    /// </summary>
    public class NavigationService : ObservableObject, INavigationService
    {
        private readonly IServiceProvider _serviceProvider;
        #pragma warning disable CS0067
        public event EventHandler<ViewModel> CurrentViewChange;
        #pragma warning restore CS0067

        private ViewModel _currentView;
        private System.Func<Type, ViewModel> _viewModelFactory;
        private string _title;

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged();
            }
        }
        public ViewModel CurrentView
        {
            get { return _currentView; }
            // Private Setter is nessecary because this is called from the viewModel - and that causes a circular assignment
            private set
            {
                // The page left behind is disposed; a view that shows the new page in its place
                // never unloads to do it.
                _currentView?.Dispose();
                _currentView = value;
                // PropertyChanged fires before CurrentViewChange, so bindings update before event
                // subscribers run.
                OnPropertyChanged(nameof(CurrentView));
                //Notify anyone who cares that CurrentView has changed
                CurrentViewChange?.Invoke(this, _currentView);
            }
        }

        public NavigationService(System.Func<Type, ViewModel> viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public void NavigateTo<TViewModel>(string name) where TViewModel : ViewModel
        {
            ViewModel viewModel = _viewModelFactory.Invoke(typeof(TViewModel));
            CurrentView = viewModel;
            Title = name;
        }

        public void NavigateTo<TViewModel>(string name, int tab) where TViewModel : ViewModel
        {
            ViewModel viewModel = _viewModelFactory.Invoke(typeof(TViewModel));
            CurrentView = viewModel;
            Title = name;

            // Only view models implementing ITabbedViewModel take the tab index; for others, tab
            // is ignored. CurrentView is assigned first so the index lands on the new view model.
            if (CurrentView is ITabbedViewModel vm)
            {
                vm.SetSelectedTabIndex(tab);
            }
        }
    }
}
