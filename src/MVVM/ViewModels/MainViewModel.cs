/*
 * Holds the main window's state: it builds the menu view model from the injected navigation
 * service, registers itself globally and opens the dashboard when constructed. The load command
 * runs a process call in the background and maps its integer result onto three panel-visibility
 * flags. A busy flag keeps the command disabled until the call finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace Killer.MVVM.ViewModels;

public class MainViewModel : Core.ViewModel
{
  private Services.INavigationService _navigationService;

  public Services.INavigationService NavigationService
  {
    get => _navigationService;
    set
    {
      _navigationService = value;
      OnPropertyChanged(nameof(NavigationService));
    }
  }

  public MenuViewModel MenuViewModel { get; set; }
  
  public Core.RelayCommand MenuViewCommand { get; set; }

  private object _menuView;

  public object MenuView
  {
    get => _menuView;
    set => _menuView = value;
  }

  private List<Button> _tabItems = new List<Button>();

  public List<Button> TabItems
  {
    get => _tabItems;
    set => _tabItems = value;
  }

  private bool _showDisabledServicesGrid;

  public bool ShowDisabledServicesGrid
  {
    get => _showDisabledServicesGrid;
    set
    {
      if (_showDisabledServicesGrid == value)
        return;
      _showDisabledServicesGrid = value;
      OnPropertyChanged(nameof(ShowDisabledServicesGrid));
    }
  }

  public ICommand LoadInterfaceCommand { get; }

  private bool _showedDisabledServicesWindow;

  public bool ShowedDisabledServicesWindow
  {
    get => _showedDisabledServicesWindow;
    set
    {
      if (_showedDisabledServicesWindow == value) return;
      _showedDisabledServicesWindow = value;
      OnPropertyChanged(nameof(ShowedDisabledServicesWindow));
    }
  }

  private bool _showLoadingPanel;

  public bool ShowLoadingPanel
  {
    get => _showLoadingPanel;
    set
    {
      if (_showLoadingPanel == value) return;
      _showLoadingPanel = value;
      OnPropertyChanged(nameof(ShowLoadingPanel));
    }
  }

  private bool _showFinishLoadingAppPanel = true;

  public bool ShowFinishLoadingAppPanel
  {
    get => _showFinishLoadingAppPanel;
    set
    {
      if (_showFinishLoadingAppPanel == value)
        return;
      _showFinishLoadingAppPanel = value;
      OnPropertyChanged(nameof(ShowFinishLoadingAppPanel));
    }
  }

  private bool _isLoadingInterface;

  public bool IsLoadingInterface
  {
    get => _isLoadingInterface;
    set
    {
      if (_isLoadingInterface == value)
        return;
      _isLoadingInterface = value;
      OnPropertyChanged(nameof(IsLoadingInterface));
      // Makes WPF re-run CanExecute on all commands, so the load command's button disables and
      // re-enables as this flag changes.
      CommandManager.InvalidateRequerySuggested();
    }
  }

  public MainViewModel(Services.INavigationService navService)
  {
    NavigationService = navService;

    MenuViewModel = new MenuViewModel(navService);
    MenuView = MenuViewModel;

    // Stored in a global field so other code can reach this instance; a later construction
    // overwrites it.
    DataAccess.Globals.mainViewModel = this;

    // CanExecute reads IsLoadingInterface, so a second load cannot start while one is running.
    LoadInterfaceCommand = new Core.RelayCommand(ExecuteLoadInterface, (_) => !IsLoadingInterface);

    // Runs last in the constructor, after the menu and the command exist, so the dashboard is the
    // first page shown.
    NavigationService.NavigateTo<DashboardViewModel>("Dashboard");
  }

  /// <summary>
  /// Uses async void to fit the command's handler signature; exceptions are caught here because no
  /// caller can observe them.
  /// </summary>
  private async void ExecuteLoadInterface(object a)
  {
    try
    {
      IsLoadingInterface = true;
      ShowFinishLoadingAppPanel = false;
      ShowLoadingPanel = true;

      // Task.Run keeps the process call off the UI thread; the flag updates after the await
      // continue on the caller's context.
      var result = await Task.Run(() => DataAccess.Globals.MainHelper.CallProcess());

      // A result of 0 hides the loading panel and the grid; -2 shows the grid and the finish
      // panel; any other value hides all three.
      if (result == 0)
      {
        ShowLoadingPanel = false;
        ShowDisabledServicesGrid = false;
      }
      else if (result == -2)
      {
        ShowLoadingPanel = false;
        ShowDisabledServicesGrid = true;
        ShowFinishLoadingAppPanel = true;
      }
      else
      {
        ShowLoadingPanel = false;
        ShowDisabledServicesGrid = false;
        ShowFinishLoadingAppPanel = false;
      }
    }
    catch (Exception ex)
    {
      UIUtils.StaticLogger.logger.SendWarn("Exception: " + ex.Message);
      ShowLoadingPanel = false;
    }
    finally
    {
      // Runs after success, an unexpected result or an exception, so the command becomes available
      // again in every case.
      IsLoadingInterface = false;
    }
  }

  public override void Dispose()
  {
   
  }
}
