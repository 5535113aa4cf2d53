using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using static Killer.DataAccess.Globals;
using Killer.MVVM.Models;
using Killer.MVVM.Views;
using Killer.MVVM.ViewModels;
using Killer.Services;
using Microsoft.Extensions.DependencyInjection;
using UIUtils;
using static Killer.KStringDB.KStringDB;


namespace Killer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private IServiceProvider _serviceProvider;
        private MainWindow _curWindow;

        private bool _isClosing = false;
        SingleInstanceManager _instanceManager;
        const string KillerMutexName = @"Local\KillerAppMutex";

        public App()
        {
            IServiceCollection svcs = new ServiceCollection();
            ConfigureNavigationServices(svcs);
            _serviceProvider = svcs.BuildServiceProvider();
        }
        private void ConfigureNavigationServices(IServiceCollection services)
        {
            // The window comes from a factory so its DataContext is the singleton MainViewModel.
            // Resolving MainWindow twice returns the same window.
            services.AddSingleton(provider => new MainWindow { DataContext = provider.GetRequiredService<MainViewModel>() });
            services.AddSingleton<MainViewModel>();
            services.AddSingleton<MenuViewModel>();
            services.AddSingleton<DashboardViewModel>();
            services.AddSingleton<SettingsViewModel>();
            services.AddSingleton<StatisticsViewModel>();
            services.AddSingleton<DoubleShotViewModel>();
            services.AddSingleton<PrioritizationEngineViewModel>();
            services.AddSingleton<GameFastViewModel>();
            services.AddSingleton<IntelligenceEngineViewModel>();
            services.AddSingleton<AccessPointDataViewModel>();
            services.AddSingleton<InfoViewModel>();
            services.AddSingleton<BlueToothViewModel>();
            services.AddSingleton<AutoOverclockingViewModel>();
            services.AddSingleton<INavigationService, NavigationService>();
            // Navigation creates a new view model of the runtime Type for each visit through this
            // delegate, because a page's view disposes its view model when it unloads.
            services.AddSingleton<Func<Type, Killer.Core.ViewModel>>(serviceProvider => viewModelType => (Killer.Core.ViewModel)ActivatorUtilities.CreateInstance(serviceProvider, viewModelType));
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            UIUtils.StaticLogger.logger.SendInfo($"Killer Startup - Version {Assembly.GetExecutingAssembly().GetName().Version}");

            try
            {
                // -toast is only logged; startup continues as normal.
                if ((e.Args.Length > 0 && e.Args.Contains("-toast")) == true)
                    UIUtils.StaticLogger.logger.SendInfo("[Killer.exe] Toast Activated!!");

                bool isMinimized = e.Args.Length > 0 && e.Args.Contains("-minimized");

                // The instance check must run before MainWindow is resolved, so a duplicate never
                // builds its view models or window.
                if (isAlreadyRunning(isMinimized) == true)
                {
                    Shutdown();
                    return;
                }
                Killer.Toasts.ToastHelper.SetUpToastFramework(Assembly.GetExecutingAssembly().GetName().Name);

                _curWindow = _serviceProvider.GetRequiredService<MainWindow>();
                if (isMinimized == true)
                {
                    // For a tray start the window is shown, activated and hidden at once. Showing
                    // it once before hiding lets the window get its native handle.
                    _curWindow.WindowState = WindowState.Minimized;

                    // The lighting state is set before Show so it matches the hidden or active
                    // start.
                    MainHelper.InitializeAlririoLightEffect(UIUtils.UI_BOOT_STATE.AT_STATE_RUNNING_PICMODE_HIDDEN);
                    _curWindow.Show();
                    _curWindow.Activate();
                    _curWindow.Hide();
                }
                else
                {
                    MainHelper.InitializeAlririoLightEffect(UIUtils.UI_BOOT_STATE.AT_STATE_RUNNING_PICMODE_ACTIVE);
                    _curWindow.Show();
                }

                // base.OnStartup runs only after a successful launch. If anything above throws,
                // the error is logged and the app shuts down, which releases the mutex.
                base.OnStartup(e);
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendError("Exception occured within OnStartup - " + ex.Message);
                Shutdown();
            }
        }
        private bool isAlreadyRunning(bool isMinimized)
        {
            // A failed mutex create only starts the check below. Startup is refused just when
            // another process in this session runs the same executable path. A leftover or
            // same-named mutex from another program must not block launch.
            _instanceManager = new SingleInstanceManager(KillerMutexName);
            // mutex 생성 (신원 확인을 위해 미리 생성)
            if (_instanceManager.TryCreateMutex() == false) // false면 이미 실행 중
            {
                // 현재 프로세스 정보
                var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                // MainModule can be null or empty under a debugger. Then nothing can be compared,
                // so startup goes ahead rather than locking the user out.
                string currentExePath = currentProcess.MainModule?.FileName;
                // 디버그 모드(Visual Studio)에서 경로 취득 시 실패하는경우가 있음
                // => 경로가 취득되지 않으면 그대로 진행함.
                if (string.IsNullOrEmpty(currentExePath))
                {
                    StaticLogger.logger.SendWarn("$$ Could not determine current process executable path - allowing startup");
                    return false;

                }

                // 같은 이름의 프로세스들 검사
                bool foundLegitimateInstance = false;

                // Any failure while listing processes counts as "no duplicate". Startup goes on
                // and this copy runs even though the mutex is held.
                try
                {
                    // 모든 Killer 프로세스 찾기
                    var killerProcesses = System.Diagnostics.Process.GetProcesses()
                        .Where(p => p.ProcessName == currentProcess.ProcessName &&
                                   p.SessionId == currentProcess.SessionId && // 같은 세션인지 확인
                                   p.Id != currentProcess.Id) // 자기 자신 제외
                        .ToList();

                    StaticLogger.logger.SendVerbose($"$$ Found {killerProcesses.Count} processes with name '{currentProcess.ProcessName}' in session");

                    // 각 프로세스의 실행 파일 경로 비교
                    foreach (var process in killerProcesses)
                    {
                        // MainModule on a process of higher privilege can throw. That one process
                        // is skipped so the rest can still be checked.
                        try
                        {
                            string processExePath = process.MainModule?.FileName;

                            // The path comparison ignores case because Windows paths do. A renamed
                            // copy run from another folder counts as a separate program.
                            if (!string.IsNullOrEmpty(processExePath) &&
                                processExePath.Equals(currentExePath, StringComparison.OrdinalIgnoreCase))
                            {
                                // 같은 실행 파일의 다른 인스턴스 발견 (정상적인 중복 실행)
                                foundLegitimateInstance = true;
                                StaticLogger.logger.SendInfo($"$$ Verified legitimate instance found (PID: {process.Id})");

                                // 기존 창 활성화
                                // The lookup is by window title, which is the only handle
                                // available here. If MainTitle changes, the process-name title
                                // below is the fallback.
                                IntPtr hWnd = Win32APIs.FindWindow(null, KStringDB.KStringDB.MainTitle);
                                StaticLogger.logger.SendVerbose($"$$ Window handle = {hWnd}");
                                if (hWnd == IntPtr.Zero)
                                {
                                    // 일단 같은 이름으로 검색함
                                    // 나중에 MainTitle 변경하게되면 검색이 안됨.
                                    hWnd = Win32APIs.FindWindow(null, currentProcess.ProcessName);
                                    StaticLogger.logger.SendVerbose($"$$ Fallback window handle = {hWnd}");
                                }

                                if (hWnd != IntPtr.Zero)
                                {
                                    // A -minimized launch must not pull the running window
                                    // forward. This copy still exits.
                                    if (isMinimized == false)
                                    {
                                        // SW_RESTORE follows focus so a minimized window is
                                        // restored. Both results are only logged; this copy exits
                                        // whether or not activation worked.
                                        bool result = Win32APIs.SetForegroundWindow(hWnd);
                                        StaticLogger.logger.SendVerbose($"$$ SetForegroundWindow result = {result}");
                                        result = Win32APIs.ShowWindow(hWnd, Win32APIs.SW_RESTORE);
                                        StaticLogger.logger.SendVerbose($"$$ ShowWindowAsync result = {result}");
                                    }
                                    else
                                    {
                                        StaticLogger.logger.SendVerbose("$$ Skipping window activation due to -minimized flag");
                                    }
                                }
                                else
                                {
                                    StaticLogger.logger.SendInfo("$$ Find window failed for legitimate instance");
                                }

                                // One matching instance is enough to refuse startup, so the scan
                                // stops here.
                                break; // 하나만 찾으면 충분
                            }
                        }
                        catch (Exception ex)
                        {
                            // 특정 프로세스 정보 접근 실패 시 로그만 남기고 계속
                            // (다른 세션의 높은 권한 프로세스일 수 있음)
                            StaticLogger.logger.SendError($"Exception - Could not verify process {process.Id}: {ex.Message}");
                        }
                    }

                    // Mutex는 있는데 합법적인 인스턴스를 찾지 못한 경우
                    if (foundLegitimateInstance == false)
                    {
                        StaticLogger.logger.SendWarn("$$ Mutex exists but NO legitimate instance found");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    StaticLogger.logger.SendError("$$ Exception during instance verification: " + ex.Message);
                    // 예외 발생 시 그대로 진행
                    return false;
                }

                // The mutex is held and a same-path instance was found, so this copy must shut
                // down.
                return true; // 중복이 발견되면 프로그램은 더이상 진행하지 않도록 함
            } // if (_instanceManager.TryCreateMutex() == false) // false면 이미 실행 중
            else
            {
                // This copy created the mutex and keeps it until Application_Exit. Releasing it
                // earlier would let a second copy start.
                return false; // 현재 인스턴느는 유일하고, mutex는 유지해야 함.
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // _instanceManager is null when startup never reached the instance check, hence the
            // null-conditional call.
            _instanceManager?.ReleaseMutexAndCleanup();
            StaticLogger.logger.SendVerbose("Application_Exit completed");
        }
    }


    internal class ColorToSKColorConverter
    {
        public static SkiaSharp.SKColor GetSKColor(string resourceKey)
        {
            // Only a SolidColorBrush resource can be converted. A missing key or another brush
            // type gives Gray.
            if (System.Windows.Application.Current.Resources[resourceKey] is System.Windows.Media.SolidColorBrush solidColorBrush)
            {
                System.Windows.Media.Color wpfColor = solidColorBrush.Color;
                // Each channel is copied unchanged in 0–255, e.g. WPF #80FF0000 becomes
                // SKColor(255, 0, 0, 128).
                return new SkiaSharp.SKColor(wpfColor.R, wpfColor.G, wpfColor.B, wpfColor.A);
            }
            else
            {
                return SkiaSharp.SKColors.Gray; // Default to gray if the resource is not found or of the wrong type
            }
        }
    }
}
