/*
 * Lays children out in a grid of equal-sized cells, filling each row left to right with Columns
 * children before starting the next. MeasureOverride measures every child at unlimited size, works
 * out one cell width and one row height, and stores them in the two private fields.
 * ArrangeOverride reads those fields to place each child, so it depends on a measure pass having
 * run first, which WPF layout ensures.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Controls
{
    public class ColumnPanel : Panel
    {
        #region "Dependency Properties"

        /// <summary>
        /// The coerce callback keeps Columns at 1 or more, so the loops always advance by a
        /// positive step and dividing by Columns never divides by zero; setting 0 or -3 gives 1.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(ColumnPanel), new PropertyMetadata(1, null, ColumnsProperty_CoerceValue));
        /// <summary>
        /// The default of 0.0 means no fixed width, so each column then takes the widest child's
        /// desired width.
        /// </summary>
        public static readonly DependencyProperty ColumnWidthProperty = DependencyProperty.Register("ColumnWidth", typeof(double), typeof(ColumnPanel), new PropertyMetadata(0.0));

        #endregion

        #region "Property Accessors"

        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public double ColumnWidth
        {
            get { return (double)GetValue(ColumnWidthProperty); }
            set { SetValue(ColumnWidthProperty, value); }
        }

        /// <summary>
        /// The internal column width.
        /// </summary>
        double m_InternalColumnWidth;

        /// <summary>
        /// The internal row height.
        /// </summary>
        double m_InternalRowHeight;

        #endregion

        #region "Property Change Handlers"

        protected override Size MeasureOverride(Size availableSize)
        {
            var baseSize = base.MeasureOverride(availableSize);
            var maxWidth = 0.0;
            var maxHeight = 0.0;

            // Measure each child.
            for (int row = 0; row < Children.Count; row += Columns)
            {
                for (int column = 0; column < Columns; column++)
                {
                    if (row + column >= Children.Count)
                        continue;

                    var child = Children[row + column];
                    if (child == null)
                        continue;

                    // Determine the width and height of the largest row or column.
                    child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    maxWidth = Math.Max(maxWidth, child.DesiredSize.Width);
                    maxHeight = Math.Max(maxHeight, child.DesiredSize.Height);
                }
            }

            // Use the maximum child width as the column width, unless the specified
            // column width is valid (non-zero, non-infinite and non-NaN).
            if (!double.IsNaN(ColumnWidth) && !double.IsInfinity(ColumnWidth) && ColumnWidth != 0.0)
            {
                this.m_InternalColumnWidth = this.ColumnWidth;
            }
            else
            {
                this.m_InternalColumnWidth = maxWidth;
            }

            this.m_InternalRowHeight = maxHeight;

            // Integer ceiling division: 5 children in 2 columns gives (5 - 1) / 2 + 1 = 3 rows,
            // and no children gives 0 rows.
            var rows = (Children.Count == 0) ? 0 : (Children.Count - 1) / Columns + 1;

            // The desired size ignores availableSize. With a 50 cell width, a 20 row height, 2
            // columns and 3 rows, it asks for 100 by 60.
            baseSize.Width = this.m_InternalColumnWidth * Columns;
            baseSize.Height = this.m_InternalRowHeight * rows;

            return baseSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            for (int row = 0; row < Children.Count; row += Columns)
            {
                for (int column = 0; column < Columns; column++)
                {
                    if (row + column >= Children.Count)
                        continue;

                    var child = Children[row + column];
                    if (child == null)
                        continue;

                    var rec = new Rect();
                    rec.X = this.m_InternalColumnWidth * column;
                    // row / Columns turns the first-child index back into a row number. With 2
                    // columns and the cell sizes above, child 3 has row 2 and column 1, so it
                    // lands at X = 50, Y = 20.
                    rec.Y = this.m_InternalRowHeight * (row / Columns);
                    rec.Width = this.m_InternalColumnWidth;
                    rec.Height = this.m_InternalRowHeight;

                    child.Arrange(rec);
                }
            }

            // Returns the whole arrangeBounds it was given rather than the extent of the cells.
            return arrangeBounds;
        }

        static object ColumnsProperty_CoerceValue(DependencyObject obj, object value)
        {
            // Ensure the Columns property is at least one.
            return Math.Max(1, (int)value);
        }

        #endregion
    }
}
