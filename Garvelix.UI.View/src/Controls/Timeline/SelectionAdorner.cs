/*
 * Adorner that draws a translucent rectangle over its element between StartPoint and EndPoint. The
 * two corners are normalised, so dragging in any direction gives a rectangle with positive size.
 * It draws only while IsEnabled is true, and setting EndPoint or toggling IsEnabled triggers a
 * redraw.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
namespace Garvelix.UI.View.Controls.Timeline
{
    public sealed class SelectionAdorner : Adorner
    {
        private readonly SolidColorBrush m_LineBrush;
        private readonly SolidColorBrush m_FillBrush;
        private Point m_EndPoint;

        public SelectionAdorner(UIElement parent)
            : base(parent)
        {
            // Hit testing is off, so the overlay does not take mouse input from the element
            // beneath it.
            this.IsHitTestVisible = false;
            this.IsEnabled = false;

            // The adorner redraws whenever IsEnabled changes, so the rectangle appears or
            // disappears at once.
            this.IsEnabledChanged += (d, e) => this.InvalidateVisual();

            m_LineBrush = new SolidColorBrush(Color.FromArgb(255, 255, 20, 147));
            m_FillBrush = new SolidColorBrush(Color.FromArgb(50, 255, 20, 147));
        }

        /// <summary>
        /// Setting StartPoint on its own does not redraw, so set it before EndPoint so that the
        /// next render uses both points.
        /// </summary>
        public Point StartPoint { get; set; }

        public Point EndPoint
        {
            get
            {
                return m_EndPoint;
            }
            set
            {
                m_EndPoint = value;
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// Example: a start of (50,80) and an end of (20,30) give top 30, left 20, width 30 and
        /// height 50.
        /// </summary>
        public double SelectionTop
        {
            get
            {
                return ((EndPoint.Y > StartPoint.Y) ? StartPoint.Y : EndPoint.Y);
            }
        }

        public double SelectionLeft
        {
            get
            {
                return ((EndPoint.X > StartPoint.X) ? StartPoint.X : EndPoint.X);
            }
        }

        public double SelectionWidth
        {
            get
            {
                return ((EndPoint.X > StartPoint.X) ? EndPoint.X - StartPoint.X : StartPoint.X - EndPoint.X);
            }
        }

        public double SelectionHeight
        {
            get
            {
                return ((EndPoint.Y > StartPoint.Y) ? EndPoint.Y - StartPoint.Y : StartPoint.Y - EndPoint.Y);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (this.IsEnabled)
            {
                drawingContext.DrawRectangle(m_FillBrush, new Pen(m_LineBrush, 1), new Rect(SelectionLeft, SelectionTop, SelectionWidth, SelectionHeight));
            }
        }
    }
}
