/*
 * Single-row DockPanel that places Left-docked children from the left edge and all others from the
 * right edge, all at the top. Measure records each child's natural width once in the DesiredWidth
 * attached property and sums those widths. Arrange compares that sum with the final width, and
 * SetChildWidths then gives every child an explicit Width. When the row is too wide, the widest
 * left-docked children shrink to a shared width; the arrange loop positions children by those
 * widths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Controls
{
	public class MenuPanel : DockPanel
	{
		/// <summary>
		/// Caches a child's natural width; null means it has not been recorded yet. Once set, later
		/// measures reuse it even if the child's content changes.
		/// </summary>
		public static readonly DependencyProperty DesiredWidthProperty =
			DependencyProperty.RegisterAttached("DesiredWidth", typeof (double?), typeof (MenuPanel), new PropertyMetadata(null));

		public static void SetDesiredWidth(DependencyObject obj, double? value)
		{
			obj.SetValue(DesiredWidthProperty, value);
		}

		public static double? GetDesiredWidth(DependencyObject obj)
		{
			return (double?)obj.GetValue(DesiredWidthProperty);
		}

		/// <summary>
		/// Sum of the cached natural widths of all children, rebuilt on every measure.
		/// </summary>
		private double m_ChildSize;

		protected override Size MeasureOverride(Size availableSize)
		{
			m_ChildSize = 0.0;
			double overflowWidth = 0;
			double desiredHeight = 0;

			var size = new Size(double.PositiveInfinity, double.PositiveInfinity);

			foreach (UIElement child in Children)
			{
				// The first measure uses the width still left and gives the panel's reported size;
				// the second, unconstrained, measure gives the natural width that gets cached.
				child.Measure(new Size(Math.Max(availableSize.Width - overflowWidth, 0), availableSize.Height));
				overflowWidth += child.DesiredSize.Width;
				desiredHeight = Math.Max(desiredHeight, child.DesiredSize.Height);

				child.Measure(size);
				m_ChildSize += GetChildDesiredWidth(child);
			}

			return new Size(overflowWidth, desiredHeight);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			// Arrange from desired locations
			double leftOffset = 0;
			double rightOffset = 0;

			// E.g. cached widths summing to 300 in a final width of 250 give an overflow of 50;
			// zero or less leaves every child at its natural width plus 1.
			double overflow = m_ChildSize - finalSize.Width;
			SetChildWidths(overflow, new List<FrameworkElement>());

			for (int i = 0; i < Children.Count; i++)
			{
				var child = Children[i] as FrameworkElement;
				if (child != null)
				{
					Dock dock = GetDock(child);
					if (dock == Dock.Left)
					{
						child.Arrange(new Rect(
							leftOffset,
							0, // No support for vertical
							child.Width,
							child.DesiredSize.Height));
						leftOffset += child.Width;
					}
					else
					{
						child.Arrange(new Rect(
							finalSize.Width - rightOffset - child.Width,
							0, // No support for vertical
							child.Width,
							child.DesiredSize.Height));
						rightOffset += child.Width;
					}
				}
			}

			return finalSize;
		}

		private double GetChildDesiredWidth(UIElement child)
		{
			double? desired = GetDesiredWidth(child);
			if (desired == null)
			{
				desired = child.DesiredSize.Width;
				SetDesiredWidth(child, desired);
			}

			return desired.Value;
		}

		/// <summary>
		/// Greedily adds the widest left-docked child not yet chosen, then splits the chosen
		/// children's total natural width minus the overflow equally among them. If that share is
		/// still below the next widest remaining width, it recurses to add that child too. E.g.
		/// widths 100, 80 and 40 with overflow 50: (100-50)/1=50 is below 80, so 80 is added;
		/// (180-50)/2=65 is not below 40, so both become 65 and the 40 child becomes 41.
		/// </summary>
		private void SetChildWidths(double overflow, List<FrameworkElement> addedChildren)
		{
			if (Children.Count > 0)
			{
				if (overflow > 0)
				{
					FrameworkElement child = Children
						.OfType<FrameworkElement>()
						.Where(x => GetDock(x) == Dock.Left)
						.Except(addedChildren)
						.OrderByDescending(GetDesiredWidth)
						.FirstOrDefault();

					if (child == null)
					{
						// If there is no left child to shrink, every child keeps its natural width
						// plus 1, as when nothing overflows.
						SetChildWidths(0, addedChildren);
						return;
					}

					addedChildren.Add(child);

					var remainingChildren = Children
						.OfType<FrameworkElement>()
						.Where(x => GetDock(x) == Dock.Left)
						.Except(addedChildren)
						.ToList();

					FrameworkElement firstChild = remainingChildren
						.OrderByDescending(GetDesiredWidth)
						.FirstOrDefault();

					double? firstDesiredWidth = firstChild != null ? GetDesiredWidth(firstChild) : null;
					double totalAddedDesiredWidth = addedChildren.Sum(x => GetDesiredWidth(x).Value);
					double overflowRemainder = (totalAddedDesiredWidth - overflow);
					double newExpectedWidth = Math.Max(overflowRemainder/addedChildren.Count, 0);
					// When no left child remains, firstDesiredWidth is null, the comparison is
					// false, and the computed widths are applied.
					if (newExpectedWidth < firstDesiredWidth)
					{
						SetChildWidths(overflow, addedChildren);
					}
					else
					{
						foreach (FrameworkElement addedChild in addedChildren)
						{
							addedChild.Width = newExpectedWidth;
						}

						foreach (FrameworkElement otherChild in Children
							.OfType<FrameworkElement>()
							.Except(addedChildren))
						{
							otherChild.Width = GetDesiredWidth(otherChild).Value + 1;
						}
					}
				}
				else
				{
					foreach (FrameworkElement child in Children.OfType<FrameworkElement>())
					{
						child.Width = GetDesiredWidth(child).Value + 1;
					}
				}
			}
		}
	}
}
