/*
 * A services table whose first two list columns share, in a 30/70 ratio, the width left after the
 * scrollbar and the fixed third column.
 */
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components
{
    public partial class ServicesTable : UserControl {
        public ServicesTable() {
            InitializeComponent();
        }

        private void ListView_SizeChanged(object sender, SizeChangedEventArgs e) {
            ListView view = sender as ListView;
            GridView gView = view.View as GridView;
            double remainingWidth = view.ActualWidth - SystemParameters.VerticalScrollBarWidth - gView.Columns[2].Width;
            // Example: width 617, scrollbar 17, third column 100 gives 500 remaining, so column 0
            // gets 150 and column 1 gets 350.
            gView.Columns[0].Width = remainingWidth * 0.3;
            gView.Columns[1].Width = remainingWidth * 0.7;
        }
    }
}
