/*
 * Lays out children as back-to-back segments on a timeline. Only children with a StartTime are
 * arranged. They are sorted by start, and each one stretches from its own start to the next
 * child's start. The last child stretches to MaxTime. Measuring is inherited from TimelinePanel.
 */
using System;
using System.Linq;
using System.Windows;

namespace Garvelix.UI.View.Controls.Timeline
{
    public class TimelineCameraPanel : TimelinePanel
    {
        #region Dependency Objects/Properties

        /// <summary>
        /// End point of the last segment. Changing it re-runs arrange.
        /// </summary>
        public static readonly DependencyProperty MaxTimeProperty = DependencyProperty.Register("MaxTime", typeof(TimeSpan), typeof(TimelineCameraPanel), new FrameworkPropertyMetadata(TimeSpan.FromSeconds(60), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsArrange));
        public TimeSpan MaxTime
        {
            get { return (TimeSpan)GetValue(MaxTimeProperty); }
            set { SetValue(MaxTimeProperty, value); }
        }
        #endregion

        #region Panel

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Children with no StartTime are left out of this list and so are never arranged by
            // this panel. OrderBy is stable, so children with equal starts keep their collection
            // order.
            var children = Children.Cast<UIElement>().Where(x => GetStartTime(x) != null).OrderBy(x => GetStartTime(x).Value).ToList();
            for (int index = 0; index < children.Count(); index++)
            {
                var child = children[index];
                var startDate = GetStartTime(child);
                var endDate = MaxTime;
                var nextIndex = index + 1;
                if (nextIndex < children.Count())
                {
                    var nextChild = children[nextIndex];
                    endDate = GetStartTime(nextChild).Value;
                }
                ArrangeChild(child, finalSize.Height, startDate.Value, endDate);
            }
            return finalSize;
        }

        /// <summary>
        /// A separate private method with its own parameters; it does not override the base
        /// ArrangeChild. Example: with PixelsPerTick 0.00001, a start of 2 s (20,000,000 ticks)
        /// gives x 200, and a next start of 5 s gives width 300. A duplicate start gives width 0.
        /// </summary>
        private void ArrangeChild(UIElement child, double elementHeight, TimeSpan startDate, TimeSpan endDate)
        {
            var x = startDate.Ticks * PixelsPerTick;
            var duration = endDate.Ticks - startDate.Ticks;
            var width = duration * PixelsPerTick;
            if (width < 0 || double.IsNaN(width))
                width = 0;
            ((FrameworkElement)child).Width = width;

            //Arrange child by applying all of our calculations
            child.Arrange(new Rect(x - Offset, 0, width, elementHeight));
        }

        #endregion
    }
}
