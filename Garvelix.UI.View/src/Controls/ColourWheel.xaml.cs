/*
 * Lets the user pick a colour's hue on a ring and its saturation and value in a triangle, and
 * writes the results into the Colour held in the DataContext. A left or right press is hit-tested
 * against HueCircle and SVTriangle to choose a drag mode. Mouse capture keeps later moves coming
 * to this control, and each move rewrites H, or S and V, from the pointer. In the other direction,
 * the read-only SVMarkerX and SVMarkerY values are recomputed by coercion from S and V whenever
 * the DataContext changes or the Colour reports an S or V change.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using Garvelix.UI.Library.Extensions;
using Garvelix.UI.ViewModel.Media;

namespace Garvelix.UI.View.Controls
{
    public partial class ColourWheel : UserControl
    {
        public ColourWheel()
        {
            this.InitializeComponent();
            // Coercing here replaces the registered default with computed values; with no Colour
            // yet, both stay 0.
            this.CoerceValue(SVMarkerXProperty.DependencyProperty);
            this.CoerceValue(SVMarkerYProperty.DependencyProperty);
        }

        /// <summary>
        /// Backing data for the control.
        /// </summary>
        public Colour Colour
        {
            // Returns null when the DataContext is not a Colour, and each caller that reads or
            // writes S, V or H checks for that first.
            get { return this.DataContext as Colour; }
            set { this.DataContext = value; }
        }

        private double SVMarkerX { get { return (double)GetValue(SVMarkerXProperty.DependencyProperty); } }
        private double SVMarkerY { get { return (double)GetValue(SVMarkerYProperty.DependencyProperty); } }

        /// <summary>
        /// Specifies possible drag modes for mouse interaction
        /// </summary>
        private enum DragMode { None, H, SV }

        /// <summary>
        /// Set only after a successful mouse capture and reset to None when the drag ends; while it
        /// is not None, new presses start nothing.
        /// </summary>
        private DragMode m_DragMode = DragMode.None;

        /// <summary>
        /// Returns an appropriate drag mode if the specified
        /// point hits the correct ellipse.
        /// </summary>
        private DragMode HitTest(Point point)
        {
            DragMode mode = DragMode.None;

            // Hits arrive top-most first; the first hit whose shape is the triangle or the ring
            // decides the mode and stops the walk, otherwise the mode stays None.
            VisualTreeHelper.HitTest(this, null,
                result =>
                {
                    Shape shape = result.VisualHit.FindInTree<Shape>();

                    if (shape == this.SVTriangle)
                    {
                        mode = DragMode.SV;
                        return HitTestResultBehavior.Stop;
                    }
                    else if (shape == this.HueCircle)
                    {
                        mode = DragMode.H;
                        return HitTestResultBehavior.Stop;
                    }

                    return HitTestResultBehavior.Continue;
                },
                new PointHitTestParameters(point));

            return mode;
        }

        /// <summary>
        /// Tries to start a drag operation on the hue marker
        /// </summary>
        private void StartHDrag(MouseButtonEventArgs e)
        {
            // If capture fails, no drag starts and the colour is left unchanged.
            if (this.CaptureMouse())
            {
                m_DragMode = DragMode.H;

                // A right press also resets S and V to 100, giving the full-strength colour at the
                // chosen hue.
                if (e.ChangedButton == MouseButton.Right && this.Colour != null)
                {
                    this.Colour.S = 100;
                    this.Colour.V = 100;
                }

                // Applies the press point at once, so a click without any movement still sets the
                // hue.
                DoHDrag(e);
            }
        }



        /// <summary>
        /// Handles mouse movement during drag of hue marker and sets the
        /// underlying Colour.H accordingly.
        /// </summary>
        private void DoHDrag(MouseEventArgs e)
        {
            if (this.Colour != null)
            {
                // Reads the current mouse position rather than the event argument, then moves the
                // origin to the control's centre.
                Point ptCenter = Mouse.GetPosition(this);

                ptCenter.X -= this.ActualWidth / 2.0;
                ptCenter.Y -= this.ActualHeight / 2.0;

                // Atan2(x, -y) measures clockwise from straight up: a point right of centre gives
                // 90, below gives 180, and left gives -90, which the loop lifts to 270.
                double t = Math.Atan2(ptCenter.X, -ptCenter.Y);
                double d = t * 180.0 / Math.PI;
                for (; d < 0; d += 360);

                this.Colour.H = (int)(d);
            }
        }

        /// <summary>
        /// Ends a hue marker drag operation
        /// </summary>
        private void EndHDrag()
        {
            m_DragMode = DragMode.None;
            this.ReleaseMouseCapture();
        }



        /// <summary>
        /// Tries to start a drag operation on the S/V chooser.
        /// </summary>
        private void StartSVDrag(MouseButtonEventArgs e)
        {
            if (this.CaptureMouse())
            {
                m_DragMode = DragMode.SV;
                DoSVDrag(e);
            }
        }



        /// <summary>
        /// Handles mouse movement during  drag of SV chooser and sets the
        /// underlying Colour.S/V accordingly.
        /// </summary>
        private void DoSVDrag(MouseEventArgs e)
        {
            if (this.Colour != null)
            {
                Point ptCenter = Mouse.GetPosition(this.SVTriangle);

                // With the position taken relative to SVTriangle, these invert the marker coerce
                // formulas: at (25, 43.5), ny = 0.5 and nx = 0.25 / 0.5 + 0.5 = 1.0, so V = 50 and
                // S = 100, which is the same point the callbacks produce for those values; the int
                // casts truncate.
                double ny = ptCenter.Y / 87.0;
                double nx = ((ptCenter.X / 100.0) / ny) + 0.5;

                this.Colour.S = (int)(nx * 100);
                this.Colour.V = (int)(ny * 100);
            }
        }

        /// <summary>
        /// Ends a S/V chooser drag operation
        /// </summary>
        private void EndSVDrag()
        {
            m_DragMode = DragMode.None;
            this.ReleaseMouseCapture();
        }



        /// <summary>
        /// Ignores the proposed value and derives X from the Colour as (S / 50 - 1) * 50 * V / 100:
        /// at V = 100, S values of 0, 50 and 100 give -50, 0 and 50, and V = 0 puts X at 0 for any
        /// S. Returns 0 when there is no Colour.
        /// </summary>
        private static object SVMarkerXProperty_CoerceValue(DependencyObject obj, object value)
        {
            ColourWheel wheel = obj as ColourWheel;

            if (wheel != null && wheel.Colour != null)
            {
                double s = wheel.Colour.S;
                double v = wheel.Colour.V;

                return ((s / 50.0) - 1) * (50.0 * (v / 100.0));
            }

            return ((double)0);
        }

        private static object SVMarkerYProperty_CoerceValue(DependencyObject obj, object value)
        {
            ColourWheel wheel = obj as ColourWheel;

            if (wheel != null && wheel.Colour != null)
            {
                double v = wheel.Colour.V;

                // V = 100 gives 87 and V = 0 gives 0.
                return (v / 100.0) * 87.0;
            }

            return ((double)0);
        }

        private void Colour_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only S and V place the marker, so H and other property changes skip the recoercion.
            if (e.PropertyName == "S" || e.PropertyName == "V")
            {
                this.CoerceValue(SVMarkerXProperty.DependencyProperty);
                this.CoerceValue(SVMarkerYProperty.DependencyProperty);
            }
        }

        public static readonly DependencyPropertyKey SVMarkerXProperty =
            DependencyProperty.RegisterReadOnly("SVMarkerX", typeof(double), typeof(ColourWheel),
                new PropertyMetadata(((double)0), null, new CoerceValueCallback(SVMarkerXProperty_CoerceValue)));

        public static readonly DependencyPropertyKey SVMarkerYProperty =
            DependencyProperty.RegisterReadOnly("SVMarkerY", typeof(double), typeof(ColourWheel),
                new PropertyMetadata(((double)0), null, new CoerceValueCallback(SVMarkerYProperty_CoerceValue)));

        private void ColourWheel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ColourWheel wheel = sender as ColourWheel;
            Colour oldColour = e.OldValue as Colour;
            Colour newColour = e.NewValue as Colour;

            // Moving the handler from the old Colour to the new one means only the shown colour
            // drives the markers, and the old Colour's event no longer references this wheel.
            if (oldColour != null)
                oldColour.PropertyChanged -= wheel.Colour_PropertyChanged;

            if (newColour != null)
                newColour.PropertyChanged += wheel.Colour_PropertyChanged;

            // The markers drop to 0 when the new value is null or not a Colour.
            wheel.CoerceValue(SVMarkerXProperty.DependencyProperty);
            wheel.CoerceValue(SVMarkerYProperty.DependencyProperty);
        }

        private void ColourWheel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left ||
                e.ChangedButton == MouseButton.Right)
            {
                if (this.m_DragMode == DragMode.None)
                {
                    // A hit on neither shape starts no drag.
                    switch (this.HitTest(e.GetPosition(this)))
                    {
                        case DragMode.H: this.StartHDrag(e); break;
                        case DragMode.SV: this.StartSVDrag(e); break;
                    }
                }
            }
        }

        private void ColourWheel_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.IsMouseCaptured)
            {
                switch (this.m_DragMode)
                {
                    case DragMode.H: this.DoHDrag(e); break;
                    case DragMode.SV: this.DoSVDrag(e); break;
                }
            }
        }

        private void ColourWheel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The drag ends only when both buttons are up, so releasing one of two held buttons
            // keeps it going.
            if (this.IsMouseCaptured && e.LeftButton == MouseButtonState.Released &&
                e.RightButton == MouseButtonState.Released)
            {
                switch (this.m_DragMode)
                {
                    case DragMode.H: this.EndHDrag(); break;
                    case DragMode.SV: this.EndSVDrag(); break;
                }
            }
        }
    }
}
