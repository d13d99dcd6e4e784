/*
 * Generic automation peer that lets any framework element choose which control type it reports.
 * Its runtime type name is used as the class name.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace DAXDesktopUI.Controls
{
    public class PeerHelper<T> : FrameworkElementAutomationPeer where T : FrameworkElement
    {
        private AutomationControlType _type;

        public PeerHelper(T owner, AutomationControlType type) : base(owner)
        {
            _type = type;
        }

        protected override string GetClassNameCore()
        {
            return Owner.GetType().Name;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return _type;
        }
    }
}
