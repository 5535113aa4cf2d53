/*
 * Connects to an overclocking helper service through a shared singleton connection, checks whether
 * the platform is compatible, and feeds live monitoring and benchmark results into
 * AutoOverclockModel on the WPF dispatcher thread. Incompatibility flags are looked up in a
 * dictionary built by the constructor, and the matching texts are copied into
 * AutoOverclockErrorModel together with the version details gathered during the compatibility
 * check. The static _client is shared by all instances: a successful connection sets it, and the
 * connection-lost handler clears it. Until a connection exists, the page methods that dereference
 * _client throw, and their own catch blocks log the failure. The highest core frequency seen and
 * the last two benchmark scores are saved as config attributes so they survive restarts, with -1
 * meaning nothing has been recorded.
 */
#nullable enable
using Killer.MVVM.Models;
using Overclocking.Plugin.ClientSDK.v1;
using Overclocking.Plugin.ClientSDK.v1.DataObjects;
using Overclocking.Plugin.ClientSDK.v1.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using UIUtils;

namespace Killer.DataAccess
{
    public class ISOHelper
    {
        /// <summary>
        /// False when the connection fails, when the check throws, or when the compatibility flags
        /// contain INVALID_PLATFORM; true otherwise, including when the service returns no flag
        /// list at all.
        /// </summary>
        public bool IsPlatformSkuOCEligible { get; private set; }
        /// <summary>
        /// Set only by CheckShowOverclockingPageAsync. A registry value of 0 or 1 forces it off or
        /// on; any other value makes it copy IsPlatformSkuOCEligible.
        /// </summary>
        public bool ShowOverclockingPage { get; private set; }

        public AutoOverclockModel AutoOverclockModel { get; set; }
        public AutoOverclockErrorModel AutoOverclockErrorModel { get; set; }

        /// <summary>
        /// Static, so a reconnect or disconnect seen by any instance changes the client for every
        /// instance. It is null until ConnectToHelperServiceAsync succeeds and goes back to null
        /// when the connection is lost.
        /// </summary>
        public static OverclockingApi? _client = null;
        /// <summary>
        /// Highest P-core or E-core frequency seen so far, or -1 when none is known. It is loaded
        /// from config in the constructor and written back on every live sample.
        /// </summary>
        private double _PEcoreMax;
        /// <summary>
        /// Most recent benchmark score, or decimal.MinusOne when none exists, saved under
        /// ISOLastBenchmarkValue; the second-last score below follows the same rule under its own
        /// key.
        /// </summary>
        public decimal _lastBenchmarkValue;
        public decimal _secondLastBenchmarkValue;

        /// <summary>
        /// Keyed by a SystemCompatibilityFlags value cast to ulong; ulong.MaxValue is reserved for
        /// the helper-service-not-running popup. The constructor fills it, and it stays null only
        /// if building the dictionary throws.
        /// </summary>
        private Dictionary<ulong, ErrorMessagesModel> _errMsgDictionary = null!;
        /// <summary>
        /// This field and the next four cache details from the latest compatibility check for the
        /// error popup, where a null value is shown as "-". _biosUPV holds either "Enabled" or
        /// null.
        /// </summary>
        private string? _hwSku = null;
        private string? _killerVersion = null;
        private string? _ipfVersion = null;
        private string? _biosUPV = null;
        private string? _xtuVersion = null;

        /// <summary>
        /// The exact delegate subscribed to OnConnectionLost, kept so it can be removed before a
        /// reconnect; removing a new lambda with the same body would not match the subscribed one.
        /// </summary>
        private Action? disconnectHandler;
        /// <summary>
        /// Set by the connection-lost handler; it tells ConnectToHelperServiceAsync to reset the
        /// singleton connection before connecting again.
        /// </summary>
        private bool _isDisconnected;

        public ISOHelper()
        {
            _isDisconnected = false;
            // Assembly version string, later shown in the error popup's version field.
            _killerVersion = Assembly.GetExecutingAssembly().GetName().Version!.ToString();
            // Built before anything can call BuildErrorModel, since every error path looks texts
            // up in this dictionary.
            BuildErrorMessagesDictionary();
            AutoOverclockModel = new AutoOverclockModel();
            AutoOverclockErrorModel = new AutoOverclockErrorModel();

            // The default string "-1" makes a missing key parse to -1, the same value an
            // unparsable entry is given. For example, a stored "4800" gives 4800.0 and "abc" gives
            // -1.
            if (!double.TryParse(UIUtils.ServiceHelper.GetConfigAttributeString("ISOMaxPECoreFrequency", "-1"), out _PEcoreMax))
                _PEcoreMax = -1;

            // A missing key or a bad value both end up as decimal.MinusOne, the "no benchmark yet"
            // marker that UpdateDataAsync and UpdatBenchmarkDataAsync test for.
            if (decimal.TryParse(UIUtils.ServiceHelper.GetConfigAttributeString("ISOLastBenchmarkValue", "-1"), out decimal lastBenchmark))
                _lastBenchmarkValue = lastBenchmark;
            else
                _lastBenchmarkValue = decimal.MinusOne;
            if (decimal.TryParse(UIUtils.ServiceHelper.GetConfigAttributeString("ISOSecondLastBenchmarkValue", "-1"), out decimal secondLastBenchmark))
                _secondLastBenchmarkValue = secondLastBenchmark;
            else
                _secondLastBenchmarkValue = decimal.MinusOne;
        }

        /// <summary>
        /// Resets the page flags, then either runs the compatibility check and subscription or,
        /// when there is no client, shows the helper-service popup. Any exception ends in the
        /// unknown-error popup.
        /// </summary>
        public async Task InitializePageAsync()
        {
            try
            {
                // Clearing IsPageDataReady lets the first live sample after this load set the
                // always-on tooltip in UpdateDataAsync.
                AutoOverclockModel.IsPageDataReady = false;
                AutoOverclockModel.IsToggleAutoOCInProgress = false;
                AutoOverclockModel.ShowAutoOCButtonError = false;
                AutoOverclockModel.ShowErrorPopup = false;
                AutoOverclockModel.IsBenchmarkInProgress = false;
                if (_client is not null)
                {
                    // Awaited before the always-on setting is read, so the compatibility popup
                    // state and the live-data subscription are in place before the tooltip is
                    // computed.
                    await DisplayCompatibilityIssuesAsync();
                    AutoOverclockModel.IsISOAlwaysOn = await GetAlwaysOnSettingValueAsync();
                    // The always-on tooltip appears only when the setting is on and overclocking
                    // is currently running. IsOverclockingOn is set by the first data update; if
                    // that has not arrived yet, the update sets the tooltip itself.
                    AutoOverclockModel.ShowAlwaysOnToolTip = AutoOverclockModel.IsISOAlwaysOn && AutoOverclockModel.IsOverclockingOn;
                }
                else
                {
                    UIUtils.StaticLogger.logger.SendError("ISOHelper: Unable to establish client connection");
                    await ShowHelperServiceNotRunningPopUpAsync();
                }
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper : Unable to Initialize page - {e}");
                // Shows the UNDEFINED texts and marks the page ready, so a failure still produces
                // a visible popup.
                ShowUnknownErrorPopup();
            }
        }

        /// <summary>
        /// Caches the SKU and version fields, then splits on IsISOSupportedSystem. A supported
        /// system subscribes to live data. An unsupported system with flags fills the error popup.
        /// An unsupported system with a null flag list takes neither branch, so IsPageDataReady and
        /// ShowErrorPopup keep the values they already had.
        /// </summary>
        public async Task DisplayCompatibilityIssuesAsync()
        {
            try
            {
                AutoOCPlatformEligibility platformEligibilityResult = await _client!.GetPlatformCompatibilityAsync();
                _hwSku = platformEligibilityResult.HWSKU;
                // IsUPVEnabled is a nullable bool; only true becomes "Enabled", while false and
                // null both become null and are shown as "-".
                _biosUPV = (platformEligibilityResult.IsUPVEnabled is not null && platformEligibilityResult.IsUPVEnabled.Value) ? "Enabled" : null;
                _ipfVersion = platformEligibilityResult.IPFVersion;
                _xtuVersion = platformEligibilityResult.XTUVersion;

                if (platformEligibilityResult.IsISOSupportedSystem)
                {
                    AutoOverclockModel.ShowErrorPopup = false;
                    // IsPageDataReady becomes true only when the first sample reaches
                    // UpdateDataAsync, not when this call returns.
                    await GetPageDataAsync();
                }
                else if (!platformEligibilityResult.IsISOSupportedSystem && platformEligibilityResult.CompatibilityFlags is not null)
                {
                    BuildErrorModel(platformEligibilityResult.CompatibilityFlags);
                    AutoOverclockModel.IsPageDataReady = true;
                    // In this branch IsISOSupportedSystem is false, so this always sets
                    // ShowErrorPopup to true.
                    AutoOverclockModel.ShowErrorPopup = !platformEligibilityResult.IsISOSupportedSystem;
                }
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper: Error while assigning compatibility Error message - {e}");
                ShowUnknownErrorPopup();
            }
        }

        /// <summary>
        /// Only the first flag in the list is used, and the flags after it are ignored. A flag with
        /// no dictionary entry leaves AutoOverclockErrorModel unchanged. An empty list is only
        /// logged.
        /// </summary>
        private void BuildErrorModel(List<SystemCompatibilityFlags> compatibilityFlags)
        {
            try
            {
                if (compatibilityFlags.Count > 0)
                {
                    // Cast to ulong so the enum value matches the dictionary's key type.
                    var firstError = (ulong)compatibilityFlags.First();
                    
                    if (_errMsgDictionary.ContainsKey(firstError))
                    {
                        ErrorMessagesModel errorMessageModel = _errMsgDictionary[firstError];
                        BuildErrorModel(errorMessageModel);
                    }
                }
                else
                {
                    UIUtils.StaticLogger.logger.SendError("ISOHelper: compatibility flags is empty");
                }
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper: Error while Building Error model - {e}");
                // Rethrown so callers such as DisplayCompatibilityIssuesAsync log it through their
                // own handler and show the unknown-error popup instead of a half-built error model.
                throw new Exception("ISOHelper: Error while building error model", e);
            }
        }

        /// <summary>
        /// Copies one message entry into the popup model. It also fills the five version fields
        /// from the cached values, which is why DisplayCompatibilityIssuesAsync stores them before
        /// it can reach this.
        /// </summary>
        private void BuildErrorModel(ErrorMessagesModel errorMessageModel)
        {
            AutoOverclockErrorModel.ErrorTitle = errorMessageModel.ErrorTitle;
            AutoOverclockErrorModel.Resolution = errorMessageModel.Resolution;
            AutoOverclockErrorModel.Reason = errorMessageModel.Reason;
            AutoOverclockErrorModel.ShowDownloadCenterLink = errorMessageModel.ShowDownloadCenterLink;
            AutoOverclockErrorModel.KillerVersion = _killerVersion is not null ? _killerVersion : "-";
            AutoOverclockErrorModel.HWSKU = _hwSku is not null ? _hwSku : "-";
            AutoOverclockErrorModel.BIOSUPVEnabled = _biosUPV is not null ? _biosUPV : "-";
            AutoOverclockErrorModel.XTUVersion = _xtuVersion is not null ? _xtuVersion : "-";
            AutoOverclockErrorModel.IPFVersion = _ipfVersion is not null ? _ipfVersion : "-";
        }

        /// <summary>
        /// ShowDownloadCenterLink is true only for IPF_INVALID_VERSION, IPF_ERROR, IPF_NOT_RUNNING
        /// and HELPERSERVICE_NOT_RUNNING. The extra ulong.MaxValue entry has no enum flag and is
        /// used only by ShowHelperServiceNotRunningPopUpAsync.
        /// </summary>
        private void BuildErrorMessagesDictionary()
        {
            try
            {
                // The collection initializer calls Add for each entry, so two flags with the same
                // numeric value would throw ArgumentException and leave the field unassigned.
                _errMsgDictionary = new Dictionary<ulong, ErrorMessagesModel>
                {
                    {
                        (ulong)SystemCompatibilityFlags.SYSTEM_UNCHECKED,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.SYSTEM_UNCHECKED_Reason,
                            Resolution = ErrorMessages.SYSTEM_UNCHECKED_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.UCODE_UNPATCHED,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.UCODE_UNPATCHED_Reason,
                            Resolution = ErrorMessages.UCODE_UNPATCHED_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.UCODE_UNPATCHABLE,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.UCODE_UNPATCHABLE_Reason,
                            Resolution = ErrorMessages.UCODE_UNPATCHABLE_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.WINDOWS_UNPATCHED,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.WINDOWS_UNPATCHED_Reason,
                            Resolution = ErrorMessages.WINDOWS_UNPATCHED_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.WINDOWS_UNPATCHABLE,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.WINDOWS_UNPATCHABLE_Reason,
                            Resolution = ErrorMessages.WINDOWS_UNPATCHABLE_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.NO_UV_PROTECTION,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.NO_UV_PROTECTION_Reason,
                            Resolution = ErrorMessages.NO_UV_PROTECTION_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.VBS_ENABLED,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.VBS_ENABLED_Reason,
                            Resolution = ErrorMessages.VBS_ENABLED_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.IPF_INVALID_VERSION,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.IPF_INVALID_VERSION_Reason,
                            Resolution = ErrorMessages.IPF_INVALID_VERSION_Resolution,
                            ShowDownloadCenterLink = true
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.IPF_ERROR,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.IPF_ERROR_Reason,
                            Resolution = ErrorMessages.IPF_ERROR_Resolution,
                            ShowDownloadCenterLink = true
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.IPF_NOT_RUNNING,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.IPF_NOT_RUNNING_Reason,
                            Resolution = ErrorMessages.IPF_NOT_RUNNING_Resolution,
                            ShowDownloadCenterLink = true
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.HELPERSERVICE_NOT_RUNNING,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.SERVICE_NOT_RUNNING_Reason,
                            Resolution = ErrorMessages.SERVICE_NOT_RUNNING_Resolution,
                            ShowDownloadCenterLink = true
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.IPF_REBOOT_REQUIRED,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.IPF_REBOOT_REQUIRED_Reason,
                            Resolution = ErrorMessages.IPF_REBOOT_REQUIRED_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.INVALID_PLATFORM,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.INVALID_PLATFORM_Reason,
                            Resolution = ErrorMessages.INVALID_PLATFORM_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.ISO_NOT_SUPPORTED,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.ISO_NOT_SUPPORTED_Reason,
                            Resolution = ErrorMessages.ISO_NOT_SUPPORTED_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.HARDWARE_OC_LOCKED,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.HARDWARE_OC_LOCKED_Reason,
                            Resolution = ErrorMessages.HARDWARE_OC_LOCKED_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.NON_INTEL_SYSTEM_DETECTED,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.NON_INTEL_SYSTEM_DETECTED_Reason,
                            Resolution = ErrorMessages.NON_INTEL_SYSTEM_DETECTED_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    },
                    {
                        (ulong)SystemCompatibilityFlags.UNDEFINED,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.Undefined_Reason,
                            Resolution = ErrorMessages.Undefined_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    },
                    {
                        ulong.MaxValue,
                        new ErrorMessagesModel
                        {
                            Reason = ErrorMessages.Helper_Service_Not_Running_Reason,
                            Resolution = ErrorMessages.Helper_Service_Not_Running_Resolution,
                            ShowDownloadCenterLink = false
                        }
                    }
                };
            }
            catch (Exception e)
            {
                // Only logged, so a failure here leaves _errMsgDictionary null. Later lookups then
                // throw into the catch blocks of whichever method makes them.
                UIUtils.StaticLogger.logger.SendError($"ISOHelper: Error while Building Error Messages Dictionary - {e}");
            }
        }

        /// <summary>
        /// Subscribes to live page data so that every AutoOCPageData sample goes to
        /// UpdateDataAsync. The abort callback only logs, and a failure to register is logged
        /// without a popup.
        /// </summary>
        public async Task GetPageDataAsync()
        {
            try
            {
                // The callback starts UpdateDataAsync without waiting for it. That method's own
                // dispatcher hop makes the model writes run on the UI thread, whichever thread
                // raises the callback.
                await _client!.RegisterAutoOverclockingEventAsync((AutoOCPageData data) => { UpdateDataAsync(data); },
                (reason, code) =>
                {
                    UIUtils.StaticLogger.logger.SendWarn($"ISOHelper: Polling aborted due to reason - {reason} and code - {code}");
                });
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper: Error while trying to register to OC page data {e}");
            }
        }

        /// <summary>
        /// Applies one live sample on the UI thread. It sets the monitor values, updates the saved
        /// frequency peak, clamps the temperature for display, mirrors the overclocking state, and
        /// refreshes the benchmark scores from the cached values unless a benchmark is running.
        /// </summary>
        private async Task UpdateDataAsync(AutoOCPageData data)
        {
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    // The first sample after a page load brings the overclocking state that the
                    // always-on tooltip waits for.
                    if (!AutoOverclockModel.IsPageDataReady)
                        AutoOverclockModel.ShowAlwaysOnToolTip = AutoOverclockModel.IsISOAlwaysOn && data.IsIsoOn;
                    AutoOverclockModel.IsPageDataReady = true;
                    // If a monitor value is missing, the cast throws. The catch below logs it, and
                    // the fields already written by this sample keep their new values.
                    AutoOverclockModel.PCore = (double)data.PCoreFreq.MonitorValue!;
                    AutoOverclockModel.ECore = (double)data.ECoreFreq.MonitorValue!;
                    AutoOverclockModel.CPUPercentage = (double)data.CpuUtilization.MonitorValue!;
                    AutoOverclockModel.PackageTDP = (double)data.PackageTDP.MonitorValue!;
                    AutoOverclockModel.PackageTemperature = (int)data.PackageTemp.MonitorValue!;

                    // The peak only grows. For example, with a stored 4800 and a sample of P=5100,
                    // E=3900, the max is 5100, which replaces 4800; a later sample of 4900 leaves
                    // 5100 in place.
                    var maxFrequency = Math.Max(AutoOverclockModel.PCore, AutoOverclockModel.ECore);

                    if (_PEcoreMax == -1)
                        _PEcoreMax = maxFrequency;
                    else if (_PEcoreMax < maxFrequency)
                        _PEcoreMax = maxFrequency;

                    // Temperatures are clamped for display to the 0..125 range. Values outside it
                    // are pinned to the bound and the text gets a "<0" or ">125" marker so the
                    // gauge never leaves its scale.
                    if (0 <= AutoOverclockModel.PackageTemperature && AutoOverclockModel.PackageTemperature <= 125)
                    {
                        // Example: 130 becomes 125 with text ">125", -3 becomes 0 with text "<0",
                        // and 72 stays 72 with text "72".
                        AutoOverclockModel.PackageTemperature_Text =
                            AutoOverclockModel.PackageTemperature.ToString();
                    }
                    else if (0 > AutoOverclockModel.PackageTemperature)
                    {
                        AutoOverclockModel.PackageTemperature = 0;
                        AutoOverclockModel.PackageTemperature_Text = "<0";
                    }
                    else if (125 < AutoOverclockModel.PackageTemperature)
                    {
                        AutoOverclockModel.PackageTemperature = 125;
                        AutoOverclockModel.PackageTemperature_Text = ">125";
                    }

                    // Written on every sample, even when the peak has not changed; a failed write
                    // is only logged and the in-memory peak is still used.
                    var infoMsg = (UIUtils.ServiceHelper.SetConfigAttribute("ISOMaxPECoreFrequency", _PEcoreMax))
                        ? $"ISOHelper: Setting config value - MaxPECorefrequency = {_PEcoreMax}"
                        : "ISOHelper: Unable to store setting value";

                    UIUtils.StaticLogger.logger.SendInfo(infoMsg);
                    AutoOverclockModel.PECoreMax = _PEcoreMax;

                    // Overwrites the value ToggleISOAsync set with the state the service reports,
                    // on every sample.
                    AutoOverclockModel.IsOverclockingOn = data.IsIsoOn;

                    // Skipped while a benchmark runs, so a live sample cannot overwrite the score
                    // that UpdatBenchmarkDataAsync is about to set. Example: with a last score of
                    // 1200 and a second-last of 1100, Score is 1200, LastBenchmarkScore is 1100
                    // and MarkDifference is 100.
                    if (_lastBenchmarkValue != decimal.MinusOne && !(AutoOverclockModel.IsBenchmarkInProgress))
                    {
                        AutoOverclockModel.Score = (int)_lastBenchmarkValue;
                        // A second-last score of -1 means only one benchmark has run, so the score
                        // is compared with 0, as right after that first run.
                        AutoOverclockModel.LastBenchmarkScore = (_secondLastBenchmarkValue == decimal.MinusOne) ? 0 : (int)_secondLastBenchmarkValue;
                        AutoOverclockModel.MarkDifference = AutoOverclockModel.Score - AutoOverclockModel.LastBenchmarkScore;
                    }
                }
                catch (Exception e)
                {
                    UIUtils.StaticLogger.logger.SendError($"ISOHelper: Error while setting Auto Overclock page data - {e}");
                }
            });
        }

        /// <summary>
        /// Does nothing when no client exists; an unregister failure is only logged.
        /// </summary>
        public async Task StopPollingDataAsync()
        {
            try
            {
                if (_client is not null)
                {
                    await _client.UnregisterAutoOverclockingEventAsync();
                }
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper : Exception while trying to unrigester from polling event - {e}");
            }
        }

        /// <summary>
        /// Asks the service to turn overclocking on or off. On success it records the new state and
        /// starts or stops the live-data subscription. On any failure it sets IsOverclockingOn back
        /// to the opposite of the requested state, so the switch shows the state before the
        /// request.
        /// </summary>
        public async Task ToggleISOAsync(bool IsToEnable)
        {
            AutoOverclockModel.IsToggleAutoOCInProgress = true;
            string isOnOff = (IsToEnable) ? "On" : "Off";
            try
            {
                AutoOCResult result;
                if (IsToEnable)
                    result = await _client!.TurnOnAutoOverclockingAsync();
                else
                    result = await _client!.TurnOffOverclockingAsync();

                // Cleared as soon as the service replies, before the result is checked, so the
                // button is enabled again on every path; the catch below clears it on a failure.
                AutoOverclockModel.IsToggleAutoOCInProgress = false;

                // A failed initialization returns its reason as compatibility flags, which are
                // sent to the error popup rather than to the button error.
                if (result.IsInitSuccess)
                {
                    if (result.IsCurrentOCOperationSuccess)
                    {
                        StaticLogger.logger.SendInfo($"ISOHelper : OverClocking successfully turned {isOnOff}");
                        // Set right away so the switch reflects the change before the next live
                        // sample confirms it.
                        AutoOverclockModel.IsOverclockingOn = IsToEnable;
                        if (IsToEnable)
                        {
                            UIUtils.StaticLogger.logger.SendInfo("ISOHelper: Start polling data");
                            await GetPageDataAsync();
                        }
                        else
                        {
                            UIUtils.StaticLogger.logger.SendInfo("ISOHelper: Stop Polling data");
                            await StopPollingDataAsync();
                        }
                    }
                    else
                    {
                        UIUtils.StaticLogger.logger.SendInfo($"ISOHelper: Turn {isOnOff} overclocking failed");
                        ShowAutoOCButtonErrorMessage();
                        AutoOverclockModel.IsOverclockingOn = !IsToEnable;
                    }
                }
                else
                {
                    UIUtils.StaticLogger.logger.SendInfo("ISOHelper: Could not initialize XTU");
                    // If BuildErrorModel throws here, the outer catch shows the button error and
                    // reverts the switch instead.
                    if (result.SystemCompatibilityFlags is not null)
                    {
                        AutoOverclockModel.IsToggleAutoOCInProgress = false;
                        AutoOverclockModel.ShowErrorPopup = true;
                        BuildErrorModel(result.SystemCompatibilityFlags);
                    }
                    UIUtils.StaticLogger.logger.SendInfo("ISOHelper: Could not initialize XTU and there are no system compatibility issues returned from XTU");
                    AutoOverclockModel.IsOverclockingOn = !IsToEnable;
                }
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper: Turn {isOnOff} ISO failed - {e}");
                AutoOverclockModel.IsToggleAutoOCInProgress = false;
                ShowAutoOCButtonErrorMessage();
                AutoOverclockModel.IsOverclockingOn = !IsToEnable;
            }
        }

        /// <summary>
        /// Shows the fixed button-level error message, which is separate from the compatibility
        /// popup.
        /// </summary>
        private void ShowAutoOCButtonErrorMessage()
        {
            AutoOverclockModel.ShowAutoOCButtonError = true;
            AutoOverclockModel.AutoOCErrorMessage = ErrorMessages.AutoOCButtonErrorMessage;
        }

        /// <summary>
        /// Starts a benchmark by subscribing to its result and failure callbacks. Neither callback
        /// is awaited; both move their work to the UI thread themselves.
        /// </summary>
        public async Task GetBenchmarkDataAsync()
        {
            UIUtils.StaticLogger.logger.SendError("ISOHelper: Benchmarking In Progress");
            try
            {
                AutoOverclockModel.IsBenchmarkInProgress = true;
                
                // Marked in progress before subscribing, so that live-data updates stop
                // overwriting the score fields from now on. Either the result or the failure
                // callback clears the flag on the UI thread, or the catch below if subscribing fails.
                await _client!.RegisterBenchmarkingEventAsync((OCBenchmarkData data) => { UpdatBenchmarkDataAsync(data); },
                (reason, code) =>
                {
                    HandleBenchmarkFailAsync(reason, code);
                });
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper: Error while trying to fetch benchmark data - {e}");
                AutoOverclockModel.IsBenchmarkInProgress = false;
            }
        }

        /// <summary>
        /// Moves the benchmark history along by one. Example: with a last score of 1200 and a new
        /// score of 1300, LastBenchmarkScore and the second-last score both become 1200, the last
        /// score becomes 1300, MarkDifference is 100, and both values are saved.
        /// </summary>
        public async Task UpdatBenchmarkDataAsync(OCBenchmarkData data)
        {
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                    try
                    {
                        AutoOverclockModel.IsBenchmarkInProgress = false;
                        // Cast to int for display, while the cached and saved value keeps
                        // data.score as returned.
                        AutoOverclockModel.Score = (int)data.score;
                        AutoOverclockModel.LastRunTime = data.LastRun;

                        // On a first run the last score is -1, so the baseline is 0,
                        // MarkDifference equals the new score, and the second-last key is not
                        // written.
                        if (_lastBenchmarkValue != decimal.MinusOne)
                        {
                            AutoOverclockModel.LastBenchmarkScore = (int)_lastBenchmarkValue;
                            _secondLastBenchmarkValue = _lastBenchmarkValue;
                            _lastBenchmarkValue = data.score;

                            if (UIUtils.ServiceHelper.SetConfigAttribute("ISOSecondLastBenchmarkValue", _secondLastBenchmarkValue))
                            {
                                StaticLogger.logger.SendInfo($"ISOHelper : Stored Second Last Benchmarkvalue with {_secondLastBenchmarkValue}");
                            }
                        }
                        else
                        {
                            AutoOverclockModel.LastBenchmarkScore = 0;
                            _lastBenchmarkValue = data.score;
                        }

                        // Computed after LastBenchmarkScore is set in either branch, so on the
                        // first run it equals the score itself.
                        AutoOverclockModel.MarkDifference = AutoOverclockModel.Score - AutoOverclockModel.LastBenchmarkScore;

                        if (UIUtils.ServiceHelper.SetConfigAttribute("ISOLastBenchmarkValue", _lastBenchmarkValue))
                        {
                            StaticLogger.logger.SendInfo($"ISOHelper : Stored Last Benchmarkvalue with {_lastBenchmarkValue}");
                        }
                    }
                    catch (Exception e)
                    {
                        UIUtils.StaticLogger.logger.SendError($"ISOHelper: Error while assigning Benchmark data - {e}");
                    }
            });
        }

        /// <summary>
        /// Clears the in-progress flag on the UI thread so that live samples start filling the
        /// score fields again; the failure is only logged.
        /// </summary>
        public async Task HandleBenchmarkFailAsync(string reason, int code)
        {
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    AutoOverclockModel.IsBenchmarkInProgress = false;
                    UIUtils.StaticLogger.logger.SendError($"ISOHelper: Polling aborted due to reason - {reason} and code - {code}");
                }
                catch (Exception e)
                {
                    UIUtils.StaticLogger.logger.SendError($"ISOHelper: Error while assigning Benchmark fail data - {e}");
                }
            });
        }

        /// <summary>
        /// Does nothing when no client exists; a failure is only logged.
        /// </summary>
        public async Task UnregisterBenchmarkingEventAsync()
        {
            try
            {
                if (_client is not null)
                {
                    await _client.UnregisterBenchmarkingEventAsync();
                }
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper: Error while unegistering XTU Service Monitoring - {e}");
            }
        }

        /// <summary>
        /// The setting is an integer, and only 1 counts as on. The default 0, any other value such
        /// as 2, and any exception all give false.
        /// </summary>
        public async Task<bool> GetAlwaysOnSettingValueAsync()
        {
            const int DefaultValue = 0;
            var alwaysOnStatus = DefaultValue;
            try
            {
                alwaysOnStatus = await _client!.GetSettingValueAsync("ISOAlwaysOn", DefaultValue);
                UIUtils.StaticLogger.logger.SendInfo($"ISOHelper: ISOAlwaysOn  = {alwaysOnStatus}");
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper: Error while Retrieving Always ON setting - {e}");
            }
            return (alwaysOnStatus == 1);
        }

        /// <summary>
        /// Stores 1 or 0 and returns the service's result. An exception returns false, and the info
        /// line is logged whether or not the service reported success.
        /// </summary>
        public async Task<bool> SetAlwaysOnSettingValueAsync(bool isEnabled)
        {
            int isOn = (isEnabled) ? 1 : 0;
            bool isSuccess = false;
            try
            {
                isSuccess = await _client!.AddUpdateSettingAsync("ISOAlwaysOn", isOn);
                UIUtils.StaticLogger.logger.SendInfo($"ISOHelper: Set ISOAlwaysOn with {isEnabled}");
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper: Error while Retrieving Always ON setting - {e}");
            }
            return isSuccess;
        }

        /// <summary>
        /// Uses the synchronous Invoke, so the caller waits until the UI thread has hidden the
        /// tooltip.
        /// </summary>
        public void CloseAlwaysOnToolTip()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    AutoOverclockModel.ShowAlwaysOnToolTip = false;
                }
                catch (Exception e)
                {
                    UIUtils.StaticLogger.logger.SendError($"ISOHelper: Error while closing always on Information - {e}");
                }
            });
        }

        /// <summary>
        /// Connects first if needed, then treats the platform as eligible unless INVALID_PLATFORM
        /// is among the flags. Other flags, such as VBS_ENABLED, do not affect eligibility here.
        /// </summary>
        public async Task CheckPlatformEligibilityAsync()
        {
            try
            {
                UIUtils.StaticLogger.logger.SendInfo("ISOHelper: CheckPlatformEligibilityAsync - Checking platform eligibility");

                if (_client is null)
                {
                    var connected = await ConnectToHelperServiceAsync();
                    if (!connected)
                    {
                        UIUtils.StaticLogger.logger.SendWarn("ISOHelper: CheckPlatformEligibilityAsync - Unable to connect to Helper Service");
                        IsPlatformSkuOCEligible = false;
                        return;
                    }
                }

                var platformEligibility = await _client!.GetPlatformCompatibilityAsync();
                // With null flags, ?. gives null, and null != true is true, so the platform counts
                // as eligible. For example, [VBS_ENABLED] gives true, while [INVALID_PLATFORM,
                // VBS_ENABLED] gives false.
                IsPlatformSkuOCEligible = platformEligibility.CompatibilityFlags?.Any(i => i.Equals(SystemCompatibilityFlags.INVALID_PLATFORM)) != true;

                UIUtils.StaticLogger.logger.SendInfo($"ISOHelper: CheckPlatformEligibilityAsync - IsPlatformSkuOCEligible = {IsPlatformSkuOCEligible}");
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper: CheckPlatformEligibilityAsync - Error checking platform eligibility - {e}");
                IsPlatformSkuOCEligible = false;
            }
        }

        /// <summary>
        /// A registry value of 0 or 1 decides the result without contacting the service. Any other
        /// value falls through to the platform check, which may open the connection as a side
        /// effect.
        /// </summary>
        public async Task CheckShowOverclockingPageAsync()
        {
            try
            {
                UIUtils.StaticLogger.logger.SendInfo("ISOHelper: CheckShowOverclockingPageAsync - Checking overclocking page visibility");
                var showOverclocking = RegistryHelper.ShowOverclockingPage();
                UIUtils.StaticLogger.logger.SendInfo($"ISOHelper: CheckShowOverclockingPageAsync - Registry override ShowOverclocking = {showOverclocking}");

                if (showOverclocking == 0)
                {
                    UIUtils.StaticLogger.logger.SendInfo("ISOHelper: CheckShowOverclockingPageAsync - Registry override: force hide Overclocking page");
                    ShowOverclockingPage = false;
                    return;
                }
                else if (showOverclocking == 1)
                {
                    UIUtils.StaticLogger.logger.SendInfo("ISOHelper: CheckShowOverclockingPageAsync - Registry override: force show Overclocking page");
                    ShowOverclockingPage = true;
                    return;
                }

                await CheckPlatformEligibilityAsync();

                ShowOverclockingPage = IsPlatformSkuOCEligible;
                UIUtils.StaticLogger.logger.SendInfo($"ISOHelper: CheckShowOverclockingPageAsync - ShowOverclockingPage = {ShowOverclockingPage}");
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper: CheckShowOverclockingPageAsync - Error - {e}");
                ShowOverclockingPage = false;
            }
        }

        /// <summary>
        /// Returns 0 when already connected or when connecting succeeds, 1 when connecting fails
        /// (after the helper-service popup is shown), and -1 on an exception. An existing client
        /// returns at once without running InitializePageAsync again.
        /// </summary>
        public async Task<int> InitializeHelperSvcClientAsync()
        {
            try
            {
                if (_client is not null)
                {
                    UIUtils.StaticLogger.logger.SendInfo("ISOHelper: InitializeHelperSvcClientAsync - Already connected to client");
                    return 0;
                }

                var connectToService = await ConnectToHelperServiceAsync();

                if (connectToService)
                {
                    // Checked again because the connection-lost handler can clear the static
                    // client between the connect and this line.
                    if (_client is not null)
                    {
                        await InitializePageAsync();
                    }
                }
                else
                {
                    await ShowHelperServiceNotRunningPopUpAsync();
                    return 1;
                }

                return 0;
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendInfo($"ISOHelper : InitializeHelperSvcClientAsync - Exception occured while establishing client connection - {e}");
                ShowUnknownErrorPopup();
                return -1;
            }
        }

        /// <summary>
        /// Returns true at once if a client exists. Otherwise it connects through the singleton,
        /// subscribes a new disconnect handler, and publishes the client. Failures and exceptions
        /// return false and leave _client null.
        /// </summary>
        private async Task<bool> ConnectToHelperServiceAsync()
        {
            try
            {
                if (_client is not null)
                {
                    UIUtils.StaticLogger.logger.SendInfo("ISOHelper: ConnectToHelperServiceAsync - Already connected to client");
                    return true;
                }

                UIUtils.StaticLogger.logger.SendInfo("ISOHelper: ConnectToHelperServiceAsync - Trying to connect to client channel");
                var connection = ISOClientSDKSingletonConnection.Instance;

                // Reset connection if Killer disconnected from Helper Service
                if (_isDisconnected)
                {
                    // After a loss, the shared connection is reset and the old handler removed, so
                    // that repeated reconnects do not stack several handlers on OnConnectionLost.
                    connection.ResetConnection();
                    ISOClientSDKSingletonConnection.Instance.OnConnectionLost -= disconnectHandler;
                }
                var connected = await connection.ConnectAsync();

                if (connected)
                {
                    // Stored in the field so the next reconnect can remove this exact delegate.
                    disconnectHandler = () => { OnHelperSvcDisconnectAsync(); };

                    ISOClientSDKSingletonConnection.Instance.OnConnectionLost += disconnectHandler;
                    _client = connection.Client;
                    _isDisconnected = false;
                    return true;
                }
                else
                {
                    UIUtils.StaticLogger.logger.SendWarn("ISOHelper: ConnectToHelperServiceAsync - Connection failed");
                    return false;
                }
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper: ConnectToHelperServiceAsync - Exception occurred - {e}");
                return false;
            }
        }

        /// <summary>
        /// Clears the shared client, so later page calls fail until a reconnect. It also flags the
        /// loss so that the next ConnectToHelperServiceAsync resets the connection first.
        /// </summary>
        private async Task OnHelperSvcDisconnectAsync()
        {
            _isDisconnected = true;
            _client = null;
            UIUtils.StaticLogger.logger.SendInfo("ISOHelper : Helper Service disconnected");
        }

        /// <summary>
        /// Loads the reserved ulong.MaxValue texts on the UI thread. The popup is shown even when
        /// that entry is missing, in which case it keeps whatever texts it last had.
        /// </summary>
        private async Task ShowHelperServiceNotRunningPopUpAsync()
        {
            try
            {
                await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (_errMsgDictionary.ContainsKey(ulong.MaxValue))
                    {
                        ErrorMessagesModel errorMessageModel = _errMsgDictionary[ulong.MaxValue];
                        BuildErrorModel(errorMessageModel);
                    }
                    AutoOverclockModel.ShowErrorPopup = true;
                });
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendError($"ISOHelper: Error while showing Helper disconnect error message - {e}");
            }
        }

        /// <summary>
        /// Goes through the list overload with UNDEFINED, so the popup shows the UNDEFINED texts
        /// when that entry exists. Unlike the helper-service popup, it runs on the calling thread.
        /// </summary>
        private void ShowUnknownErrorPopup()
        {
            BuildErrorModel(new List<SystemCompatibilityFlags>(){SystemCompatibilityFlags.UNDEFINED});
            AutoOverclockModel.IsPageDataReady = true;
            AutoOverclockModel.ShowErrorPopup = true;
        }
    }
}
