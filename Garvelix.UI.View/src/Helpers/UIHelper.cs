/*
 * Visual-tree helpers. Two HasVisualParent overloads walk upward from an element, the element
 * itself included, and stop at a match or at maxParent. FindVisualParent walks up and
 * FindVisualChild searches down for the first element of a given type. CreateSnapShot renders an
 * element into a bitmap-filled Rectangle.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Garvelix.UI.View.Helpers
{
    public static class UIHelper
    {
		public static bool HasVisualParent(UIElement element, UIElement maxParent, params Type[] types)
        {
			bool located = false, searched = false;
			UIElement parent = element;
			while (parent != null && !located && !searched)
			{
				Type parentType = parent.GetType();
				// Type matching is exact equality, so a subclass of a listed type does not count.
				// maxParent is tested before the walk stops, and if it is not an ancestor the walk
				// continues to the root.
				located = types.Any(type => parentType == type);

				searched = Equals(parent, maxParent);
				if (!located && !searched)
				{
					// The walk also ends at the first parent that is not a UIElement, returning
					// false.
					parent = VisualTreeHelper.GetParent(parent) as UIElement;
				}
			}

			return located;
        }

		public static bool HasVisualParent(UIElement element, UIElement maxParent, params FrameworkElement[] elements)
        {
			bool located = false, searched = false;
			UIElement parent = element;
			while (parent != null && !located && !searched)
			{
				located = elements.Any(x => Equals(parent, x));
				searched = Equals(parent, maxParent);
				if (!located && !searched)
				{
					parent = VisualTreeHelper.GetParent(parent) as UIElement;
				}
			}

			return located;
        }

        /// <summary>
        /// Walks up the visual tree to find object of type T, starting from initial object.
        /// </summary>
        public static T FindVisualParent<T>(this UIElement element) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }

            return null;
        }

        /// <summary>
        /// Walks down the visual tree to find the first typed object located
        /// </summary>
	    public static T FindVisualChild<T>(this DependencyObject parent) where T : Visual
	    {
		    T result = null;
		    int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
		    for (int i = 0; i < childrenCount; i++)
		    {
			    var visual = (Visual)VisualTreeHelper.GetChild(parent, i);
			    // Depth-first: each child's whole subtree is searched before its next sibling, and
			    // null is returned when nothing matches.
			    result = visual as T ?? FindVisualChild<T>(visual);
			    if (result != null)
			    {
				    break;
			    }
		    }
		    return result;
	    }

	    public static Rectangle CreateSnapShot(FrameworkElement item)
	    {
			var r = new Rectangle();
			// An element with zero width or height yields an empty Rectangle with no fill.
			if (item.RenderSize.Width > 0 && item.RenderSize.Height > 0)
			{
				var size = new Size(item.RenderSize.Width, item.RenderSize.Height);
				// The bitmap is 96 DPI and its size is rounded to whole pixels; e.g. 100.4 x 20.6
				// gives a 100 x 21 bitmap, while the Rectangle keeps the unrounded size.
				var bmp = new RenderTargetBitmap((int)Math.Round(size.Width), (int)Math.Round(size.Height), 96, 96, PixelFormats.Default);

				var visual = new DrawingVisual();

				using (DrawingContext ct = visual.RenderOpen())
				{
					var vb = new VisualBrush(item);
					ct.DrawRectangle(vb, null, new Rect(new Point(), size));
				}

				bmp.Render(visual);

				r = new Rectangle
						{
							Width = size.Width,
							Height = size.Height,
							Fill = new ImageBrush(bmp),
							StrokeThickness = 1,
							SnapsToDevicePixels = true
						};
			}

			return r;
		}
	}
}
