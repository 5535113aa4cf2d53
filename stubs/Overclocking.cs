// Stand-in for the outside overclocking helper SDK (Overclocking.Plugin.ClientSDK.v1 and its
// Enums/DataObjects) and its IPC channel (Intel.IntelConnect.IPC.Sdk.v1). The helper service
// is not running on this machine: the channel never connects, and the API reports
// HELPERSERVICE_NOT_RUNNING. Settings given to the API are kept in memory.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Intel.IntelConnect.IPC.Sdk.v1;
using Microsoft.Extensions.Logging;
using Overclocking.Plugin.ClientSDK.v1.DataObjects;
using Overclocking.Plugin.ClientSDK.v1.Enums;

namespace Intel.IntelConnect.IPC.Sdk.v1
{
    public interface ISDKClientChannel : IDisposable
    {
        event Action OnDisconnect;
        Task<bool> ConnectAsync();
    }
}

namespace Overclocking.Plugin.ClientSDK.v1.Enums
{
    public enum SystemCompatibilityFlags : ulong
    {
        SYSTEM_UNCHECKED = 0,
        UCODE_UNPATCHED = 1UL << 0,
        UCODE_UNPATCHABLE = 1UL << 1,
        WINDOWS_UNPATCHED = 1UL << 2,
        WINDOWS_UNPATCHABLE = 1UL << 3,
        NO_UV_PROTECTION = 1UL << 4,
        VBS_ENABLED = 1UL << 5,
        IPF_INVALID_VERSION = 1UL << 6,
        IPF_ERROR = 1UL << 7,
        IPF_NOT_RUNNING = 1UL << 8,
        HELPERSERVICE_NOT_RUNNING = 1UL << 9,
        IPF_REBOOT_REQUIRED = 1UL << 10,
        INVALID_PLATFORM = 1UL << 11,
        ISO_NOT_SUPPORTED = 1UL << 12,
        HARDWARE_OC_LOCKED = 1UL << 13,
        NON_INTEL_SYSTEM_DETECTED = 1UL << 14,
        UNDEFINED = 1UL << 63
    }
}

namespace Overclocking.Plugin.ClientSDK.v1.DataObjects
{
    public class AutoOCPlatformEligibility
    {
        public string HWSKU { get; set; }
        public bool? IsUPVEnabled { get; set; }
        public string IPFVersion { get; set; }
        public string XTUVersion { get; set; }
        public bool IsISOSupportedSystem { get; set; }
        public List<SystemCompatibilityFlags> CompatibilityFlags { get; set; }
    }

    public class AutoOCResult
    {
        public bool IsInitSuccess { get; set; }
        public bool IsCurrentOCOperationSuccess { get; set; }
        public List<SystemCompatibilityFlags> SystemCompatibilityFlags { get; set; }
    }

    public class MonitorData
    {
        public double? MonitorValue { get; set; }
    }

    public class AutoOCPageData
    {
        public MonitorData PCoreFreq { get; set; }
        public MonitorData ECoreFreq { get; set; }
        public MonitorData CpuUtilization { get; set; }
        public MonitorData PackageTDP { get; set; }
        public MonitorData PackageTemp { get; set; }
        public bool IsIsoOn { get; set; }
    }

    public class OCBenchmarkData
    {
        public decimal score { get; set; }
        public DateTime LastRun { get; set; }
    }
}

namespace Overclocking.Plugin.ClientSDK.v1
{
    public class OverclockingApi
    {
        private const string NotRunningReason = "Helper service not running";
        private const int NotRunningCode = -1;

        private static readonly Dictionary<string, int> _settings = new Dictionary<string, int>();

        public OverclockingApi(ISDKClientChannel channel)
        {
        }

        public static ISDKClientChannel CreateSdkChannel(ILogger logger)
        {
            return new SdkClientChannel(logger);
        }

        private static List<SystemCompatibilityFlags> NotRunningFlags()
        {
            return new List<SystemCompatibilityFlags>() { SystemCompatibilityFlags.HELPERSERVICE_NOT_RUNNING };
        }

        public Task<AutoOCPlatformEligibility> GetPlatformCompatibilityAsync()
        {
            return Task.FromResult(new AutoOCPlatformEligibility()
            {
                IsISOSupportedSystem = false,
                CompatibilityFlags = NotRunningFlags()
            });
        }

        public Task<AutoOCResult> TurnOnAutoOverclockingAsync()
        {
            return Task.FromResult(new AutoOCResult() { SystemCompatibilityFlags = NotRunningFlags() });
        }

        public Task<AutoOCResult> TurnOffOverclockingAsync()
        {
            return Task.FromResult(new AutoOCResult() { SystemCompatibilityFlags = NotRunningFlags() });
        }

        /// <summary>
        /// No data can come; the failure callback is told at once.
        /// </summary>
        public Task RegisterAutoOverclockingEventAsync(Action<AutoOCPageData> onData, Action<string, int> onFailure)
        {
            onFailure?.Invoke(NotRunningReason, NotRunningCode);
            return Task.CompletedTask;
        }

        public Task UnregisterAutoOverclockingEventAsync()
        {
            return Task.CompletedTask;
        }

        public Task RegisterBenchmarkingEventAsync(Action<OCBenchmarkData> onData, Action<string, int> onFailure)
        {
            onFailure?.Invoke(NotRunningReason, NotRunningCode);
            return Task.CompletedTask;
        }

        public Task UnregisterBenchmarkingEventAsync()
        {
            return Task.CompletedTask;
        }

        public Task<int> GetSettingValueAsync(string name, int defaultValue)
        {
            lock (_settings)
            {
                return Task.FromResult(_settings.TryGetValue(name, out int value) ? value : defaultValue);
            }
        }

        public Task<bool> AddUpdateSettingAsync(string name, int value)
        {
            lock (_settings)
            {
                _settings[name] = value;
            }
            return Task.FromResult(true);
        }

        private class SdkClientChannel : ISDKClientChannel
        {
            private readonly ILogger _logger;

            public event Action OnDisconnect;

            public SdkClientChannel(ILogger logger)
            {
                _logger = logger;
            }

            public Task<bool> ConnectAsync()
            {
                _logger?.LogWarning(NotRunningReason);
                return Task.FromResult(false);
            }

            public void Dispose()
            {
            }
        }
    }
}
