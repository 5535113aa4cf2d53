/*
 * Code-behind that only loads the XAML layout of the authorized-networks card.
 */
using System.Windows.Controls;

namespace Killer.MVVM.Views.Components
{
    /// <summary>
    /// Interaction logic for AuthorizedNetworksCard.xaml
    /// </summary>
    public partial class AuthorizedNetworksCard : UserControl
    {
        public AuthorizedNetworksCard()
        {
            InitializeComponent();
        }
    }
}
