/*
 * Border that reports itself to UI Automation as a Custom control named EqualizerPanel.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace DAXDesktopUI.Controls
{
    public class EqualizerPanel : Border
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new PeerHelper<EqualizerPanel>(this, AutomationControlType.Custom);
        }
    }
}
