/*
 * Automation peer for range controls that adds the Value pattern, so assistive tools can read and
 * set the value as text. GEQSlider uses it for narration strings and change events.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls.Primitives;

namespace DAXDesktopUI.Controls
{
    public class ValuePeerHelper<T>: FrameworkElementAutomationPeer, IValueProvider where T: RangeBase
    {
        private AutomationControlType _type;

        public ValuePeerHelper(T owner, AutomationControlType type):
            base(owner)
        {
            _type = type;
        }

        string IValueProvider.Value
        {
            get
            {
                // GEQSlider gives its formatted band description; other range controls give the
                // raw number.
                if (Owner is GEQSlider)
                    return ((GEQSlider)Owner).GetNarValueString();
                return ((Owner as RangeBase).Value).ToString();
            }
        }


        protected override string GetClassNameCore()
        {
            return Owner.GetType().Name;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return _type;
        }

        bool IValueProvider.IsReadOnly
        {
            // Read-only while the owner is disabled.
            get { return !this.IsEnabled(); }
        }

        /// <summary>
        /// Parsed with the current culture; non-numeric text throws FormatException, and
        /// out-of-range numbers are coerced by the control.
        /// </summary>
        void IValueProvider.SetValue(string value)
        {
            (Owner as RangeBase).Value = Double.Parse(value);
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // Only the Value pattern is served here; other patterns fall back to the base peer.
            if(patternInterface == PatternInterface.Value)
            {
                return this;
            }
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Called from GEQSlider.OnValueChanged. It sends raw numbers, not the narration string.
        /// </summary>
        internal void RaiseValuePropertyChangedEvent(double oldValue, double newValue)
        {
            RaisePropertyChangedEvent(ValuePatternIdentifiers.ValueProperty,
                oldValue.ToString(), newValue.ToString());
        }
    }
}
