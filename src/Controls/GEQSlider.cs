/*
 * Equalizer band slider that raises UI Automation value-change events and supplies a localized
 * narration string for its band.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace DAXDesktopUI.Controls
{
    public class GEQSlider :Slider
    {
        /// <summary>
        /// Gets or sets Band number
        /// 1-20
        /// </summary>
        public int BandIndex { get; set; }        

        /// <summary>
        /// Indexed by BandIndex - 1, so BandIndex must be 1 to 20 or building the narration throws.
        /// </summary>
        private int[] _frequencys = new int[]
        {
            47, 141, 234, 328, 469, 659, 844, 1031, 1313, 1688, 2250, 3000, 3750, 4688, 5813,
            7125, 9000, 11250, 13875, 19688
        };

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ValuePeerHelper<GEQSlider>(this, AutomationControlType.Slider);
        }

        /// <summary>
        /// Forwards the change to this slider's automation peer, when one exists, so assistive
        /// tools hear the new value.
        /// </summary>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            var peer = UIElementAutomationPeer.FromElement(this) as ValuePeerHelper<GEQSlider>;
            if (peer != null)
                peer.RaiseValuePropertyChangedEvent(oldValue, newValue);
        }

        public string GetNarValueString()
        {
            int frequency = _frequencys[BandIndex - 1];
            // The value is divided by 16 and rounded to one decimal; for example, 40 reads as 2.5.
            return string.Format(DAXStrings.MultiLangs.IDS_BAND_CONTROL_NAR,
                frequency, BandIndex, Math.Round(Value/16, 1));
        }
    }
}
