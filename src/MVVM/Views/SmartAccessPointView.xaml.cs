/*
 * Code-behind for the smart access point view. It only loads the XAML-defined layout and has no
 * event handlers or state of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Killer.MVVM.Views
{
    /// <summary>
    /// Interaction logic for SmartAccessPointView.xaml
    /// </summary>
    public partial class SmartAccessPointView : UserControl
    {
        public SmartAccessPointView()
        {
            InitializeComponent();
        }
    }
}
