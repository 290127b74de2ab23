/*
 * Draws a progress bar as a plain control: a white background with a black outline, then a black
 * bar whose width is Value's position between Minimum and Maximum, scaled to the control width.
 * Setting Value repaints only the strip between the old and new bar ends. Reset repaints the whole
 * control.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace VideoJoiner
{
    public class OwnerProgress : Control
    {
        private IContainer components = null;

        public ProgressBarStyle Style;
        private int _Maximum;
        private int _Minimum;
        private int _Step;
        private int _Value;

        public OwnerProgress()
        {
            InitializeComponent();
        }
        /// <summary>
        /// UserPaint is turned on before the base call so that the control draws itself through
        /// OnPaint.
        /// </summary>
        protected override void OnCreateControl()
        {
            this.SetStyle(ControlStyles.UserPaint, true);
            base.OnCreateControl();
        }
        /// <summary>
        /// The bar width is the fraction (Value - Minimum) / (Maximum - Minimum) of Width,
        /// truncated to an int. For example, Value 30 with Minimum 0, Maximum 120 and Width 200
        /// gives 0.25 and a 50 pixel bar.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            //draw background and outline
            //the 1 & 0 offset is to make sure the entire bar gets drawn
            pe.Graphics.FillRectangle(Brushes.White, 0, 0, this.Width, this.Height);
            pe.Graphics.DrawRectangle(Pens.Black, 0, 0, this.Width - 1, this.Height - 1);

            //draw completed bar section
            float percentage = ((float)this.Value - (float)this.Minimum) / ((float)this.Maximum - (float)this.Minimum);

            Rectangle clientrect = this.ClientRectangle;
            int width = (int)((float)this.Width * percentage);

            //draw the partially completed bar
            pe.Graphics.FillRectangle(Brushes.Black, 0, 0, width, this.Height);
        }
        public void Reset()
        {
            this.Invalidate();
        }

        public int Maximum
        {
            get
            {
                return _Maximum;
            }
            set
            {
                _Maximum = value;
            }
        }
        public int Minimum
        {
            get
            {
                return _Minimum;
            }
            set
            {
                _Minimum = value;
            }
        }
        public int Step
        {
            get
            {
                return _Step;
            }
            set
            {
                _Step = value;
            }
        }
        public int Value
        {
            get
            {
                return _Value;
            }
            set
            {
                // The old and new values become pixel widths by the same formula as OnPaint, and
                // only the span between them is invalidated. For example, with Width 200, Minimum
                // 0 and Maximum 100, going from 25 to 75 gives widths 50 and 150, so a 100 pixel
                // wide strip starting at x 50 is repainted.
                int oldValue = _Value;

                //update value
                _Value = value;

                //calculate invalidate rectagle
                float percent = ((float)oldValue - (float)this.Minimum) / ((float)this.Maximum - (float)this.Minimum);
                float percent2 = ((float)_Value - (float)this.Minimum) / ((float)this.Maximum - (float)this.Minimum);

                int width = (int)((float)this.Width * percent);
                int width2 = (int)((float)this.Width * percent2);

                // Swapping keeps the invalidated rectangle's width non-negative when Value
                // decreases.
                if (width2 < width) { int temp = width2; width2 = width; width = temp; }

                Invalidate(new Rectangle(width, 0, width2 - width, this.Height));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
