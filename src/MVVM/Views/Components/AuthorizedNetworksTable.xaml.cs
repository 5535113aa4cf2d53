/*
 * Code-behind that only loads the XAML layout for the authorized-networks table; it adds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using Killer.MVVM.ViewModels;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for AuthorizedNetworksTable.xaml
    /// </summary>

    public partial class AuthorizedNetworksTable : UserControl
    {
        public AuthorizedNetworksTable()
        {
            InitializeComponent();
        }
    }
}
