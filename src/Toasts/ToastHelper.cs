using System.Collections.Generic;
using UIUtils;
using Killer.DataAccess;
using Killer.KStringDB;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;
using Windows.UI.Notifications;
using Windows.Data.Xml.Dom;

namespace Killer.Toasts
{
    /// <summary>
    /// Static helper for desktop toasts. SetUpToastFramework must run before ShowAPToast, because
    /// the notifier is created from the app id stored there.
    /// </summary>
    class ToastHelper
    {
        private static string app_id;

        public static void SetUpToastFramework(string strid)
        {
            // Kept for CreateToastNotifier in ShowAPToast, which runs later, outside this call.
            app_id = strid;
            // Let the OS know that our app is able to display toasts as it will appear in the notification action center (Win 10)
            DesktopNotificationManagerCompat.RegisterAumidAndComServer<ToastActivator>(strid);

            // Register a toast activator to respond to user interactions with the toast
            DesktopNotificationManagerCompat.RegisterActivator<ToastActivator>();
        }

        /// <summary>
        /// Create a toast given a string and a BSSID used for hiding the toast in the future when clicking 'Dismisss'
        /// </summary>
        public static void ShowAPToast(string strmsg, string BssidStr)
        {
            // The hidden list is stored as a JSON array of BSSID strings. An empty config value
            // deserializes to null, so the null check below is needed.
            var HiddenBSSIDs = JsonConvert.DeserializeObject<List<string>>(ServiceHelper.GetConfigAttributeString(KUIHelper.CONFIG_HIDDENTOASTS, ""));
            if (HiddenBSSIDs != null && HiddenBSSIDs.Contains(BssidStr))
            {
                StaticLogger.logger.SendInfo("Not popping up recommendation for better AP -- " + BssidStr + " - is set to be hidden");
                return;
            }
            
            //Content Building & providing example for localized strings.
            //As APs as RSSI levels and 2.4/5 ghz they will often have different translations
            var builder = new ToastContentBuilder()
                .AddText(KStringDB.KStringDB.MainTitle)
                .AddText(strmsg)
                .AddToastInput(new ToastSelectionBox("options")
                {
                    //Defaults to Always Ask 
                    DefaultSelectionBoxItemId = "ask",
                    Items =
                    {
                        new ToastSelectionBoxItem("ask", KStringDB.KStringDB.AlwaysAsk),
                        new ToastSelectionBoxItem("connect", KStringDB.KStringDB.AlwaysConnect),
                        new ToastSelectionBoxItem("dontshow", KStringDB.KStringDB.DontShow)
                    }
                })
                .AddButton(KStringDB.KStringDB.Connect, ToastActivationType.Background, "connect&" + BssidStr)
                .AddButton(KStringDB.KStringDB.Dismiss, ToastActivationType.Background, "dismiss&" + BssidStr)
                .GetToastContent();

                StaticLogger.logger.SendVerbose("Toast XML - " + builder.GetContent());

                // The toolkit content is reloaded into a WinRT XmlDocument because
                // ToastNotification takes only that type.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(builder.GetContent());
                var XmlToast = new ToastNotification(doc);

                var notifierSvc = ToastNotificationManager.CreateToastNotifier(app_id);
                notifierSvc.Show(XmlToast);
        }

        /// <summary>
        /// Mark that this ONLY_BSSID AP should be ignored from Auto-Visit Recomandation Popups 
        /// </summary>
        public static void dontShow(string BSSID)
        {
            // An empty config value deserializes to null, which is replaced by an empty list
            // below.
            var HiddenBSSIDs = JsonConvert.DeserializeObject<List<string>>(ServiceHelper.GetConfigAttributeString(KUIHelper.CONFIG_HIDDENTOASTS, ""));

            if (HiddenBSSIDs == null)
            {
                HiddenBSSIDs = new List<string>();
            }

            // There is no duplicate check, so a BSSID dismissed twice is stored twice.
            HiddenBSSIDs.Add(BSSID);

            // The whole list is written back and replaces the previous value.
            ServiceHelper.SetConfigAttribute(KUIHelper.CONFIG_HIDDENTOASTS, JsonConvert.SerializeObject(HiddenBSSIDs));

        }

        /// <summary>
        /// Mark that in the future, when a roam makes sense, to always connect them
        /// </summary>
        public static void connectAlways()
        {
            // The ?. operator makes this a no-op while Globals.MainHelper is null.
            Globals.MainHelper?.connectAlways();
        }

        /// <summary>
        /// Connect once to the given BSSID
        /// </summary>
        public static void connectOnce(string BSSID)
        {
            // The ?. operator makes this a no-op while Globals.MainHelper is null.
            Globals.MainHelper?.connectOnce(BSSID);
        }
    }
}
