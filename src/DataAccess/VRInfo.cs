using System;
using System.IO;
using System.Windows.Forms;
using UIUtils;
using Microsoft.Toolkit.Uwp.Notifications;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Net.NetworkInformation;
using static UIUtils.ServiceHelper;
using Killer.MVVM.Models;
using static Killer.DataAccess.KUIHelper;
using QRCoder;
using KillerServiceIPCv2;
using KillerService;
using Microsoft.Extensions.Logging.Abstractions;

namespace Killer.DataAccess
{
    /// <summary>
    /// Reads and switches the mobile hotspot through VRModeMobileHotspot and keeps VRModel plus the
    /// join QR image in step with it.
    /// </summary>
    public class VRInfo
    {
        public VRModel VRModel;
        private bool _PreviousVROn;
        private int _maxEnableWaitTime;
        private int _EnableWaitInterval;

        public VRInfo()
        {
            VRModel = new VRModel();

            // With a 500 ms interval, 3000 ms allows up to 6 polls.
            _maxEnableWaitTime = 3000; // total amount of time to wait for WLAN VR to be "Active"
            _EnableWaitInterval = 500;  // time in ms between each check for WLAN "Active" status.

            if (VRModeMobileHotspot != null)
            {
                VRModeMobileHotspot.Load();
            }
        }

        /// <summary>
        /// The QR image is rebuilt only when the hotspot turns on or the image is missing, not on
        /// every refresh.
        /// </summary>
        public void UpdateInfo()
        {
            VRModeMobileHotspot.ValidateNetworkStatus();
            VRModel.SSID = VRModeMobileHotspot.SSID;
            VRModel.Password = VRModeMobileHotspot.Password;
            VRModel.VRModeOn = VRModeMobileHotspot.Active;
            VRModel.VRStatusReady = VRModeMobileHotspot.Status == eVRMode_Status.READY;
            // The hotspot counts as on only when both the saved config flag and the live hotspot
            // state agree.
            if (GetConfigAttributeBool(CONFIG_VRMODEENABLED, false) && (VRModeMobileHotspot.Active))
            {
                if (!_PreviousVROn || VRModel.QRImage == null)
                {
                    _PreviousVROn = true;
                    VRModel.QRImage = this.GetQRCode(VRModel.SSID, VRModel.Password);
                }
            }
            else
            {
                if (_PreviousVROn)
                {
                    _PreviousVROn = false;
                    // Forces the model to off once the hotspot is seen as off, even if Active was
                    // read as true just above.
                    VRModel.VRModeOn = _PreviousVROn;
                }
            }
        }

        #region MoreGraphics
        // *********************************
        // Graphical image functions
        // *********************************

        // Converts a GDI bitmap into a WPF bitmap image.
        private System.Windows.Media.Imaging.BitmapImage ConvertBmpToBmpImg(System.Drawing.Bitmap bitmap)
        {
            // On failure the empty, uninitialised BitmapImage is still returned, not null.
            System.Windows.Media.Imaging.BitmapImage bmpImage = new System.Windows.Media.Imaging.BitmapImage();

            try
            {
                // Save to a memory stream...
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                bitmap.Save(ms, ImageFormat.Bmp);
                
                // Rewind the stream...
                bmpImage.BeginInit();
                // The stream must stay open because BitmapImage reads StreamSource when EndInit
                // runs.
                ms.Seek(0, SeekOrigin.Begin);
                bmpImage.StreamSource = ms;
                bmpImage.EndInit();
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendWarn($"Exception convertBmpToBmpImg: {e} occured");
            }

            return bmpImage;
        }
        #endregion


        /// <summary>
        /// Ignored while the hotspot is not READY, so a rapid toggle during a pending transition
        /// does nothing.
        /// </summary>
        public void UserToggleVRMode(bool toenable)
        {
            VRModel.VRStatusReady = VRModeMobileHotspot.Status == eVRMode_Status.READY;

            if (!VRModel.VRStatusReady)
            {
                // switch was toggled too quickly for hotspot mode or wlan mode to complete turning off/on
                // base on our status.
                return;
            }

            if (toenable)
            {
                // Credentials are saved before activation so the hotspot starts with the values
                // the user entered.
                VRModeMobileHotspot.SSID = VRModel.SSID;
                VRModeMobileHotspot.Password = VRModel.Password;
                VRModeMobileHotspot.Save();

                try
                {
                    VRModeMobileHotspot.Active = true;

                    // Set only after Active succeeds; if activation throws, the earlier value is
                    // kept and written to config.
                    _PreviousVROn = true;
                    VRModel.QRImage = this.GetQRCode(VRModel.SSID, VRModel.Password);
                }
                catch (Exception e)
                {
                    UIUtils.StaticLogger.logger.SendWarn($"Exception in UserToggleVRMode: {e} occured");
                }
            }
            else
            {
                _PreviousVROn = false;
                VRModeMobileHotspot.Active = false;
            }

            // update the state so the service knows what is going on.
            VRModeMobileHotspot.isVrModeOn = _PreviousVROn;

            // Persists the intended state, which UpdateInfo later checks together with the live
            // state.
            SetConfigAttribute(CONFIG_VRMODEENABLED, _PreviousVROn);

            /* if the OS does not provide the hotspot API, 
             * notify the service instead.
             */
            if (VRModeMobileHotspot.isOsVersionMSFT_API() == false)
            {
                /*
                 * If we are turning on, wait up to 3 seconds for the wlan adapter to start
                 * so we can send the Service the command reliably.
                 */
                if (_PreviousVROn)
                {
                    // This blocks the calling thread for up to 3 seconds; if still inactive, the
                    // service is told anyway.
                    int totalWaitTime = 0;
                    while (VRModeMobileHotspot.Active == false && _maxEnableWaitTime > totalWaitTime)
                    {
                            Thread.Sleep(_EnableWaitInterval);
                        totalWaitTime += _EnableWaitInterval;
                    }
                }
                
                /* The service is told both when enabling and when disabling.
                 */
                Globals.MainHelper.SetVRHotSpotOn(_PreviousVROn);   // let the service know...
            }
            
            
        }

        // Given the SSID and Password, generate a QRCode image to hold the connect strings, and return it.
        public System.Windows.Media.Imaging.BitmapImage GetQRCode(string ssid, string pass)
        {

            try
            {
                string wifiJoinText;
                string imgFgColor = "#000000";
                string imgBgColor = "#ffffff";
                // Standard Wi-Fi join text, WIFI:T:WPA;S:<ssid>;P:<password>;; ; the characters
                // \ ; , : and " in the SSID or password are escaped with a backslash.
                string Escape(string value) => System.Text.RegularExpressions.Regex.Replace(value, @"[\\;,:""]", m => "\\" + m.Value);
                wifiJoinText = "WIFI:T:WPA;S:" + Escape(ssid) + ";P:" + Escape(pass) + ";;";

                using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
                using (QRCodeData qrCodeData = qrGenerator.CreateQrCode(wifiJoinText, QRCodeGenerator.ECCLevel.Q))
                using (QRCode qrCode = new QRCode(qrCodeData))
                {
                    // 20 pixels per module, black on white, with the quiet zone drawn.
                    using System.Drawing.Bitmap qrCodeAsBitmap = qrCode.GetGraphic(20, imgFgColor, imgBgColor, true);
                    return ConvertBmpToBmpImg(qrCodeAsBitmap);
                }
            }
            catch (Exception e)
            {
                UIUtils.StaticLogger.logger.SendWarn("Exception: " + e.Message);
            }
            // Returns null when generation fails, and UpdateInfo then tries again on its next
            // call.
            return null;

        }
    }
}
