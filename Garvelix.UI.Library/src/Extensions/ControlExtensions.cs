/*
 * Extension helpers for WPF controls. They walk the visual tree up or down to find elements of a
 * type, and map a routed event back to the list or tree item that contains its source and to that
 * item's data. They also click a button through its automation peer and select a tree item through
 * a non-public method. The scroll-bar pairs convert between Value and ViewportSize and the thumb's
 * centre and length in value units, each Set undoing its Get for the same Minimum and Maximum.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Garvelix.UI.Library.Extensions
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Tests obj itself first, then each visual ancestor, returning the nearest T, or null once
        /// the root is passed.
        /// </summary>
        public static T FindInTree<T>(this DependencyObject obj) where T : DependencyObject
        {
            DependencyObject parent = obj;
            while (parent != null && (!(parent is T)))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
        /// <summary>
        /// Depth-first, pre-order search below obj, which is itself not tested: each child is
        /// checked before its descendants and the first match wins. Null obj gives null.
        /// </summary>
        public static T FindChild<T>(this DependencyObject obj, Predicate<T> predicate) where T : DependencyObject
        {
            if (obj != null)
            {
                int count = VisualTreeHelper.GetChildrenCount(obj);
                for (int loop = 0; loop < count; ++loop)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, loop);
                    if (child is T && predicate((T)child))
                        return (T)child;

                    T childResult = FindChild(child, predicate);
                    if (childResult != null)
                        return childResult;
                }
            }
            return null;
        }

        public static void PerformClick(this Button button)
        {
            // A disabled button is skipped with no error and no click.
            if (button.IsEnabled)
            {
                var peer = new ButtonAutomationPeer(button);
                var provider = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                provider.Invoke();
            }
        }

        public static T GetDataFromEvent<T>(this ListBox listBox, RoutedEventArgs e)
            where T : class
        {
            // Null when the event did not come from inside a ListBoxItem, or when that item's
            // DataContext is not a T.
            var item = GetItemFromEvent(listBox, e);
            if (item != null)
            {
                return item.DataContext as T;
            }
            return null;
        }
        public static ListBoxItem GetItemFromEvent(this ListBox listBox, RoutedEventArgs e)
        {
            // Walks up from the element that first received the event, so with nested lists the
            // innermost ListBoxItem is returned.
            DependencyObject parent = (DependencyObject)e.OriginalSource;
            while (parent != null && (!(parent is ListBoxItem)))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (parent != null)
            {
                return (ListBoxItem)parent;
            }
            return null;
        }

        public static void SetSelectedItem(this TreeView treeView, Object item)
        {
            if (item != null)
            {
                // The TreeView's generator maps only its own items, so a nested item, or one with
                // no generated container, gives null and nothing is selected.
                var container = treeView.ItemContainerGenerator.ContainerFromItem(item);
                if (container != null)
                {
                    // TreeViewItem.Select(bool) is not public, so it is found by reflection and
                    // called with true.
                    var method = typeof(TreeViewItem).GetMethod("Select", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                    method.Invoke(container, new Object[] { true });
                }
            }
        }

        public static T GetDataFromEvent<T>(this TreeView treeView, RoutedEventArgs e)
            where T : class
        {
            var item = GetItemFromEvent(treeView, e);
            if (item != null)
            {
                return item.DataContext as T;
            }
            return null;
        }
        public static TreeViewItem GetItemFromEvent(this TreeView treeView, RoutedEventArgs e)
        {
            // The nearest TreeViewItem above the source, so a nested node is returned rather than
            // its root.
            DependencyObject parent = (DependencyObject)e.OriginalSource;
            while (parent != null && (!(parent is TreeViewItem)))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (parent != null)
            {
                return (TreeViewItem)parent;
            }
            return null;
        }

        public static double GetThumbCentre(this ScrollBar s)
        {
            double thumbLength = s.GetThumbLength();
            double range = s.Maximum - s.Minimum;
            // Maps Value from Minimum..Maximum onto Minimum + len/2..Maximum - len/2: on 0..100
            // with thumb length 50, Value 0 gives 25 and Value 100 gives 75. Equal Minimum and
            // Maximum make the division NaN.
            return thumbLength / 2 + s.Minimum + ((s.Value - s.Minimum) * (range - thumbLength) / range);
        }
        public static void SetThumbCentre(this ScrollBar s, double thumbCentre)
        {
            double thumbLength = s.GetThumbLength();
            double range = s.Maximum - s.Minimum;
            // Centres within half a thumb of either end snap to that end, and a thumb spanning the
            // range pins Value to Minimum. Otherwise this inverts GetThumbCentre: centre 50,
            // length 50 on 0..100 gives Value 50.
            if (thumbCentre >= s.Maximum - thumbLength / 2)
            {
                s.Value = s.Maximum;
            }
            else if (thumbCentre <= s.Minimum + thumbLength / 2)
            {
                s.Value = s.Minimum;
            }
            else if (thumbLength >= range)
            {
                s.Value = s.Minimum;
            }
            else
            {
                s.Value = s.Minimum + range * ((thumbCentre - s.Minimum - thumbLength / 2) / (range - thumbLength));
            }
        }

        public static double GetThumbLength(this ScrollBar s)
        {
            double range = s.Maximum - s.Minimum;
            // Range 100 with ViewportSize 100 gives 100*100/200 = 50. ViewportSize 0 gives 0.
            return range * s.ViewportSize / (range + s.ViewportSize);
        }
        public static void SetThumbLength(this ScrollBar s, double thumbLength)
        {
            double range = s.Maximum - s.Minimum;
            if (thumbLength < 0)
            {
                s.ViewportSize = 0;
            }
            else if (thumbLength < range)
            {
                // Inverse of GetThumbLength: length 50 on range 100 gives 100*50/50 = 100. A
                // length at or above the range has no finite viewport, so MaxValue is used.
                s.ViewportSize = range * thumbLength / (range - thumbLength);
            }
            else
            {
                s.ViewportSize = double.MaxValue;
            }
        }
    }
}
