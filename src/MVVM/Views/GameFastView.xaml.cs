using System.Windows.Controls;

namespace Killer.MVVM.Views
{
    /// <summary>
    /// Interaction logic for GameFastView.xaml
    /// </summary>
    public partial class GameFastView : UserControl
    {
        /// <summary>
        /// The code-behind only loads the XAML; this view handles no events here.
        /// </summary>
        public GameFastView()
        {
            InitializeComponent();
        }
    }
}
