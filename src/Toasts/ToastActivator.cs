/*
 * Handles clicks on toast notifications. The work is marshalled onto the WPF dispatcher; an empty
 * argument string opens the UI. Otherwise the arguments are read as "command&SSID", for example
 * "connect&HomeNet" connects once to HomeNet. The chosen input values then trigger always-connect
 * or don't-show actions.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.Toolkit.Uwp.Notifications;
using System.Runtime.InteropServices;
using System.Windows;
using UIUtils;

namespace Killer.Toasts
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(NotificationActivator.INotificationActivationCallback))]
    [Guid("27518961-90EE-4E20-89FD-B2A5303F89C8")]
    [ComVisible(true)]
    class ToastActivator : NotificationActivator
    {
        public override void OnActivated(string invokedArgs, NotificationUserInput userInput, string appUserModelId)
        {
            StaticLogger.logger.SendVerbose("[ToastActivator] OnActivated! " + invokedArgs + " appUserModelId " + appUserModelId);
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                if (invokedArgs.Length == 0)
                {
                    UIUtils.SharedUIHelper.StartUIFromToast();
                }
                else
                {
                    string[] splitArgs = invokedArgs.Split('&');
                    string SSID = null;
                    string command = splitArgs[0];
                    // Without an '&', SSID stays null and is passed on as null.
                    if (splitArgs.Count() > 1)
                    {
                        SSID = splitArgs[1];
                    }

                    if (command == "connect")
                    {
                        ToastHelper.connectOnce(SSID);
                    }

                    foreach (string value in userInput.Values)
                    {
                        StaticLogger.logger.SendVerbose("userinputvalue = " + value);
                    }

                    // Both input checks run independently, so one click can trigger both actions.
                    if (userInput.Values.Contains("connect"))
                    {
                        ToastHelper.connectAlways();
                    }
                    if (userInput.Values.Contains("dontshow"))
                    {
                        ToastHelper.dontShow(SSID);

                    }
                }
            }));
        }
    }
}
