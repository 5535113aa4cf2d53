/*
 * Logs that the page unloaded, then disposes its IntelligenceEngineViewModel.
 */
using Killer.MVVM.ViewModels;
using System.Windows;
using System.Windows.Controls;
using UIUtils;

namespace Killer.MVVM.Views
{
    /// <summary>
    /// Interaction logic for IntelligenceEngineView.xaml
    /// </summary>
    public partial class IntelligenceEngineView : UserControl
    {
        public IntelligenceEngineView()
        {
            InitializeComponent();
        }

        private void userControl_Unloaded(object sender, RoutedEventArgs e)
        {
            StaticLogger.logger.SendVerbose("IntelligenceEngine View unloaded");
            // This is an exact type comparison: a null context or any other type, including a
            // subclass, is only logged and never disposed.
            if (DataContext != null && DataContext.GetType() == typeof(IntelligenceEngineViewModel))
            {
                (DataContext as IntelligenceEngineViewModel).Dispose();
            }
        }
    }
}
