/*
 * Navigation bar button whose caption, icon name, brush, command, selected state and index are
 * dependency properties set from XAML or bindings. When its radio button becomes checked while the
 * item is not already selected, it raises a static focus request shared by all instances and then
 * runs its command if CanExecute allows it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Killer.Core;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for NavBarItem.xaml
    /// </summary>
    public partial class NavBarItem : UserControl
    {
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register(nameof(Caption), typeof(string), typeof(NavBarItem), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty IconNameProperty =
                DependencyProperty.Register(nameof(IconName), typeof(string), typeof(NavBarItem), new PropertyMetadata(null, UpdateIconName));

        public static readonly DependencyProperty ForegroundBrushProperty =
                DependencyProperty.Register(nameof(ForegroundBrush), typeof(SolidColorBrush), typeof(NavBarItem), new PropertyMetadata(null, UpdateIconForeground));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(RelayCommand), typeof(NavBarItem), new PropertyMetadata(null));

        /// <summary>
        /// Read in RadioButton_Checked to tell a check that follows the current view from one
        /// caused by the user.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(NavBarItem), new PropertyMetadata(false));

        /// <summary>
        /// Registered under the name BtnIndex, the CLR wrapper it backs; defaults to 0.
        /// </summary>
        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register(nameof(BtnIndex), typeof(int), typeof(NavBarItem), new PropertyMetadata(0));

        public NavBarItem()
        {
            InitializeComponent();
        }

        public SolidColorBrush ForegroundBrush
        {
            get => (SolidColorBrush)GetValue(ForegroundBrushProperty);
            set => SetValue(ForegroundBrushProperty, value);
        }

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public string IconName
        {
            get => (string)GetValue(IconNameProperty);
            set => SetValue(IconNameProperty, value);
        }

        public RelayCommand? Command
        {
            get => (RelayCommand?)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public int BtnIndex
        {
            get => (int)GetValue(IndexProperty);
            set => SetValue(IndexProperty, value);
        }

        /// <summary>
        /// Writes the new value back to the same property; since it equals the current value, no
        /// further change is raised, so the callback does not recurse.
        /// </summary>
        private static void UpdateIconForeground(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavBarItem)d).ForegroundBrush = e.NewValue as SolidColorBrush;
        }

        /// <summary>
        /// Same write-back as UpdateIconForeground, for the icon name.
        /// </summary>
        private static void UpdateIconName(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavBarItem)d).IconName = e.NewValue as string;
        }

        /// <summary>
        /// Static, so handlers hear a request from any NavBarItem instance, and the event holds its
        /// subscribers for as long as they stay subscribed.
        /// </summary>
        public static event System.Action? RequestFocusMainContent;

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // IsSelected is already set when the check follows the current view, not a click.
            if (IsSelected) return;

            // Focus is requested before the command runs, whether or not the command can execute.
            RequestFocusMainContent?.Invoke();

            // With no Command the null-conditional result is null, which is not true, so nothing
            // runs; CanExecute and Execute both get a null parameter.
            if (this.Command?.CanExecute(null) == true)
            {
                this.Command.Execute(null);
            }
        }
    }
}
