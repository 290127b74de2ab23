/*
 * A panel that places each child horizontally by time. Children carry attached StartTime and
 * EndTime values. A child's left edge is its start ticks times PixelsPerTick, minus Offset. Its
 * width comes from the end time, or, when there is no end time or UsesWidth is set, from its own
 * size. Every child gets the panel's full height. While DragStartTime or DragEndTime is set, it
 * replaces the stored time for layout. Changes to StartTime or EndTime force an immediate relayout
 * of the nearest TimelinePanel ancestor, except while the matching drag value is set.
 */
using System.Linq;
using System.Windows;
using System;
using System.Windows.Controls;
using Garvelix.UI.View.Helpers;

namespace Garvelix.UI.View.Controls.Timeline
{
    public class TimelinePanel : Panel
    {
        #region Dependency Objects/Properties

        /// <summary>
        /// Scale from time to pixels. Example: one second is 10,000,000 ticks, so 0.00001 gives 100
        /// px per second. At the default 0 every positioned child lands at x 0 with width clamped
        /// to 3. Infinity skips time placement altogether.
        /// </summary>
        public static readonly DependencyProperty PixelsPerTickProperty = DependencyProperty.Register("PixelsPerTick", typeof(double), typeof(TimelinePanel), new FrameworkPropertyMetadata(0.0d, FrameworkPropertyMetadataOptions.AffectsArrange));
        /// <summary>
        /// The typical width/height of one tick as maintained by the parent control.
        /// </summary>
        public double PixelsPerTick
        {
            get { return (double)GetValue(PixelsPerTickProperty); }
            set { SetValue(PixelsPerTickProperty, value); }
        }
        
        /// <summary>
        /// Subtracted from every child's x, scrolling the whole timeline left by that many pixels.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(double), typeof(TimelinePanel), new FrameworkPropertyMetadata(0.0d, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        /// <summary>
        /// A child without a start time is not placed by time. It ends up at x 0, width 3, before
        /// Offset.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.RegisterAttached("StartTime", typeof(TimeSpan?), typeof(TimelinePanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(StartTime_Changed)));
        public static void SetStartTime(DependencyObject obj, TimeSpan? value)
        {
            obj.SetValue(StartTimeProperty, value);
        }

        public static TimeSpan? GetStartTime(DependencyObject obj)
        {
            return (TimeSpan?)obj.GetValue(StartTimeProperty);
        }

        /// <summary>
        /// Used together with the start time to size the child, unless UsesWidth is true.
        /// </summary>
        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.RegisterAttached("EndTime", typeof(TimeSpan?), typeof(TimelinePanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(EndTime_Changed)));
        public static void SetEndTime(DependencyObject obj, TimeSpan? value)
        {
            obj.SetValue(EndTimeProperty, value);
        }

        public static TimeSpan? GetEndTime(DependencyObject obj)
        {
            return (TimeSpan?)obj.GetValue(EndTimeProperty);
        }

        /// <summary>
        /// While non-null, this value replaces StartTime for layout and stops StartTime_Changed
        /// from forcing a relayout. Setting it re-arranges the parent.
        /// </summary>
        public static readonly DependencyProperty DragStartTimeProperty = DependencyProperty.RegisterAttached("DragStartTime", typeof(TimeSpan?), typeof(TimelinePanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange));
        public static void SetDragStartTime(DependencyObject obj, TimeSpan? value)
        {
            obj.SetValue(DragStartTimeProperty, value);
        }

        public static TimeSpan? GetDragStartTime(DependencyObject obj)
        {
            return (TimeSpan?)obj.GetValue(DragStartTimeProperty);
        }

        public static readonly DependencyProperty DragEndTimeProperty = DependencyProperty.RegisterAttached("DragEndTime", typeof(TimeSpan?), typeof(TimelinePanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange));
        public static void SetDragEndTime(DependencyObject obj, TimeSpan? value)
        {
            obj.SetValue(DragEndTimeProperty, value);
        }

        public static TimeSpan? GetDragEndTime(DependencyObject obj)
        {
            return (TimeSpan?)obj.GetValue(DragEndTimeProperty);
        }

        /// <summary>
        /// When true, the child is shifted left by half its width, so the start time marks its
        /// centre.
        /// </summary>
        public static readonly DependencyProperty IsCenteredProperty = DependencyProperty.RegisterAttached("IsCentered", typeof(bool), typeof(TimelinePanel), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentArrange));
        
        public static void SetIsCentered(DependencyObject obj, bool value)
        {
            obj.SetValue(IsCenteredProperty, value);
        }

        public static bool GetIsCentered(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsCenteredProperty);
        }

        /// <summary>
        /// When true, EndTime is ignored and the width comes from GetChildWidth.
        /// </summary>
        public static readonly DependencyProperty UsesWidthProperty = DependencyProperty.RegisterAttached("UsesWidth", typeof(bool), typeof(TimelinePanel), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentArrange));
        public static void SetUsesWidth(DependencyObject obj, bool value)
        {
            obj.SetValue(UsesWidthProperty, value);
        }

        public static bool GetUsesWidth(DependencyObject obj)
        {
            return (bool)obj.GetValue(UsesWidthProperty);
        }
        #endregion

        #region Panel

        /// <summary>
        /// Children are measured with unlimited space so that their DesiredSize is their natural
        /// size, which GetChildWidth reads later. The panel itself asks for no space.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            //We want the children to be as tall as they like and as wide as they like
            var size = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement child in Children)
            {
                child.Measure(size);
            }
            //You guys can ignore the size you get from us
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                ArrangeChild(child, finalSize.Height);
            }
            return finalSize;
        }

        /// <summary>
        /// Virtual per-child placement. Example: start 1 s and end 3 s at 0.00001 px per tick give
        /// x 100 and width 200. With Offset 50, the child is arranged at x 50. Infinite
        /// PixelsPerTick leaves the default x 0 and width 1.
        /// </summary>
        protected virtual void ArrangeChild(UIElement child, double elementHeight)
        {
            //Store our default position and size
            double x = 0, width = 1;

            //We don't have anything to measure yet
            if (!double.IsInfinity(PixelsPerTick))
            {
                //Read all the attachable properties we need for positioning the child element
                var startTime = GetStartTime(child);
                // The drag values read here take over from the stored ones below. A dragged item
                // therefore moves without StartTime or EndTime being written.
                var dragStartTime = GetDragStartTime(child);
                var endTime = GetEndTime(child);
                var dragEndTime = GetDragEndTime(child);
                var usesWidth = GetUsesWidth(child);
                var centered = GetIsCentered(child);

                //If we are dragging, then use the drag time properties, otherwise use the standard
                if (dragStartTime != null)
                    startTime = dragStartTime;
                if (dragEndTime != null)
                    endTime = dragEndTime;

                //We need a start time to place an item on the timeline
                if (startTime != null)
                {
                    //If the item isn't using its width in the arrangement then create a width
                    if (!usesWidth && endTime != null)
                    {
                        // The computed width is also written to the element's Width. An end before
                        // the start gives a negative width, which is then clamped to 3.
                        x = startTime.Value.Ticks * PixelsPerTick;
                        var durationTicks = endTime.Value.Ticks - startTime.Value.Ticks;
                        width = durationTicks * PixelsPerTick;
                        if ((width < 3) || double.IsNaN(width))
                            width = 3;
                        ((FrameworkElement)child).Width = width;
                    }
                    else
                    {
                        // This branch is taken when there is no end time, or when UsesWidth is
                        // set.
                        x = startTime.Value.Ticks*PixelsPerTick;
                        width = GetChildWidth(child);
                    }
                }
                // This minimum of 3 px also applies to children without a start time, whose
                // default width is 1.
                if (width < 3)
                    width = 3;
                // A NaN PixelsPerTick makes x NaN, and the child is then placed at 0.
                if (double.IsNaN(x))
                    x = 0;
                // Centering runs after the clamps, so a 3 px item moves left by 1.5.
                if (centered)
                    x -= width / 2;
            }

            //Arrange child by applying all of our calculations
            child.Arrange(new Rect(x - Offset, 0, width, elementHeight));
        }

        /// <summary>
        /// A non-durational TimelineBlock gets a fixed 15 px, also written to its Width. Any other
        /// child uses the width from its last measure, with negative, NaN or infinite values turned
        /// into 0.
        /// </summary>
        private double GetChildWidth(UIElement child)
        {
            double width;
            var tl = child as TimelineBlock;
            if (tl != null && !tl.IsDurational)
            {
                width = 15;
                ((FrameworkElement)child).Width = width;
            }
            else
            {
                width = child.DesiredSize.Width;
                if (width < 0 || double.IsNaN(width) || double.IsInfinity(width))
                    width = 0;
            }
            return width;
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// The cast requires the property to sit on a UIElement. UpdateLayout runs layout
        /// synchronously, so the new position shows at once instead of on a later layout pass.
        /// </summary>
        private static void StartTime_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (GetDragStartTime(d) == null)
            {
                var parent = UIHelper.FindVisualParent<TimelinePanel>((UIElement)d);
                if(parent != null)
                {
                    parent.InvalidateArrange();
                    parent.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Mirrors StartTime_Changed for end times, and is skipped while DragEndTime is set.
        /// </summary>
        private static void EndTime_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (GetDragEndTime(d) == null)
            {
                var parent = UIHelper.FindVisualParent<TimelinePanel>((UIElement)d);
                if (parent != null)
                {
                    parent.InvalidateArrange();
                    parent.UpdateLayout();
                }
            }
        }

        #endregion
    }
}
