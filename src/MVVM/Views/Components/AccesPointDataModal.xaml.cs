/*
 * Code-behind for a user control that, when unloaded, disposes its data context if that context is
 * exactly an IntelligenceEngineViewModel.
 */
using Killer.MVVM.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components
{
	/// <summary>
	/// Interaction logic for AccessPointDataModal.xaml
	/// </summary>
	public partial class AccessPointDataModal : UserControl
	{
		public AccessPointDataModal()
		{
			InitializeComponent();
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// The exact type match skips any subclass of the view model.
			if (this.DataContext != null && this.DataContext.GetType() == typeof(IntelligenceEngineViewModel))
			{
				(this.DataContext as IntelligenceEngineViewModel).Dispose();
			}
		}
	}
}
