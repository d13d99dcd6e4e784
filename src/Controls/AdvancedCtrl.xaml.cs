/*
 * Hosts the graphic equalizer: a row of sliders in gridSliders whose thumb centres are traced by a
 * spline, keyboard and touch ways to move between and set them, focus-triggered tooltips on toggle
 * buttons, and a swap of the shared control resources when high contrast changes. Slider value
 * changes and grid resizes both redraw the curve. A mouse sweep across the sliders sets them only
 * while a press that began on the panel is still held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DAXDesktopUI.Controls
{
    /// <summary>
    /// AdvancedCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class AdvancedCtrl : UserControl
    {
        private ViewModel.AdvancedCtlViewModel _viewModel;
        private DispatcherTimer _toolTipTimer = new DispatcherTimer();
        private ResourceDictionary _appControlResources;
   
        public AdvancedCtrl()
        {
            _viewModel = new ViewModel.AdvancedCtlViewModel(this);
            DataContext = _viewModel;
            InitializeComponent();
            // Gives the first twenty sliders a range symmetric around zero; for example, a maximum
            // range of 12 gives -12 to 12. gridSliders must hold at least twenty GEQSlider
            // children, or the index or cast throws.
            for (int i = 0; i < 20; i++)
            {
                GEQSlider sd = ((GEQSlider)this.gridSliders.Children[i]);
                sd.Maximum = _viewModel.GEQMaximumRange;
                sd.Minimum = -_viewModel.GEQMaximumRange;
            }

            if (Application.Current.Resources.MergedDictionaries.Count > 0)
            {
                // The Source string must match exactly. If no merged dictionary matches,
                // _appControlResources stays null and AdjustDrawResources does nothing.
                _appControlResources = Application.Current.Resources.MergedDictionaries.FirstOrDefault(
                    t => t.Source != null && t.Source.OriginalString == "Styles/ControlsResources.xaml");
                AdjustDrawResources();
                // The static event is left while the control is out of the tree, so it does not
                // hold the control.
                Loaded += (sender, e) => SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
                Unloaded += (sender, e) => SystemParameters.StaticPropertyChanged -= SystemParameters_StaticPropertyChanged;
            }
   
            // ShowDuration is in milliseconds and the integer division drops the remainder: both
            // 5000 and 5500 give 5 seconds, and anything under 1000 gives a zero interval.
            _toolTipTimer.Interval = new TimeSpan(0, 0, ToolTipService.GetShowDuration(lastTgBtn) / 1000);
            _toolTipTimer.Tick += ToolTipTimer_Tick;
        }

        private void SystemParameters_StaticPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HighContrast")
                Dispatcher.BeginInvoke(new Action(AdjustDrawResources));
        }

        /// <summary>
        /// Reloads the shared control resources and keeps only the nested dictionary that matches
        /// the contrast mode: index 0 in high contrast, otherwise the one that was at index 1. The
        /// file must merge at least two dictionaries in that order.
        /// </summary>
        private void AdjustDrawResources()
        {
            if (_appControlResources == null) return;

            // A fresh instance is loaded because the one in use has already had one of its nested
            // dictionaries removed.
            Application.Current.Resources.MergedDictionaries.Remove(_appControlResources);
            _appControlResources = new ResourceDictionary();
            _appControlResources.Source = new Uri("Styles/ControlsResources.xaml", UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Add(_appControlResources);
            if (SystemParameters.HighContrast)
                _appControlResources.MergedDictionaries.RemoveAt(1);
            else
                _appControlResources.MergedDictionaries.RemoveAt(0);

            this._viewModel.IsHighContrast = SystemParameters.HighContrast;
        }

        #region third click then cancel bug
        /// <summary>
        /// True only from a mouse press inside GEQPanel until the next release or until the pointer
        /// leaves the panel.
        /// </summary>
        bool _drawAreaPressed = false;
        private void GEQPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _drawAreaPressed = true;
        }

        private void GEQPanel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _drawAreaPressed = false;
        }

        private void GEQPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            _drawAreaPressed = false;
        }
        #endregion

       

        private void GEQPanel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!GEQPanel.IsFocused) return;

            // Exactly Shift held (as with Shift+Tab) passes through untouched. Enter moves focus
            // into the first slider.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                return;

            switch (e.Key)
            {
                case Key.Return:
                    this.firstSlider.Focus();
                    e.Handled = true;
                    break;
            }
        }

        private void Slider_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Slider sd = sender as Slider;
            // Arrow direction follows the UI language's reading direction, so in a right-to-left
            // language Left moves to the next slider.
            bool isRtl = System.Globalization.CultureInfo.GetCultureInfo(DAXStrings.MultiLangs.CurLang).
                    TextInfo.IsRightToLeft;

            switch (e.Key)
            {
                case Key.Left:
                case Key.Right:
                    // Moves to the next slider in child order, wrapping from lastSlider to
                    // firstSlider. Example: Right on index 3 in a left-to-right language focuses
                    // index 4.
                    if ((e.Key == Key.Left && isRtl) || (e.Key == Key.Right && !isRtl))
                    {
                        if (sd == this.lastSlider)
                        {
                            this.firstSlider.Focus();
                        }
                        else
                        {
                            this.gridSliders.Children[
                                (this.gridSliders.Children.IndexOf(sd) + 1)].Focus();
                        }
                    }
                    if ((e.Key == Key.Right && isRtl) || (e.Key == Key.Left && !isRtl))
                    {
                        if (sd == this.firstSlider)
                        {
                            this.lastSlider.Focus();
                        }
                        else
                        {
                            this.gridSliders.Children[
                                (this.gridSliders.Children.IndexOf(sd) - 1)].Focus();
                        }
                    }
                    // Handling the arrow here keeps the slider from also changing its value, so
                    // arrows only move focus between bands.
                    e.Handled = true;
                    break;
                case Key.Escape:
                    this.GEQPanel.Focus();
                    e.Handled = true;
                    break;
                // Tab and Escape both return focus to the panel instead of moving on to the next
                // control.
                case Key.Tab:
                    this.GEQPanel.Focus();
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the spline so each point sits at the centre of a slider's thumb. X is the
        /// middle of the slider's equal-width column. Y maps the value onto the thumb's travel
        /// (grid height less one thumb height), offset by half a thumb.
        /// </summary>
        private void SynchronizeDotsWithPoints()
        {
            tm = DateTime.Now.Ticks;

            PointCollection pc = new PointCollection();
            // The thumb comes from firstSlider's template, and all sliders are assumed to share its
            // height. While the control has never been shown the template is not applied yet; the
            // first layout's SizeChanged draws the curve then.
            Thumb thumb = firstSlider.Template.FindName("Thumb", firstSlider) as Thumb;
            if (thumb == null) return;
            int i = 0;

            foreach (UIElement sd in gridSliders.Children)
            {
                Slider slider = sd as Slider;
                // Example: a 400 by 200 grid with 20 sliders and a 20-high thumb gives separation
                // 180, and slider 0 gets x = 0.5*400/20 = 10. With range -12 to 12 (realRange 24),
                // value 0 gives y = 12*180/24 + 10 = 100, the maximum gives 10 and the minimum
                // gives 190.
                double separation = gridSliders.ActualHeight - thumb.ActualHeight;
                double realRange = slider.Maximum - slider.Minimum;
                double ptx = ((i++) + 0.5) * gridSliders.ActualWidth / gridSliders.Children.Count;
                double pty = (realRange -
                              (slider.Value - slider.Minimum)) * separation /
                             realRange + thumb.ActualHeight / 2;

                pc.Add(new Point(ptx, pty));
            }
            this.mySpline.Points = pc;
        }
        
        private long tm;
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsLoaded)
            {
                SynchronizeDotsWithPoints();
            }
        }
       
        #region Bug10780 Localization Keyboard Access Feature
        private void Slider_TouchEnter(object sender, System.Windows.Input.TouchEventArgs e)
        {
            Slider sldr = sender as Slider;
            sldr.Value = PointToSliderValue(e.GetTouchPoint(sldr).Position, sldr);
        }

        private void Slider_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_drawAreaPressed && e.LeftButton == MouseButtonState.Pressed)
            {
                Slider sldr = sender as Slider;
                sldr.Value = PointToSliderValue(e.GetPosition(sldr), sldr);
            }
        }

        /// <summary>
        /// Linear map from a y position to a value: the top gives Maximum and the bottom gives
        /// Minimum. Example: height 200, y 50 and range -12 to 12 give 24*(1-0.25)-12 = 6.
        /// Positions outside the slider yield out-of-range numbers, which the slider's coercion
        /// clamps.
        /// </summary>
        static double PointToSliderValue(Point pt, Slider slider)
        {
            return (slider.Maximum - slider.Minimum) * (1 - pt.Y / slider.ActualHeight) + slider.Minimum;
        }

        private void Slider_TouchLeave(object sender, System.Windows.Input.TouchEventArgs e)
        {
            Slider sldr = sender as Slider;
            // If this slider's thumb still holds mouse capture when the finger leaves, capture is
            // released so the thumb stops following the touch.
            Thumb thumb = Mouse.Captured as Thumb;
            if (thumb != null && thumb.TemplatedParent == sldr)
            {
                thumb.ReleaseMouseCapture();
            }
        }

        #endregion

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SynchronizeDotsWithPoints();
        }

        #region Bug10683 Localization ToolTip issues with Bass Settings
        private ToolTip _curKeyShowToolTip = null;
        private ToolTip _lastShowToolTip = null;

        private void ToggleButton_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ToggleButton tgBtn = sender as ToggleButton;
            // Only keyboard-driven focus, per the view model flag, opens a tooltip. Any hover
            // tooltip still open is closed first.
            if (tgBtn == null || !_viewModel.IsKeyboardMostRecentInput) return;

            if (_lastShowToolTip != null)
            {
                _lastShowToolTip.IsOpen = false;
                _lastShowToolTip = null;
            }

            // Works only when ToolTip holds a ToolTip object; a plain string leaves
            // _curKeyShowToolTip null and nothing opens.
            _curKeyShowToolTip = tgBtn.ToolTip as ToolTip;

            if (_curKeyShowToolTip != null)
            {
                _curKeyShowToolTip.PlacementTarget = tgBtn;
                _curKeyShowToolTip.Placement = PlacementMode.Right;
                _curKeyShowToolTip.VerticalOffset = 20;
                _curKeyShowToolTip.HorizontalOffset = -20;
                _curKeyShowToolTip.IsOpen = true;
                _toolTipTimer.Start();
            }
        }

        private void ToggleButton_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _toolTipTimer.Stop();
            if (_curKeyShowToolTip != null && _curKeyShowToolTip.IsOpen)
            {
                _curKeyShowToolTip.IsOpen = false;
                _curKeyShowToolTip = null;
            }
        }

        private void ToggleButton_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            ToggleButton tgBtn = sender as ToggleButton;
            if (tgBtn == null) return;

            // A hover tooltip for a different button closes the keyboard-opened one; hovering the
            // same button keeps it open.
            if (_curKeyShowToolTip != null && _curKeyShowToolTip != (ToolTip)tgBtn.ToolTip)
            {
                if (_curKeyShowToolTip != null)
                    _curKeyShowToolTip.IsOpen = false;
                _curKeyShowToolTip = null;
            }

            _lastShowToolTip = (ToolTip)tgBtn.ToolTip;
        }

        private void ToggleButton_ToolTipClosing(object sender, ToolTipEventArgs e)
        {
            _lastShowToolTip = null;
        }

        private void ToolTipTimer_Tick(object sender, EventArgs e)
        {
            _toolTipTimer.Stop();
            if (_curKeyShowToolTip != null)
            {
                _curKeyShowToolTip.IsOpen = false;
            }
            _curKeyShowToolTip = null;
        }

        #endregion

        private void ResetBtn_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the reset button becomes disabled while holding keyboard focus, focus moves to
            // GEQPanel instead of staying on a disabled control.
            if (!ResetBtn.IsEnabled && ResetBtn.IsKeyboardFocused && GEQPanel != null)
                GEQPanel.Focus();
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ResetGEQ();
        }

        /// <summary>
        /// Fits a label into two lines. It reads the TextBlock's non-public LineCount by
        /// reflection, shrinks the font by one unit while the text wraps to more than two lines,
        /// and splits single-line text at its last space. Each change resizes the block and raises
        /// SizeChanged again, so shrinking repeats until the text fits.
        /// </summary>
        private void TextBlock_SizeChanged(object sender, EventArgs e)
        {
            TextBlock txt = (TextBlock)sender;
            if (txt == null) return;
            //Get the number of lines
            System.Reflection.BindingFlags bindingFlags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty;
            System.Reflection.PropertyInfo lineCount = txt.GetType().GetProperty("LineCount", bindingFlags);
            int value = (int)lineCount.GetValue(txt);

            //If there are more than two lines, it reduces font size
            if (value > 2)
            {
                txt.FontSize--;
            }
            //If there just one line, it breaks at last white spaces
            else if (value == 1)
            {
                string temp = txt.Text;
                int lastIndexOfSpace = temp.LastIndexOf(' ');
                // Text with no space, or only a leading space, stays on one line, and exactly two
                // lines are left alone. Example: "Bass Boost" becomes "Bass " plus a line break
                // plus "Boost".
                if (lastIndexOfSpace > 0)
                {
                    txt.Text = temp.Insert(lastIndexOfSpace + 1, "\n");//add "\n" to last white space
                }
            }
        }
    }
}
