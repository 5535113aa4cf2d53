/*
 * Dashboard settings control whose only code-behind state is the IsQuickSettingsVersion flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for DashboardSettings.xaml
    /// </summary>
    public partial class DashboardSettings : UserControl
    {
        /// <summary>
        /// Registered as bool? with default true but read back as bool, so a null value makes the
        /// getter throw; _isQuickSettings only changes when the CLR setter is used.
        /// </summary>
        public static readonly DependencyProperty IsQuickSettingsVersionProperty =
           DependencyProperty.Register("IsQuickSettingsVersion", typeof(bool?), typeof(DashboardSettings), new PropertyMetadata(true));
        private bool _isQuickSettings;
        public DashboardSettings()
        {
            InitializeComponent();
        }

        public bool IsQuickSettingsVersion
        {
            get { return (bool)GetValue(IsQuickSettingsVersionProperty); }
            set
            {
                SetValue(IsQuickSettingsVersionProperty, value);
                _isQuickSettings = value;
            }
        }

    }
}
