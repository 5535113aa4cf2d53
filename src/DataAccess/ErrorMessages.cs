/*
 * Exposes the display text for overclocking error conditions as static string fields. Each field
 * is copied from the KStringDB string table once, when the class is first used. Most conditions
 * come as a Reason/Resolution pair. Conditions with no specific remedy share the common
 * NoResolution text, and the two IPF version and error cases share UPDATE_KILLER_Resolution. The
 * fields are ordinary mutable statics, so assigning one changes the text for every later reader.
 * ErrorTileTitle is the default title that each new ErrorMessagesModel picks up.
 */
using Killer.KStringDB;

namespace Killer.DataAccess
{
    public static class ErrorMessages
    {
        /// <summary>
        /// A standalone message that is not part of any Reason/Resolution pair.
        /// </summary>
        public static string AutoOCButtonErrorMessage = KStringDB.KStringDB.AutoOCButtonErrorMessage;

        public static string SYSTEM_UNCHECKED_Reason = KStringDB.KStringDB.SYSTEM_UNCHECKED_Reason;
        /// <summary>
        /// SYSTEM_UNCHECKED, UCODE_UNPATCHABLE, INVALID_PLATFORM, ISO_NOT_SUPPORTED,
        /// HARDWARE_OC_LOCKED, NON_INTEL_SYSTEM_DETECTED and Undefined all point at the same
        /// NoResolution text. Changing NoResolution in KStringDB therefore affects all seven.
        /// </summary>
        public static string SYSTEM_UNCHECKED_Resolution = KStringDB.KStringDB.NoResolution;

        public static string UCODE_UNPATCHED_Reason = KStringDB.KStringDB.UCODE_UNPATCHED_Reason;
        public static string UCODE_UNPATCHED_Resolution = KStringDB.KStringDB.UCODE_UNPATCHED_Resolution;

        public static string UCODE_UNPATCHABLE_Reason = KStringDB.KStringDB.UCODE_UNPATCHABLE_Reason;
        public static string UCODE_UNPATCHABLE_Resolution = KStringDB.KStringDB.NoResolution;

        public static string WINDOWS_UNPATCHED_Reason = KStringDB.KStringDB.WINDOWS_UNPATCHED_Reason;
        public static string WINDOWS_UNPATCHED_Resolution = KStringDB.KStringDB.WINDOWS_UNPATCHED_Resolution;

        public static string WINDOWS_UNPATCHABLE_Reason = KStringDB.KStringDB.WINDOWS_UNPATCHABLE_Reason;
        public static string WINDOWS_UNPATCHABLE_Resolution = KStringDB.KStringDB.WINDOWS_UNPATCHABLE_Resolution;

        public static string NO_UV_PROTECTION_Reason = KStringDB.KStringDB.NO_UV_PROTECTION_Reason;
        public static string NO_UV_PROTECTION_Resolution = KStringDB.KStringDB.NO_UV_PROTECTION_Resolution;

        public static string VBS_ENABLED_Reason = KStringDB.KStringDB.VBS_ENABLED_Reason;
        public static string VBS_ENABLED_Resolution = KStringDB.KStringDB.VBS_ENABLED_Resolution;

        public static string IPF_INVALID_VERSION_Reason = KStringDB.KStringDB.IPF_INVALID_VERSION_Reason;
        /// <summary>
        /// Both IPF_INVALID_VERSION and IPF_ERROR resolve to the shared UPDATE_KILLER_Resolution
        /// text.
        /// </summary>
        public static string IPF_INVALID_VERSION_Resolution = KStringDB.KStringDB.UPDATE_KILLER_Resolution;

        public static string IPF_ERROR_Reason = KStringDB.KStringDB.IPF_ERROR_Reason;
        public static string IPF_ERROR_Resolution = KStringDB.KStringDB.UPDATE_KILLER_Resolution;

        public static string IPF_NOT_RUNNING_Reason = KStringDB.KStringDB.IPF_NOT_RUNNING_Reason;
        public static string IPF_NOT_RUNNING_Resolution = KStringDB.KStringDB.IPF_NOT_RUNNING_Resolution;

        public static string SERVICE_NOT_RUNNING_Reason = KStringDB.KStringDB.SERVICE_NOT_RUNNING_Reason;
        public static string SERVICE_NOT_RUNNING_Resolution = KStringDB.KStringDB.SERVICE_NOT_RUNNING_Resolution;

        public static string IPF_REBOOT_REQUIRED_Reason = KStringDB.KStringDB.IPF_REBOOT_REQUIRED_Reason;
        public static string IPF_REBOOT_REQUIRED_Resolution = KStringDB.KStringDB.IPF_REBOOT_REQUIRED_Resolution;

        public static string INVALID_PLATFORM_Reason = KStringDB.KStringDB.INVALID_PLATFORM_Reason;
        public static string INVALID_PLATFORM_Resolution = KStringDB.KStringDB.NoResolution;

        public static string ISO_NOT_SUPPORTED_Reason = KStringDB.KStringDB.ISO_NOT_SUPPORTED_Reason;
        public static string ISO_NOT_SUPPORTED_Resolution = KStringDB.KStringDB.NoResolution;

        public static string HARDWARE_OC_LOCKED_Reason = KStringDB.KStringDB.HARDWARE_OC_LOCKED_Reason;
        public static string HARDWARE_OC_LOCKED_Resolution = KStringDB.KStringDB.NoResolution;

        public static string NON_INTEL_SYSTEM_DETECTED_Reason = KStringDB.KStringDB.NON_INTEL_SYSTEM_DETECTED_Reason;
        public static string NON_INTEL_SYSTEM_DETECTED_Resolution = KStringDB.KStringDB.NoResolution;

        public static string Helper_Service_Not_Running_Reason = KStringDB.KStringDB.Helper_Service_Not_Running_Reason;
        public static string Helper_Service_Not_Running_Resolution = KStringDB.KStringDB.Helper_Service_Not_Running_Resolution;

        public static string Undefined_Reason = KStringDB.KStringDB.Undefined_Reason;
        public static string Undefined_Resolution = KStringDB.KStringDB.NoResolution;

        /// <summary>
        /// Read by the ErrorMessagesModel constructor as its initial ErrorTitle, so it must be
        /// initialised before any model is created.
        /// </summary>
        public static string ErrorTileTitle = KStringDB.KStringDB.OverclockingUnavailable;
    }
}
