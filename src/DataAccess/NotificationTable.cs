/*
 * Keeps a bindable list of notification models built from incoming NotificationInfo batches,
 * adding a model only when none of that type is present. Each incoming item either clears a shown
 * type through the cleared-to-regular map or, if its type is on the show list, gets display text
 * and is added, updated in place or removed depending on whether the user hid it. Hidden state is
 * a map from an AP key to a bitmask of types. UpdateHiddenNotifications loads it from the service
 * config, HideClicked extends and saves it, and a flag stops a reload while HideClicked is
 * updating it. Better-AP suggestions also raise a toast when the suggested BSSID changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Killer;
using Killer.KStringDB;
using Killer.MVVM.Models;
using Killer.Toasts;
using Newtonsoft.Json;
using UIUtils;

namespace Killer.DataAccess
{
    public class NotificationTable : INotifyPropertyChanged
    {
        public ObservableCollection<NotificationModel> NotificationCollection = new ObservableCollection<NotificationModel>();
        public ObservableCollection<OptimizationsModel> OptimizationCollection = new ObservableCollection<OptimizationsModel>();
        /// <summary>
        /// Maps a hide key to a bitmask of hidden notification types. The key is the BSSID of the
        /// notification's AP, or "*" when the notification has no AP info or is a tip.
        /// UpdateHiddenNotifications replaces the whole map and HideClicked adds to it.
        /// </summary>
        private Dictionary<string, int> HiddenNotificationsStringToTypeFlag = new Dictionary<string, int>();
        /// <summary>
        /// Each key is a "cleared" signal and its value is the shown type it removes.
        /// AddSingleToTable checks this map before the show list, so a cleared type is never
        /// displayed itself.
        /// </summary>
        private Dictionary<UIUtils.NotificationType, UIUtils.NotificationType> dictOfClearToRegular = new Dictionary<UIUtils.NotificationType, UIUtils.NotificationType>
        {
            { UIUtils.NotificationType.NotificationHVAPCleared, UIUtils.NotificationType.NotificationMALPLikelyHVAP},
            { UIUtils.NotificationType.NotificationIEWifiBadMovedCleared, UIUtils.NotificationType.NotificationIEWifiBadMoved},
            {UIUtils.NotificationType.NotificationIECleared, UIUtils.NotificationType.NotificationSSIDsDifferent},
            {UIUtils.NotificationType.NotificationOptimizationAppliedCleared, UIUtils.NotificationType.NotificationOptimizationApplied},
            {UIUtils.NotificationType.NotificationK50Cleared, UIUtils.NotificationType.NotificationAPBetter},
            {UIUtils.NotificationType.NotificationOptimizationRevertedCleared, UIUtils.NotificationType.NotificationOptimizationReverted},
            {UIUtils.NotificationType.NotificationOptimizationRevertErrorCleared, UIUtils.NotificationType.NotificationOptimizationRevertError},
            {UIUtils.NotificationType.NotificationOptimizationApplyErrorCleared, UIUtils.NotificationType.NotificationOptimizationApplyError},
            {UIUtils.NotificationType.NotificationOptimizationActiveCleared, UIUtils.NotificationType.NotificationOptimizationActive},
            {UIUtils.NotificationType.NotificationVPNInhibitedCleared, UIUtils.NotificationType.NotificationVPNInhibited},
            {UIUtils.NotificationType.NotificationGenericCleared, UIUtils.NotificationType.NotificationGeneric},
            {UIUtils.NotificationType.NotificationFeatureTipCleared, UIUtils.NotificationType.NotificationFeatureTip},
        };

        /// <summary>
        /// Items are applied in list order. A batch holding a regular type followed by its cleared
        /// type ends with that type absent. The reverse order logs a warning on the clear and then
        /// shows the notification.
        /// </summary>
        public void UpdateTable(List<UIUtils.NotificationInfo> notificationInfos)
        {
            foreach (UIUtils.NotificationInfo incoming in notificationInfos)
            {
                AddSingleToTable(incoming);
            }
        }

        /// <summary>
        /// True only while HideClicked updates and saves the hidden map, so
        /// UpdateHiddenNotifications does not replace the map during that update.
        /// </summary>
        private bool _updatingConfig;
        /// <summary>
        /// BSSID of the last better-AP suggestion seen, kept so the toast is raised only when the
        /// suggested AP changes.
        /// </summary>
        private string _SuggestedAPBSSID;
        public void AddSingleToTable(UIUtils.NotificationInfo incoming)
        {
            // A cleared type only removes its regular counterpart and returns; nothing else about
            // the incoming item is used.
            if (dictOfClearToRegular.ContainsKey(incoming.type))
            {
                RemoveTypeFromTable(dictOfClearToRegular[incoming.type]);
                return;
            }
            if (listofNotificationTypesWeShow.Contains(incoming.type))
            {
                // The text is computed before the hidden check because the better-AP toast below
                // also uses it.
                string recommendationString = GetUpdatedRecString(incoming);
                // Matching is by type alone, so a newer item of the same type overwrites the data,
                // text and count of the shown one instead of adding a second entry.
                NotificationModel existingModel = NotificationCollection.FirstOrDefault(x => x.Type == incoming.type);
                if (existingModel != null)
                {
                    if (!IsTypeHidden(incoming))
                    {
                        existingModel.data = incoming;
                        existingModel.NotificationStr = recommendationString;
                        existingModel.NumOccurances = incoming.numOccurances;
                    }
                    else
                    {
                        // A type that became hidden after it was shown is taken out of the table
                        // instead of being updated.
                        RemoveTypeFromTable(incoming.type);
                        StaticLogger.logger.SendVerbose(String.Format("Hiding notification {0}",incoming.type));
                    }
                }
                else
                {
                    if (!IsTypeHidden(incoming))
                    {
                        NotificationCollection.Add(new NotificationModel() { Type = incoming.type, NotificationStr = recommendationString, Context_obj = incoming.context_obj, NumOccurances = incoming.numOccurances,
                            IsActionable = listofActionableNotificationTypes.Contains(incoming.type), data = incoming });
                    }
                    else
                    {
                        StaticLogger.logger.SendVerbose(String.Format("Hiding notification {0}",incoming.type));
                    }
                }

                // This runs whether or not the notification was hidden above.
                if (incoming.type == NotificationType.NotificationAPBetter)
                {
                    // Example: suggestions for BSSID A, then A, then B raise at most two toasts,
                    // one for the first A and one for B. A toast also needs the toast setting to
                    // return 1 and auto-connect to be off.
                    if (_SuggestedAPBSSID == null || _SuggestedAPBSSID != incoming.apinfo.BSSID)
                    {
                        if (ServiceHelper.isToastEnabled() == 1 && !Globals.MainHelper.kaps.getAutoConnect())
                        {
                            ToastHelper.ShowAPToast(recommendationString, incoming.apinfo.BSSID);
                        }
                    }
                    // The BSSID is stored even when no toast was raised, so a repeated suggestion
                    // stays silent even if toasts or auto-connect change later.
                    _SuggestedAPBSSID = incoming.apinfo.BSSID;
                }
            }
        }

        /// <summary>
        /// Builds the display text from string resources and fills placeholders from the incoming
        /// data. Types without a case get an empty string.
        /// </summary>
        private string GetUpdatedRecString(UIUtils.NotificationInfo incoming)
        {
            string recommendationString = "";
            switch (incoming.type)
            {
                case UIUtils.NotificationType.NotificationAPBetter:
                    // Example: with a template containing "%1" and SSID "Home", the text shows
                    // "Home" in its place. This case needs apinfo to be non-null.
                    recommendationString = KStringDB.KStringDB.Rec_BetterAP.Replace("%1", incoming.apinfo.SSID);
                    break;
                case UIUtils.NotificationType.NotificationChannelToGoodness:
                    recommendationString = KStringDB.KStringDB.RecWifiInterference;
                    break;
                case UIUtils.NotificationType.NotificationMALPLikelyHVAP:
                    // Both phy values are looked up with the dictionary indexer, so a phy missing
                    // from DictPhyToString throws KeyNotFoundException.
                    recommendationString = KStringDB.KStringDB.Rec_Adapter_GT_AP.Replace("%1", KUIHelper.DictPhyToString[Globals.MainHelper.kaps.adapter_phy]);
                    recommendationString = recommendationString.Replace("%2", KUIHelper.DictPhyToString[incoming.apinfo.highestPhy]);
                    break;
                case UIUtils.NotificationType.NotificationGeneric:
                case UIUtils.NotificationType.NotificationFeatureTip:
                    // Generic and feature-tip notifications carry their own text from the sender.
                    recommendationString = incoming.notificationStr;
                    break;
                case UIUtils.NotificationType.NotificationServiceNotConnectedCleared:
                    recommendationString = KStringDB.KStringDB.ErrKillerServiceDisconnected;
                    break;
                case UIUtils.NotificationType.NotificationVPNInhibited:
                    recommendationString = KStringDB.KStringDB.ErrVPNInhibited;
                    break;
                case UIUtils.NotificationType.NotificationKillerCorp:
                    recommendationString = KStringDB.KStringDB.NotificationKillerCorp;
                    break;
                case UIUtils.NotificationType.NotificationIT:
                    recommendationString = KStringDB.KStringDB.notificationITDisabled;
                    break;
                case UIUtils.NotificationType.NotificationSSIDsDifferent:
                    recommendationString = KStringDB.KStringDB.IEDiffSSID;
                    break;
                case UIUtils.NotificationType.NotificationIEWifiBadMoved:
                    recommendationString = KStringDB.KStringDB.IEWifiBadMoved;
                    break;
            }
            return recommendationString;
        }

        public void UpdateHiddenNotifications()
        {
            // Skipped while HideClicked is updating the map, so the in-memory map is not replaced
            // partway through that update.
            if (_updatingConfig)
            {
                return;
            }
            string conf = ServiceHelper.GetConfigAttributeString(KUIHelper.CONFIG_HIDDENRECS, "");
            // The whole map is replaced from the stored JSON. A null result is swapped below for
            // an empty map so later lookups keep working.
            this.HiddenNotificationsStringToTypeFlag = JsonConvert.DeserializeObject<Dictionary<string, int>>(conf);
            if (this.HiddenNotificationsStringToTypeFlag == null)
            {
                this.HiddenNotificationsStringToTypeFlag = new Dictionary<string, int>();
            }
        }

        /// <summary>
        /// Only better-AP notifications have an action here, matching
        /// listofActionableNotificationTypes. It connects by the suggested AP's SSID, not its
        /// BSSID.
        /// </summary>
        public void ActionClicked(UIUtils.NotificationInfo ni)
        {
            if (ni != null && ni.type == UIUtils.NotificationType.NotificationAPBetter)
            {
                if (ni.apinfo != null)
                {
                    Globals.APTable.ConnectToSSID(ni.apinfo.SSID);
                }
                else
                {
                    StaticLogger.logger.SendError("Recommendation Action clicked but no APInfo");
                }
            }
        }

        /// <summary>
        /// Removes the type from the table at once and records it as hidden under its AP key, so
        /// IsTypeHidden drops later incoming items of that type.
        /// </summary>
        public void HideClicked(UIUtils.NotificationInfo ni)
        {
            if (ni != null)
            {
                RemoveTypeFromTable(ni.type);
                //Save typetohide
                _updatingConfig = true;
                // The key rule here must match the one in IsTypeHidden, or a hidden type would be
                // stored under a key that the check never reads.
                String AP = "";
                //FOR ALL
                //BECAUSE SOME NEED "BSSID" SOME NEED "ALL"
                if (ni.apinfo != null && ni.type != UIUtils.NotificationType.NotificationTip)
                {
                    AP = ni.apinfo.BSSID;
                }
                else
                {
                    AP = "*";
                }
                if(HiddenNotificationsStringToTypeFlag != null)
                {
                    if (HiddenNotificationsStringToTypeFlag.ContainsKey(AP))
                    {
                        // Example: if the key holds 4 and the type's value is 8, the mask becomes
                        // 12. The check uses bitwise AND, so a type counts as hidden when any of
                        // its bits is set in the mask.
                        HiddenNotificationsStringToTypeFlag[AP] = (HiddenNotificationsStringToTypeFlag[AP] | (int)ni.type);
                    }
                    else
                    {
                        HiddenNotificationsStringToTypeFlag.Add(AP, 0 | (int)ni.type);
                    }
                    if (HiddenNotificationsStringToTypeFlag.Count > 0)
                    {
                        // The whole map is saved as JSON under the same config attribute that
                        // UpdateHiddenNotifications reads.
                        ServiceHelper.SetConfigAttribute(KUIHelper.CONFIG_HIDDENRECS, JsonConvert.SerializeObject(HiddenNotificationsStringToTypeFlag));
                    }
                }
                _updatingConfig = false;
            }
        }

        /// <summary>
        /// Removes only the first model of the type. AddSingleToTable adds a type only when none is
        /// present, so one call normally clears it. A missing type only logs a warning, which
        /// happens when a cleared signal arrives for a type that was never shown.
        /// </summary>
        public void RemoveTypeFromTable(UIUtils.NotificationType type)
        {
            NotificationModel existingModel = NotificationCollection.FirstOrDefault(x => x.Type == type);

            if (existingModel != null)
            {
                StaticLogger.logger.SendVerbose("Removing now-irrelevant notification type " + type.ToString());
                NotificationCollection.Remove(existingModel);
            }
            else
            {
                StaticLogger.logger.SendWarn("Trying to remove nonexistant notification type " + type.ToString());
            }
        }

        /// <summary>
        /// A MALPLikelyHVAP notification is hidden whenever the current AP is a corporate one,
        /// regardless of stored settings. Otherwise a notification is hidden when its type's bit is
        /// set under its own key. A notification with AP info is checked only against its BSSID
        /// entry, never against "*".
        /// </summary>
        private bool IsTypeHidden(UIUtils.NotificationInfo ni)
        {
            String AP = "";
            //FOR ALL
            //BECAUSE SOME NEED "BSSID" SOME NEED "ALL"
            if (ni.apinfo != null && ni.type != UIUtils.NotificationType.NotificationTip)
            {
                AP = ni.apinfo.BSSID;
            }
            else
            {
                AP = "*";
            }
            if (ni.type == NotificationType.NotificationMALPLikelyHVAP && Globals.MainHelper.kaps.isCorpAP())
            {
                return true;
            }
            if (HiddenNotificationsStringToTypeFlag != null && HiddenNotificationsStringToTypeFlag.ContainsKey(AP) && ((HiddenNotificationsStringToTypeFlag[AP] & (int)ni.type) != 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only these types are shown. AddSingleToTable ignores every other type except the cleared
        /// types in dictOfClearToRegular.
        /// </summary>
        private List<UIUtils.NotificationType> listofNotificationTypesWeShow = new List<NotificationType>()
        {
            UIUtils.NotificationType.NotificationAPBetter,
            UIUtils.NotificationType.NotificationChannelToGoodness,
            UIUtils.NotificationType.NotificationMALPLikelyHVAP,
            UIUtils.NotificationType.NotificationGeneric,
            UIUtils.NotificationType.NotificationServiceNotConnectedCleared,
            UIUtils.NotificationType.NotificationVPNInhibited,
            UIUtils.NotificationType.NotificationKillerCorp,
            UIUtils.NotificationType.NotificationIT,
            UIUtils.NotificationType.NotificationSSIDsDifferent,
            UIUtils.NotificationType.NotificationIEWifiBadMoved,
            UIUtils.NotificationType.NotificationFeatureTip
        };

        /// <summary>
        /// Sets IsActionable on newly added models; ActionClicked handles the same single type.
        /// </summary>
        private List<UIUtils.NotificationType> listofActionableNotificationTypes = new List<NotificationType>()
        {
            UIUtils.NotificationType.NotificationAPBetter,
        };

        public List<UIUtils.NotificationType> listOfOptimizationsWeShow = new List<NotificationType>()
        {
            UIUtils.NotificationType.NotificationOptimizationApplied,
            UIUtils.NotificationType.NotificationOptimizationReverted,
            UIUtils.NotificationType.NotificationOptimizationActive,
            UIUtils.NotificationType.LearnedNewApp,
            UIUtils.NotificationType.LowBatteryMode,
            UIUtils.NotificationType.ExcessData
        };

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
