/*
 * A slideshow card control that exposes a gradient background, a title, a subtitle and a content
 * string as bindable dependency properties for its XAML template. It has no logic beyond the
 * property wrappers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Killer.MVVM.Views.Components
{
    public partial class SlideshowComponent : UserControl
    {
        /// <summary>
        /// Defaults to null, so the card has no gradient until a brush is bound or set.
        /// </summary>
        public static readonly DependencyProperty CardBackgroundColorProperty =
            DependencyProperty.Register(
                nameof(CardBackgroundColor),
                typeof(LinearGradientBrush),
                typeof(SlideshowComponent),
                new PropertyMetadata(null));

        /// <summary>
        /// Defaults to an empty string rather than null, so text bindings show nothing instead of a
        /// missing value. The same applies to SubTitle and CardContent.
        /// </summary>
        public static readonly DependencyProperty CardTitleProperty =
            DependencyProperty.Register(
                nameof(CardTitle),
                typeof(string),
                typeof(SlideshowComponent),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SubTitleProperty =
            DependencyProperty.Register(
                nameof(SubTitle),
                typeof(string),
                typeof(SlideshowComponent),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty CardContentProperty =
            DependencyProperty.Register(
                nameof(CardContent),
                typeof(string),
                typeof(SlideshowComponent),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// The CLR wrapper only forwards to GetValue and SetValue, so bindings that set the
        /// dependency property directly skip any code added here. The other three wrappers behave
        /// the same way.
        /// </summary>
        public LinearGradientBrush CardBackgroundColor
        {
            get => (LinearGradientBrush)GetValue(CardBackgroundColorProperty);
            set => SetValue(CardBackgroundColorProperty, value);
        }

        public string CardTitle
        {
            get => (string)GetValue(CardTitleProperty);
            set => SetValue(CardTitleProperty, value);
        }

        public string SubTitle
        {
            get => (string)GetValue(SubTitleProperty);
            set => SetValue(SubTitleProperty, value);
        }

        public string CardContent
        {
            get => (string)GetValue(CardContentProperty);
            set => SetValue(CardContentProperty, value);
        }

        public SlideshowComponent()
        {
            InitializeComponent();
        }
    }
}
