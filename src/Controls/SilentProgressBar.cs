/*
 * Progress bar that supplies no automation peer and otherwise behaves as the base ProgressBar.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Killer.Controls
{
    public class SilentProgressBar : ProgressBar
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return null; // fully disables UIA provider
        }
    }
}
