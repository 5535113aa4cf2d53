/*
 * A user control with two content slots, MainContent and SubContent. Each is an untyped dependency
 * property, so any object or element can be set or bound to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components
{
    public partial class CustomGrid2Vertical : UserControl
	{
		/// <summary>
		/// Registered with a null default, so the slot stays empty until a value is assigned or
		/// bound.
		/// </summary>
		public static readonly DependencyProperty MainContentProperty = DependencyProperty.Register("MainContent", typeof(object), typeof(CustomGrid2Vertical), new PropertyMetadata(null));

		public static readonly DependencyProperty SubContentProperty = DependencyProperty.Register("SubContent", typeof(object), typeof(CustomGrid2Vertical), new PropertyMetadata(null));

		public object MainContent
		{
			get
			{
				return GetValue(MainContentProperty);
			}
			set
			{
				SetValue(MainContentProperty, value);
			}
		}

		public object SubContent
		{
			get
			{
				return GetValue(SubContentProperty);
			}
			set
			{
				SetValue(SubContentProperty, value);
			}
		}

		public CustomGrid2Vertical()
		{
			InitializeComponent();
		}
	}
}
