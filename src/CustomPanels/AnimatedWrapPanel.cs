using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WPFExplorer.CustomPanels
{
    /// <summary>
    /// Base of the file list's panel: holds the tile size, the scroll state and the sliding of
    /// tiles after a scroll. While a slide runs, MainWindow.isAnimating is true.
    /// </summary>
    public class AnimatedWrapPanel : VirtualizingPanel
    {
        public static int itemWidth = 204;
        public static int itemHeight = 104;

        protected double _HorizontalOffset;
        protected Size _availableSize;
        protected Size _extent;
        /// <summary>
        /// Set by a scroll; the next arrange pass slides the tiles and ArrangeOverride ends it.
        /// </summary>
        protected bool animated;

        // The offset at which the tiles stood after the last arrange pass.
        private double arrangedOffset;
        // Counts the passes that started slides, so that only the newest slides end isAnimating.
        private int slidePass;
        private bool sliding;

        protected void AnimatedArrange(UIElement child, Rect rect)
        {
            child.Arrange(rect);
            if (!animated) { return; }

            TranslateTransform tt = child.RenderTransform as TranslateTransform;
            if (tt == null)
            {
                tt = new TranslateTransform();
                child.RenderTransform = tt;
            }
            // The slide starts where the tile is seen now: its place before the scroll plus what
            // is left of a slide still running.
            double from = tt.X + _HorizontalOffset - arrangedOffset;
            DoubleAnimation slide = new DoubleAnimation(from, 0, new Duration(TimeSpan.FromMilliseconds(250)));
            slide.DecelerationRatio = 1;
            if (!sliding)
            {
                sliding = true;
                slidePass++;
            }
            int pass = slidePass;
            slide.Completed += (s, e) => { if (pass == slidePass) { MainWindow.isAnimating = false; } };
            MainWindow.isAnimating = true;
            tt.BeginAnimation(TranslateTransform.XProperty, slide);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            animated = false;
            sliding = false;
            arrangedOffset = _HorizontalOffset;
            return finalSize;
        }
    }
}
