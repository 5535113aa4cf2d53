/*
 * A user control whose only code loads its XAML content.
 */
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components.Generic
{
    public partial class DonutSpinnerControl : UserControl
	{
		public DonutSpinnerControl()
		{
			InitializeComponent();
		}
	}
}
