/*
 * A toggle with a text label that exposes TextToShow and IsToggleChecked as bindable properties.
 * It reports clicks through its own ToggleClicked event: the click handler reads the inner
 * button's checked state and passes it to subscribers, with this control as the sender rather than
 * the inner button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Killer.MVVM.Views.Components.Generic
{
    public partial class ToggleWithText : UserControl
	{
		public delegate void ToggleClickHandler(object sender, bool isChecked);

		public static readonly DependencyProperty TextToShowProperty = DependencyProperty.Register("TextToShow", typeof(string), typeof(ToggleWithText), new PropertyMetadata(null));

		public static readonly DependencyProperty IsToggleCheckedProperty = DependencyProperty.Register("IsToggleChecked", typeof(bool), typeof(ToggleWithText), new PropertyMetadata(false));

		public string TextToShow
		{
			get
			{
				return (string)GetValue(TextToShowProperty);
			}
			set
			{
				SetValue(TextToShowProperty, value);
			}
		}

		public bool IsToggleChecked
		{
			get
			{
				return (bool)GetValue(IsToggleCheckedProperty);
			}
			set
			{
				SetValue(IsToggleCheckedProperty, value);
			}
		}

		public event ToggleClickHandler ToggleClicked;

		public ToggleWithText()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A null IsChecked, as on an indeterminate toggle, is reported as false. Nothing is raised
		/// when there are no subscribers.
		/// </summary>
		private void ToggleButton_Click(object sender, RoutedEventArgs e)
		{
			ToggleClicked?.Invoke(this, (sender as ToggleButton).IsChecked.GetValueOrDefault());
		}
	}
}
