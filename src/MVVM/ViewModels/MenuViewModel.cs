/*
 * Drives the app's side menu. The constructor creates one RelayCommand per menu entry; most of
 * them call INavigationService.NavigateTo with a target view model type and a label, and the Help
 * entry opens the support address instead. The view model tracks the active page by storing the
 * type of each view model that the service reports through CurrentViewChange. It also starts an
 * asynchronous check that decides whether the Auto Overclocking entry is shown. The visibility of
 * the menu's text blocks is toggled by a command.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using Killer.Core;
using Killer.DataAccess;
using Killer.KStringDB;
using Killer.Services;

namespace Killer.MVVM.ViewModels
{
    public class MenuViewModel : ViewModel, INotifyPropertyChanged
    {
        private bool _areTextBlocksVisible;
        private Type _currentViewType;
        private INavigationService _navigationService;
        private bool _isAutoOverclockingPageVisible;

        /// <summary>
        /// Unlike setters that compare values first, this raises a change on every assignment,
        /// including the constructor's initial false.
        /// </summary>
        public bool AreTextBlocksVisible
        {
            get
            {
                return _areTextBlocksVisible;
            }
            set
            {
                _areTextBlocksVisible = value;
                OnPropertyChanged(nameof(AreTextBlocksVisible));
            }
        }

        /// <summary>
        /// Read-only from outside; NavigationService_CurrentViewChange writes the field directly
        /// and raises the change itself.
        /// </summary>
        public Type CurrentViewType
        {
            get { return _currentViewType; }
        }

        public ICommand ToggleTextBlocksVisibilityCommand { get; }
        public INavigationService NavigationService
        {
            get { return _navigationService; }
            set
            {
                _navigationService = value;
                OnPropertyChanged(nameof(NavigationService));
            }
        }

        public bool IsAutoOverclockingPageVisible
        {
            get { return _isAutoOverclockingPageVisible; }
            set
            {
                _isAutoOverclockingPageVisible = value;
                OnPropertyChanged(nameof(IsAutoOverclockingPageVisible));
            }
        }

        public RelayCommand NavigateDashboardCommand
        {
            get; set;
        }
        public RelayCommand NavigateSettingsCommand
        {
            get; set;
        }
        public RelayCommand NavigatePrioritizationEngineCommand
        {
            get; set;
        }
        public RelayCommand NavigateStatisticsCommand
        {
            get; set;
        }
        public RelayCommand NavigateDoubleShotCommand
        {
            get; set;
        }
        public RelayCommand NavigateInformationCommand
        {
            get; set;
        }

        public RelayCommand NavigateSmartAccessPointCommand
        {
            get; set;
        }

        public RelayCommand NavigateGameFastCommand
        {
            get; set;
        }
        public RelayCommand NavigateAIOCCommand
        {
            get; set;
        }

        public RelayCommand NavigateInfoCommand
        {
            get; set;
        }

        public RelayCommand NavigateHelpCommand
        {
            get; set;
        }

        public RelayCommand NavigateBluetoothCommand
        {
            get; set;
        }

        public RelayCommand NavigateAutoOverclockingCommand
        {
            get; set;
        }

        public MenuViewModel(INavigationService navService)
        {
            AreTextBlocksVisible = false;
            IsAutoOverclockingPageVisible = false;
            NavigationService = navService;
            // The handler is subscribed before the first NavigateTo, so any CurrentViewChange
            // raised by the initial Dashboard navigation already updates CurrentViewType.
            NavigationService.CurrentViewChange += NavigationService_CurrentViewChange;
            NavigationService.NavigateTo<DashboardViewModel>("Dashboard");

            // Every command built below uses a canExecute that returns true, so none of them ever
            // reports itself as unavailable.
            ToggleTextBlocksVisibilityCommand = new RelayCommand(o =>
            {
                ToggleTextBlocksVisibility();
            }, o => true);

            NavigateDashboardCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<DashboardViewModel>("Dashboard");
            }, o => true);

            NavigateSettingsCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<SettingsViewModel>("Settings");
            }, o => true);

            NavigatePrioritizationEngineCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<PrioritizationEngineViewModel>("Prioritization Engine");
            }, o => true);

            NavigateStatisticsCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<StatisticsViewModel>("Statistics");
            }, o => true);

            NavigateDoubleShotCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<DoubleShotViewModel>("Double Shot");
            }, o => true);

            NavigateSmartAccessPointCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<IntelligenceEngineViewModel>("Smart Access Point");
            }, o => true);

            NavigateGameFastCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<GameFastViewModel>("GameFast");
            }, o => true);

            NavigateInfoCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<InfoViewModel>("Information");
            }, o => true);

            NavigateHelpCommand = new RelayCommand(o =>
            {
                // UseShellExecute = true lets the operating system open the support address with
                // its default handler; without it, .NET tries to start the string as an
                // executable.
                Process.Start(new ProcessStartInfo(KStringDB.KStringDB.SupportURL_NoTranslation) { UseShellExecute = true });
            }, o => true);

            NavigateBluetoothCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<BlueToothViewModel>("BlueTooth");
            }, o => true);

            NavigateAutoOverclockingCommand = new RelayCommand(o =>
            {
                NavigationService.NavigateTo<AutoOverclockingViewModel>("Auto Overclocking");
            }, o => true);

            // Not awaited: the constructor returns while the check is still running, so
            // IsAutoOverclockingPageVisible keeps the false set above until the check finishes,
            // and errors are handled inside the method.
            CheckAutoOverclockingEligibilityAsync();
        }

        private void NavigationService_CurrentViewChange(object sender, ViewModel e)
        {
            // Only the runtime type is kept, not the instance, so CurrentViewType says which page
            // is active without holding a reference to its view model.
            _currentViewType = e.GetType();
            OnPropertyChanged(nameof(CurrentViewType));
        }

        private void ToggleTextBlocksVisibility()
        {
            AreTextBlocksVisible = !AreTextBlocksVisible;
        }

        /// <summary>
        /// Waits for ISOHelper to run its check, then copies its ShowOverclockingPage result; any
        /// exception from either step is logged and hides the page.
        /// </summary>
        private async System.Threading.Tasks.Task CheckAutoOverclockingEligibilityAsync()
        {
            try
            {
                await Globals.ISOHelper.CheckShowOverclockingPageAsync();
                IsAutoOverclockingPageVisible = Globals.ISOHelper.ShowOverclockingPage;
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendError($"MenuViewModel: Error checking Auto Overclocking eligibility - {ex}");
                IsAutoOverclockingPageVisible = false;
            }
        }

        /// <summary>
        /// Detaches the CurrentViewChange subscription, since the navigation service may outlive
        /// this view model.
        /// </summary>
        public override void Dispose()
        {
            // Detaches from whichever service NavigationService holds now, which is the one
            // subscribed in the constructor as long as the property has not been reassigned.
            NavigationService.CurrentViewChange -= NavigationService_CurrentViewChange;
        }
    }
}
