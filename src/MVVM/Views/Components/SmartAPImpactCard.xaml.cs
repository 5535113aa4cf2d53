/*
 * A card control with two untyped bindable values, NumNetworks and NumRatings, both null by
 * default. When it unloads, it disposes its data context if that context is exactly an
 * IntelligenceEngineViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Killer.MVVM.ViewModels;

namespace Killer.MVVM.Views.Components
{
    public partial class SmartAPImpactCard : UserControl
	{
		public static readonly DependencyProperty NumNetworksProperty = DependencyProperty.Register("NumNetworks", typeof(object), typeof(SmartAPImpactCard), new PropertyMetadata(null));

		public static readonly DependencyProperty NumRatingsProperty = DependencyProperty.Register("NumRatings", typeof(object), typeof(SmartAPImpactCard), new PropertyMetadata(null));

		public object NumNetworks
		{
			get
			{
				return GetValue(NumNetworksProperty);
			}
			set
			{
				SetValue(NumNetworksProperty, value);
			}
		}

		public object NumRatings
		{
			get
			{
				return GetValue(NumRatingsProperty);
			}
			set
			{
				SetValue(NumRatingsProperty, value);
			}
		}

		public SmartAPImpactCard()
		{
			InitializeComponent();
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// Only an exact type match is disposed: derived view models and other contexts are
			// skipped, and a missing context is caught before GetType is called.
			if (base.DataContext != null && base.DataContext.GetType() == typeof(IntelligenceEngineViewModel))
			{
				((IntelligenceEngineViewModel)base.DataContext).Dispose();
			}
		}
	}
}
