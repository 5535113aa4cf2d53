/*
 * Holds no state and sets up nothing: the constructor and Dispose are both empty, so it only
 * provides a ViewModel instance.
 */
using Killer.Core;
using static Killer.DataAccess.Globals;
using Killer.KStringDB;
using Killer.MVVM.Models;
using Microsoft.Toolkit.Uwp.Notifications;
using SpeedtestCustom;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;

namespace Killer.MVVM.ViewModels
{
    public class GameFastViewModel : ViewModel
    {

        public override void Dispose()
        {
        }

        public GameFastViewModel()
        {

        }
    }
}
