/*
 * A card control that lets markup place child elements directly inside it. The ContentProperty
 * attribute routes those children into Children, which the constructor points at the Children
 * collection of the PART_Host panel created by InitializeComponent. The card's title, icon and
 * navigation command are exposed as bindable dependency properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Killer.MVVM.Views.Components.Generic
{
    [ContentProperty("Children")]
	public partial class Card : UserControl
	{
		/// <summary>
		/// A read-only registration: only the private setter can assign it, through this key.
		/// Outside code can add elements to the collection but cannot replace the collection
		/// itself.
		/// </summary>
		public static readonly DependencyPropertyKey ChildrenProperty = DependencyProperty.RegisterReadOnly("Children", typeof(UIElementCollection), typeof(Card), new PropertyMetadata());

		public static readonly DependencyProperty Custom1x1TitleProperty = DependencyProperty.Register("Custom1x1Title", typeof(string), typeof(Card), new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty CardIconProperty = DependencyProperty.Register("CardIcon", typeof(object), typeof(Card), new PropertyMetadata(null));

		public static readonly DependencyProperty NavigateToCommandProperty = DependencyProperty.Register("NavigateToCommand", typeof(ICommand), typeof(Card), new PropertyMetadata(null));

		public UIElementCollection Children
		{
			get
			{
				return (UIElementCollection)GetValue(ChildrenProperty.DependencyProperty);
			}
			private set
			{
				SetValue(ChildrenProperty, value);
			}
		}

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

		public Card()
		{
			InitializeComponent();
			// Must come after InitializeComponent, because PART_Host does not exist before then
			// and the content children would have nowhere to go.
			Children = PART_Host.Children;
		}
	}
}
