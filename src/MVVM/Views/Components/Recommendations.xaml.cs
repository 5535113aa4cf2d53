/*
 * A recommendations panel with a list of past recommendations and per-item action and trash
 * buttons. Each button's Tag carries a NotificationInfo, which the handlers pass to the global
 * notification table as either an action or a hide request. When the list resizes, column 1 is
 * stretched to absorb the width that the other columns do not use.
 */
using System.Windows;
using System.Windows.Controls;
using Killer.DataAccess;
using UIUtils;

namespace Killer.MVVM.Views.Components
{
    public partial class Recommendations : UserControl
    {
        public Recommendations() {
            InitializeComponent();
        }

        private void listPastRecs_SizeChanged(object sender, SizeChangedEventArgs e) {
            ListView view = sender as ListView;
            GridView gView = view.View as GridView;
            // Example: a list 600 wide with a scrollbar width of 17 and other columns of 100 and
            // 150 gives column 1 a width of 600 − 17 − 100 − 150 = 333. The scrollbar width is
            // always subtracted, whether or not a scrollbar is showing.
            double remainingWidth = view.ActualWidth - SystemParameters.VerticalScrollBarWidth;
            for (int iCol = 0; iCol < gView.Columns.Count; iCol++) {
                if (iCol != 1) {
                    remainingWidth -= gView.Columns[iCol].ActualWidth;
                }
            }
            gView.Columns[1].Width = remainingWidth;
        }

        private void ActionButton_Click(object sender, RoutedEventArgs e) {
            UIUtils.StaticLogger.logger.SendVerbose("actionbutton clicked");
            object tag = (sender as Button).Tag;
            // Exact type check: a null Tag or any other object type skips the table call, and only
            // the logging runs.
            if(tag?.GetType() == typeof(UIUtils.NotificationInfo)) {
                NotificationInfo notification = (NotificationInfo)tag;
                Globals.NotificationTbl.ActionClicked(notification);
            }
            // The null-conditional chain logs an empty SSID instead of throwing when the tag, its
            // apinfo, or the SSID is missing.
            UIUtils.StaticLogger.logger.SendVerbose("actionbutton " + ((sender as Button).Tag as NotificationInfo)?.apinfo?.SSID);
        }

        private void TrashButton_Click(object sender, RoutedEventArgs e) {
            UIUtils.StaticLogger.logger.SendVerbose("trashbutton clicked");
            object tag = (sender as Button).Tag;
            if (tag?.GetType() == typeof(UIUtils.NotificationInfo)) {
                NotificationInfo notification = (NotificationInfo)tag;
                Globals.NotificationTbl.HideClicked(notification);
            }
        }

        private void userControl_Unloaded(object sender, RoutedEventArgs e) {
            // Disposes the data context only when it is exactly an IntelligenceEngineViewModel.
            if (DataContext != null && DataContext.GetType() == typeof(Killer.MVVM.ViewModels.IntelligenceEngineViewModel)) {
                (DataContext as Killer.MVVM.ViewModels.IntelligenceEngineViewModel).Dispose();
            }
        }
    }
}
