/*
 * Lays the visible children out across the full width. The first child starts at the left edge,
 * the last visible one ends flush at the right edge, and the left edges are evenly spaced between
 * them. With two or fewer visible children it is a plain UniformGrid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DAXDesktopUI.Controls
{
    public class AdvTogglePanel : UniformGrid
    {
        double _lastChildWidth;

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);
                if (child.Visibility != System.Windows.Visibility.Collapsed)
                    _lastChildWidth = child.DesiredSize.Width;
            }

            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            int cldrCount = GetValidChildCount();
            if (cldrCount <= 2)
            {
                return base.ArrangeOverride(arrangeSize);
            }

            // Example: width 300, last visible child 60 wide, five visible children gives
            // (300-60)/4 = 60, so the left edges are 0, 60, 120, 180, 240 and the last child ends
            // at 300.
            double marginWidth = (arrangeSize.Width - _lastChildWidth) / (cldrCount - 1);
            double currAdjWidth = 0;

            foreach (UIElement child in InternalChildren)
            {
                Rect rect = new Rect(currAdjWidth, 0, child.DesiredSize.Width, arrangeSize.Height);
                child.Arrange(rect);
                // Collapsed children are still arranged but do not advance the position.
                if (child.Visibility != System.Windows.Visibility.Collapsed)
                {
                    currAdjWidth += (marginWidth );
                }
            }
            return arrangeSize;
        }

        private int GetValidChildCount()
        {
            int validCount = 0;
            foreach (UIElement ele in InternalChildren)
            {
                if (ele.Visibility != Visibility.Collapsed)
                    validCount++;
            }
            return validCount;
        }
    }
}
