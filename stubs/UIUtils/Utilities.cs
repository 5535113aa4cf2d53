// Stand-ins for the utilities of the outside UIUtils assembly: StaticLogger (writes through
// System.Diagnostics.Trace), SingleInstanceManager (named Mutex), Win32APIs (user32/kernel32),
// RegistryHelper (Microsoft.Win32.Registry), AccessibilityHelper, IpcMessageHelper (registered
// window messages), TrayAppManager, and UIUtils.Logging.EtwLoggerFactory.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace UIUtils
{
    public class Logger
    {
        private readonly string _source;

        public Logger(string source)
        {
            _source = source;
        }

        private void Write(string level, string message)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{_source}] {level}: {message}");
        }

        public void SendInfo(string message)
        {
            Write("Info", message);
        }

        public void SendInfo(UIStateMessage message)
        {
            Write("Info", message.ToString());
        }

        public void SendError(string message)
        {
            Write("Error", message);
        }

        public void SendWarn(string message)
        {
            Write("Warn", message);
        }

        public void SendVerbose(string message)
        {
            Write("Verbose", message);
        }
    }

    public static class StaticLogger
    {
        public static Logger logger = new Logger("UI");
        public static Logger eTWForPDHS = new Logger("PDHS");
    }

    public class SingleInstanceManager
    {
        private readonly string _mutexName;
        private Mutex _mutex;
        private bool _owned;

        public SingleInstanceManager(string mutexName)
        {
            _mutexName = mutexName;
        }

        /// <summary>
        /// False when another instance already holds the mutex.
        /// </summary>
        public bool TryCreateMutex()
        {
            _mutex = new Mutex(true, _mutexName, out _owned);
            return _owned;
        }

        public void ReleaseMutexAndCleanup()
        {
            if (_mutex == null)
            {
                return;
            }
            if (_owned)
            {
                _mutex.ReleaseMutex();
                _owned = false;
            }
            _mutex.Dispose();
            _mutex = null;
        }
    }

    public static class Win32APIs
    {
        public const int SW_RESTORE = 9;

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetPhysicallyInstalledSystemMemory(out long TotalMemoryInKilobytes);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint RegisterWindowMessage(string lpString);
    }

    /// <summary>
    /// Reads values under HKEY_LOCAL_MACHINE; a missing key or value, or no registry at all,
    /// gives the default.
    /// </summary>
    public static class RegistryHelper
    {
        public enum DCAConsentRegistry
        {
            ON = 1
        }

        private const string ServiceParametersPath = @"SYSTEM\CurrentControlSet\Services\Killer Network Service\Parameters";
        private const string BluetoothDevicesPath = @"SYSTEM\CurrentControlSet\Services\BTHPORT\Parameters\Devices";

        public static T GetRegKeyValue<T>(string path, string name, T defaultValue)
        {
            try
            {
                if (!OperatingSystem.IsWindows())
                {
                    return defaultValue;
                }
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                {
                    object value = key?.GetValue(name);
                    if (value == null)
                    {
                        return defaultValue;
                    }
                    if (value is T typed)
                    {
                        return typed;
                    }
                    return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendWarn($"RegistryHelper - cannot read {path}\\{name}: {e.Message}");
                return defaultValue;
            }
        }

        /// <summary>
        /// 0 hides the overclocking page, 1 shows it, -1 (unset) leaves it to the platform check.
        /// </summary>
        public static int ShowOverclockingPage()
        {
            return GetRegKeyValue(ServiceParametersPath, "ShowOverclocking", -1);
        }

        public static DCAConsentRegistry GetConsentRegistry()
        {
            return (DCAConsentRegistry)GetRegKeyValue(ServiceParametersPath, "DCAConsent", 0);
        }

        /// <summary>
        /// Paired Bluetooth devices from the Bluetooth port driver's registry, keyed by the
        /// address as written there: (address, container id, name, class of device, LE class,
        /// driver number). "Classic" gives devices with a class of device, "LE" the others. A device
        /// without a ContainerId is its own container (its address key).
        /// </summary>
        public static Dictionary<string, (ulong, string, string, string, string, int)> GetCompleteClassicDeviceInfo(string kind)
        {
            var result = new Dictionary<string, (ulong, string, string, string, string, int)>();
            try
            {
                if (!OperatingSystem.IsWindows())
                {
                    return result;
                }
                using (RegistryKey devices = Registry.LocalMachine.OpenSubKey(BluetoothDevicesPath))
                {
                    if (devices == null)
                    {
                        return result;
                    }
                    foreach (string addressKey in devices.GetSubKeyNames())
                    {
                        if (!ulong.TryParse(addressKey, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ulong address))
                        {
                            continue;
                        }
                        using (RegistryKey device = devices.OpenSubKey(addressKey))
                        {
                            object cod = device?.GetValue("COD");
                            bool isClassic = cod != null;
                            if (isClassic != (kind == "Classic"))
                            {
                                continue;
                            }
                            string name = device.GetValue("Name") is byte[] nameBytes ? System.Text.Encoding.UTF8.GetString(nameBytes).TrimEnd('\0') : "";
                            string containerId = device.GetValue("ContainerId")?.ToString() ?? addressKey;
                            result[addressKey] = (address, containerId, name, cod?.ToString() ?? "0", "0", 0);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendWarn("RegistryHelper - cannot read Bluetooth devices: " + e.Message);
            }
            return result;
        }
    }

    public static class AccessibilityHelper
    {
        /// <summary>
        /// Focuses the first focusable, visible and enabled element below root (depth first).
        /// </summary>
        public static void FocusFirstFocusableChild(DependencyObject root)
        {
            UIElement first = FindFirstFocusable(root);
            if (first != null)
            {
                first.Focus();
                Keyboard.Focus(first);
            }
        }

        private static UIElement FindFirstFocusable(DependencyObject parent)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is UIElement element && element.Focusable && element.IsVisible && element.IsEnabled)
                {
                    return element;
                }
                UIElement found = FindFirstFocusable(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Receives registered window messages (sent by the tray app) on a window and raises
    /// IpcMessageReceived with the message's name.
    /// </summary>
    public class IpcMessageHelper
    {
        public event Action<string, IntPtr, IntPtr> IpcMessageReceived;

        private readonly Dictionary<int, string> _messages = new Dictionary<int, string>();

        public IpcMessageHelper(Window window)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle != IntPtr.Zero)
            {
                HwndSource.FromHwnd(handle)?.AddHook(WndProc);
            }
            else
            {
                window.SourceInitialized += (s, e) => HwndSource.FromHwnd(new WindowInteropHelper(window).Handle)?.AddHook(WndProc);
            }
        }

        public void RegisterMessage(string name)
        {
            uint id = Win32APIs.RegisterWindowMessage(name);
            if (id != 0)
            {
                _messages[(int)id] = name;
            }
            else
            {
                StaticLogger.logger.SendError("IpcMessageHelper - RegisterWindowMessage failed for " + name);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (_messages.TryGetValue(msg, out string name))
            {
                IpcMessageReceived?.Invoke(name, wParam, lParam);
                handled = true;
            }
            return IntPtr.Zero;
        }
    }

    /// <summary>
    /// The tray app is not installed here, so there is nothing to start.
    /// </summary>
    public static class TrayAppManager
    {
        public static void EnsureTrayAppRunning()
        {
            StaticLogger.logger.SendVerbose("TrayAppManager - no tray app installed");
        }
    }
}

namespace UIUtils.Logging
{
    /// <summary>
    /// Creates the logger handed to the overclocking SDK; it writes through Trace.
    /// </summary>
    public static class EtwLoggerFactory
    {
        public static ILogger Create()
        {
            return new TraceLogger();
        }

        private class TraceLogger : ILogger
        {
            public IDisposable BeginScope<TState>(TState state) where TState : notnull
            {
                return null;
            }

            public bool IsEnabled(LogLevel logLevel)
            {
                return logLevel != LogLevel.None;
            }

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                if (!IsEnabled(logLevel))
                {
                    return;
                }
                Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [SDK] {logLevel}: {formatter(state, exception)}");
            }
        }
    }
}
