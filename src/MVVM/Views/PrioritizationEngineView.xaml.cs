/*
 * Code-behind for a view that, when unloaded, disposes its data context if that context is exactly
 * a PrioritizationEngineViewModel.
 */
using Killer.MVVM.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views
{
	/// <summary>
	/// Interaction logic for PrioritizationEngineView.xaml
	/// </summary>
	public partial class PrioritizationEngineView : UserControl
	{
		public PrioritizationEngineView()
		{
			InitializeComponent();
		}

		private void userControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// The exact type match skips any subclass of the view model.
			if (this.DataContext != null && this.DataContext.GetType() == typeof(PrioritizationEngineViewModel))
			{
				(this.DataContext as PrioritizationEngineViewModel).Dispose();
			}
		}
	}
}
