/*
 * A user control with three content slots: HeaderContent, MainContent and SubContent. Each is an
 * untyped dependency property with a null default. The CLR properties only wrap GetValue and
 * SetValue, so a value set by a binding through the property system does not pass through these
 * setters.
 */
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components
{
    public partial class CustomGrid3Vertical : UserControl
	{
		/// <summary>
		/// Typed as object, so the slot can hold either a UI element or a data object.
		/// </summary>
		public static readonly DependencyProperty HeaderContentProperty = DependencyProperty.Register("HeaderContent", typeof(object), typeof(CustomGrid3Vertical), new PropertyMetadata(null));

		public static readonly DependencyProperty MainContentProperty = DependencyProperty.Register("MainContent", typeof(object), typeof(CustomGrid3Vertical), new PropertyMetadata(null));

		public static readonly DependencyProperty SubContentProperty = DependencyProperty.Register("SubContent", typeof(object), typeof(CustomGrid3Vertical), new PropertyMetadata(null));

		public object HeaderContent
		{
			get
			{
				return GetValue(HeaderContentProperty);
			}
			set
			{
				SetValue(HeaderContentProperty, value);
			}
		}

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

		public CustomGrid3Vertical()
		{
			InitializeComponent();
		}
	}
}
