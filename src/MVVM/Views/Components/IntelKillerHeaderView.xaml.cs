/*
 * A header view that loads its XAML content. Its button click handler does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components
{
    public partial class IntelKillerHeaderView : UserControl
	{
		public IntelKillerHeaderView()
		{
			InitializeComponent();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
		}
	}
}
