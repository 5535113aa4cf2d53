/*
 * A card header control with a bindable title, icon and navigation command. When it unloads and
 * its data context is exactly a MainViewModel, it disposes that view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Killer.MVVM.ViewModels;

namespace Killer.MVVM.Views.Components.Generic
{
    public partial class CardHeader : UserControl
	{
		/// <summary>
		/// Defaults to an empty string rather than null.
		/// </summary>
		public static readonly DependencyProperty Custom1x1TitleProperty = DependencyProperty.Register("Custom1x1Title", typeof(string), typeof(CardHeader), new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty CardIconProperty = DependencyProperty.Register("CardIcon", typeof(object), typeof(CardHeader), new PropertyMetadata(null));

		public static readonly DependencyProperty NavigateToCommandProperty = DependencyProperty.Register("NavigateToCommand", typeof(ICommand), typeof(CardHeader), new PropertyMetadata(null));

		public string Custom1x1Title
		{
			get
			{
				return (string)GetValue(Custom1x1TitleProperty);
			}
			set
			{
				SetValue(Custom1x1TitleProperty, value);
			}
		}

		public object CardIcon
		{
			get
			{
				return GetValue(CardIconProperty);
			}
			set
			{
				SetValue(CardIconProperty, value);
			}
		}

		public ICommand NavigateToCommand
		{
			get
			{
				return (ICommand)GetValue(NavigateToCommandProperty);
			}
			set
			{
				SetValue(NavigateToCommandProperty, value);
			}
		}

		public CardHeader()
		{
			InitializeComponent();
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// The exact type comparison means a subclass of MainViewModel is not disposed, and any
			// other context is left alone. The null check comes first so GetType is never called
			// on a missing context.
			if (base.DataContext != null && base.DataContext.GetType() == typeof(MainViewModel))
			{
				((MainViewModel)base.DataContext).Dispose();
			}
		}
	}
}
