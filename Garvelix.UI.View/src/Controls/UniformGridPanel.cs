using System;
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Controls
{
    /// <summary>
    /// Represents a custom grid which all children will resize to fit their given area.
    /// </summary>
    public class UniformGridPanel : Panel
    {
        #region Dependency Properties

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns", typeof(Int32), typeof(UniformGridPanel),
                                        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure),
                                        Columns_Validate);


        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register("Rows", typeof(Int32), typeof(UniformGridPanel),
                                        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure),
                                        Rows_Validate);

        public static readonly DependencyProperty InternalHorizontalMarginProperty =
            DependencyProperty.Register("InternalHorizontalMargin", typeof(Double), typeof(UniformGridPanel),
                                        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        #endregion

        #region Fields

        public static readonly DependencyProperty InternalVerticalMarginProperty =
            DependencyProperty.Register("InternalVerticalMargin", typeof(Double), typeof(UniformGridPanel),
                                        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        private Int32 m_ComputedRows;
        private Int32 m_ComputedColumns;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating the number of columns to display.  A value of 0 indicates
        /// that the number of columns should be determined automatically.  If both this and the Rows
        /// property are 0, the panel will calculate a reasonable number of rows and columns.
        /// </summary>
        public Int32 Columns
        {
            get { return (Int32)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the number of rows to display.  A value of 0 indicates
        /// that the number of rows should be determined automatically.  If both this and the Columns
        /// property are 0, the panel will calculate a reasonable number of rows and columns.
        /// </summary>
        public Int32 Rows
        {
            get { return (Int32)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a margin to be shown between columns.
        /// </summary>
        public Double InternalHorizontalMargin
        {
            get { return (Double)GetValue(InternalHorizontalMarginProperty); }
            set { SetValue(InternalHorizontalMarginProperty, value); }
        }

        /// <summary>
        /// Gets or sets a margin to be shown between rows.
        /// </summary>
        public Double InternalVerticalMargin
        {
            get { return (Double)GetValue(InternalVerticalMarginProperty); }
            set { SetValue(InternalVerticalMarginProperty, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the System.Windows.FrameworkElement derived class.
        /// </summary>
        /// <param name="constraint">An upper limit System.Windows.Size that should not be exceeded.</param>
        /// <returns>The System.Windows.Size that represents the desired size of the element.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // Measure refreshes the computed row and column counts, and arrange reuses them, so
            // arrange depends on measure having run first. After this call both counts are at
            // least 1, which keeps the divisions below from dividing by zero.
            UpdateComputedValues();

            // An unconstrained dimension stays infinite, so children can size to their content
            // along it.
            Double itemWidth = Double.PositiveInfinity;
            Double itemHeight = Double.PositiveInfinity;

            // The cell size is cut down to whole pixels. For a width of 101, 3 columns and a
            // margin of 5: (101 - 10) / 3 = 30.33, which becomes 30.
            if (!Double.IsInfinity(constraint.Width))
                itemWidth = (Int32)Math.Max(0.0, ((constraint.Width - (InternalHorizontalMargin * (m_ComputedColumns - 1))) / m_ComputedColumns));

            if (!Double.IsInfinity(constraint.Height))
                itemHeight = (Int32)Math.Max(0.0, (constraint.Height - (InternalVerticalMargin * (m_ComputedRows - 1))) / m_ComputedRows);

            Size childConstraint = new Size(itemWidth, itemHeight);
            Double maxChildDesiredWidth = 0;
            Double maxChildDesiredHeight = 0;

            // Measure each of the Children
            for (int i = 0, count = InternalChildren.Count; i < count; i++)
            {
                UIElement child = InternalChildren[i];
                child.Measure(childConstraint);

                maxChildDesiredWidth = Math.Max(maxChildDesiredWidth, child.DesiredSize.Width);
                maxChildDesiredHeight = Math.Max(maxChildDesiredHeight, child.DesiredSize.Height);
            }

            // The desired size is the largest child's size times the cell count, plus the gaps. A
            // 40-wide child in 3 columns with a margin of 5 gives 130.
            Double width = (maxChildDesiredWidth * m_ComputedColumns) + (InternalHorizontalMargin * (m_ComputedColumns - 1));
            Double height = (maxChildDesiredHeight * m_ComputedRows) + (InternalVerticalMargin * (m_ComputedRows - 1));

            return new Size(Math.Max(0, width), Math.Max(0, height));
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a System.Windows.FrameworkElement derived class.
        /// </summary>
        /// <param name="arrangeSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // This uses the same truncation as measure, so any leftover pixels sit at the right
            // and bottom edges.
            Int32 width = (Int32)Math.Max(0.0, ((arrangeSize.Width - (InternalHorizontalMargin * (m_ComputedColumns - 1))) / m_ComputedColumns));
            Int32 height = (Int32)Math.Max(0.0, ((arrangeSize.Height - (InternalVerticalMargin * (m_ComputedRows - 1))) / m_ComputedRows));

            Rect arrangeRect = new Rect(0, 0, width, height);

            Int32 currentRow = 0;
            Int32 currentColumn = 0;

            for (int i = 0; i < Children.Count; i++)
            {
                UIElement child = InternalChildren[i];
                // Collapsed children are still arranged, in the current cell, but they do not use
                // it up. Only visible or hidden children move the position on.
                child.Arrange(arrangeRect);

                if (child.Visibility != Visibility.Collapsed)
                {
                    // After the last computed column, the position wraps to the first column of
                    // the next row.
                    if (++currentColumn < m_ComputedColumns)
                    {
                        arrangeRect.X += width + InternalHorizontalMargin;
                    }
                    else
                    {
                        currentColumn = 0;
                        currentRow++;
                        arrangeRect.X = 0;
                        arrangeRect.Y += height + InternalVerticalMargin;
                    }
                }
            }

            return arrangeSize;
        }

        /// <summary>
        /// Updates some values that we need for layout.  When Columns or Rows is 0, the missing
        /// value is calculated from the number of visible children.
        /// </summary>
        private void UpdateComputedValues()
        {
            m_ComputedColumns = Columns;
            m_ComputedRows = Rows;

            // When both counts are non-zero they are used as given, whatever the child count. When
            // only Rows is set, columns are worked out by the same ceiling division.
            if (m_ComputedRows == 0 || m_ComputedColumns == 0)
            {
                Int32 visibleCount = 0;

                for (int i = 0, count = InternalChildren.Count; i < count; i++)
                {
                    // Only Collapsed children are left out. Hidden children still take up a cell,
                    // which matches how arrange advances.
                    if (InternalChildren[i].Visibility != Visibility.Collapsed)
                        ++visibleCount;
                }

                // An empty panel, or one where every child is collapsed, is treated as one item,
                // so it computes a 1 x 1 grid rather than zero rows or columns.
                if (visibleCount == 0)
                    visibleCount = 1;

                if (m_ComputedRows == 0)
                {
                    if (m_ComputedColumns > 0)
                        m_ComputedRows = (visibleCount + (m_ComputedColumns - 1)) / m_ComputedColumns;
                    else
                    {
                        // Picks the smallest square that fits, then only as many rows as needed.
                        // For 7 children: sqrt gives 2, and 2*2 < 7, so 3 columns and ceil(7/3) =
                        // 3 rows. For 9 children the result is 3 x 3.
                        m_ComputedColumns = (Int32)Math.Sqrt(visibleCount);
                        if ((m_ComputedColumns * m_ComputedColumns) < visibleCount)
                            ++m_ComputedColumns;

                        m_ComputedRows = (Int32)Math.Ceiling((Double)visibleCount / m_ComputedColumns);
                    }
                }
                else if (m_ComputedColumns == 0)
                    m_ComputedColumns = (visibleCount + (m_ComputedRows - 1)) / m_ComputedRows;
            }
        }

        /// <summary>
        /// Zero means the value is worked out automatically. WPF rejects a negative value when it
        /// is set, because this check fails.
        /// </summary>
        private static bool Columns_Validate(Object o)
        {
            return (Int32)o >= 0;
        }

        private static bool Rows_Validate(Object o)
        {
            return (Int32)o >= 0;
        }

        #endregion

    }
}
