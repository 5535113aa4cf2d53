// Stand-in for the outside KillerServiceIPCv2 assembly: the mobile hotspot used for VR mode
// (ServiceHelper.VRModeMobileHotspot) and its status enum. The hotspot keeps in memory what it
// is given.
using System;

namespace KillerServiceIPCv2
{
    public enum eVRMode_Status
    {
        READY
    }

    public class MobileHotspot
    {
        public string SSID { get; set; } = "";
        public string Password { get; set; } = "";
        public bool Active { get; set; }
        public bool isVrModeOn { get; set; }
        public eVRMode_Status Status { get; private set; } = eVRMode_Status.READY;

        public void Load()
        {
        }

        public void Save()
        {
        }

        public void ValidateNetworkStatus()
        {
        }

        /// <summary>
        /// Windows 10 and later switch the hotspot through the OS API.
        /// </summary>
        public bool isOsVersionMSFT_API()
        {
            return OperatingSystem.IsWindowsVersionAtLeast(10);
        }
    }
}
