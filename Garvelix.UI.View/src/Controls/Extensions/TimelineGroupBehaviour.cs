/*
 * Attached behaviour that lets the user drag group headers within a Timeline and highlights the
 * GroupItems they pass over. Setting AllowDrag on an ItemsControl hooks its preview mouse
 * handlers. Once the pointer moves past the system drag threshold, the GroupItem under it is found
 * and StartDrag runs. StartDrag hooks the Timeline's drag events, shows an adorner with the
 * group's name, and hides the item. It then blocks in DoDragDrop and unhooks everything
 * afterwards. All drag state lives in static fields shared by every control, so only one drag is
 * tracked at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Garvelix.UI.View.Controls.Timeline;
using Garvelix.UI.View.Helpers;

namespace Garvelix.UI.View.Controls.Extensions
{
    public class TimelineGroupBehaviour
    {
        public static readonly DependencyProperty AllowDragProperty =
                    DependencyProperty.RegisterAttached("AllowDrag", typeof(bool), typeof(TimelineGroupBehaviour),
                        new UIPropertyMetadata(false, AllowDrag_Changed));

        /// <summary>
        /// Only GroupItem targets react; when the value becomes true, drops are allowed and the
        /// enter and leave handlers draw and clear a border.
        /// </summary>
        public static readonly DependencyProperty IsDropTargetProperty =
                    DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(TimelineGroupBehaviour),
                        new UIPropertyMetadata(false, IsDropTarget_Changed));

        /// <summary>
        /// Key under which the dragged GroupItem is stored in the DataObject; the drop-target
        /// handlers ignore any drag data without this key.
        /// </summary>
        private const string DataName = "DragAndDropBehaviour";

        private static TimelineGroupAdorner ms_Adorner;
        private static Timeline.Timeline ms_DragScope;
        private static GroupItem ms_DragItem;
        private static bool ms_DragHasLeftScope;
        /// <summary>
        /// Stays true for the whole of StartDrag, so the move handler cannot begin a second drag
        /// while one is in progress.
        /// </summary>
        private static bool ms_IsDragging;
        private static Point ms_StartPoint;

        // Sets the AllowDrag property. This dependency property indicates whether
        // the item should be allowed to be dragged using drag and drop.
        public static void SetAllowDrag(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowDragProperty, value);
        }

        // Gets the AllowDrag property. This dependency property indicates whether
        // the item should be allowed to be dragged using drag and drop.
        public static bool GetAllowDrag(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowDragProperty);
        }

        // Sets the IsDropTarget property. This dependency property indicates whether
        // this item is a drag and drop target.
        public static void SetIsDropTarget(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDropTargetProperty, value);
        }

        // Gets the IsDropTarget property. This dependency property indicates whether
        // this item is a drag and drop target.
        public static bool GetIsDropTarget(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDropTargetProperty);
        }

        private static void AllowDrag_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ItemsControl)
            {
                ItemsControl control = d as ItemsControl;
                // A true value subscribes both handlers and a false value removes them; elements
                // that are not an ItemsControl are ignored.
                if ((bool)e.NewValue)
                {
                    control.PreviewMouseLeftButtonDown += Control_PreviewMouseLeftButtonDown;
                    control.PreviewMouseMove += Control_PreviewMouseMove;
                }
                else
                {
                    control.PreviewMouseLeftButtonDown -= Control_PreviewMouseLeftButtonDown;
                    control.PreviewMouseMove -= Control_PreviewMouseMove;
                }
            }
        }

        private static void IsDropTarget_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GroupItem)
            {
                GroupItem item = d as GroupItem;
                if ((bool)e.NewValue)
                {
                    item.AllowDrop = true;
                    item.DragEnter += Control_DragEnter;
                    item.DragLeave += Control_DragLeave;
                    // Drop reuses the leave handler, so the highlight border is cleared when the
                    // data is dropped on the item.
                    item.Drop += Control_DragLeave;
                }
            }
        }

        private static void Control_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataName))
            {
                GroupItem item = sender as GroupItem;
                if (item != null)
                {
                    // Gives a 2-pixel black bottom border to the group the dragged header is over.
                    item.BorderBrush = Brushes.Black;
                    item.BorderThickness = new Thickness(0, 0, 0, 2);
                }
            }
        }

        private static void Control_DragLeave(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataName))
            {
                GroupItem item = sender as GroupItem;
                if (item != null)
                {
                    item.BorderThickness = new Thickness(0);
                }
            }
        }

        private static void Control_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(null);
            // Both points come from GetPosition(null), so they share one coordinate space; e.g. a
            // press at (100,50) and a move to (104,50) gives diff.X of -4, which starts a drag
            // only if 4 exceeds MinimumHorizontalDragDistance.
            Vector diff = ms_StartPoint - mousePos;

            if (e.LeftButton == MouseButtonState.Pressed && !ms_IsDragging)
            {
                if ((Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                    (Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    // A drag starts only when the handler's sender is a Timeline; other
                    // ItemsControls with AllowDrag set never start one.
                    Timeline.Timeline control = sender as Timeline.Timeline;
                    if (control != null)
                    {
                        // find the dragged GroupItem
                        ms_DragItem = UIHelper.FindVisualParent<GroupItem>((UIElement)e.OriginalSource);
                        if (ms_DragItem != null)
                        {
                            StartDrag(control, ms_DragItem);
                        }
                    }
                }
            }
        }

        private static void Control_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press position is the reference point for the drag-distance test in the move
            // handler.
            ms_StartPoint = e.GetPosition(null);
        }

        private static void StartDrag(Timeline.Timeline control, GroupItem item)
        {
            ms_DragScope = control;
            if (ms_DragScope != null)
            {
                ms_DragScope.AllowDrop = true;
                ms_DragScope.DragOver += DragScope_DragOver;
                ms_DragScope.QueryContinueDrag += DragScope_QueryContinueDrag;
                ms_DragScope.DragLeave += DragScope_DragLeave;

                // The item's DataContext must be a CollectionViewGroup; its Name is what the
                // adorner shows, rendered with the Timeline's GroupDragTemplate.
                ms_Adorner = new TimelineGroupAdorner(ms_DragScope, ((CollectionViewGroup)item.DataContext).Name, control.GroupDragTemplate, control.HeaderWidth.Value, 30);

                AdornerLayer layer = AdornerLayer.GetAdornerLayer(ms_DragScope);
                layer.Add(ms_Adorner);

                // Hidden, unlike Collapsed, keeps the item's layout slot in place while only the
                // adorner follows the pointer.
                item.Visibility = Visibility.Hidden;

                ms_IsDragging = true;
                ms_DragHasLeftScope = false;

                DataObject data = new DataObject(DataName, item);
                // DoDragDrop blocks until the drag completes or is cancelled, so the code below
                // runs after the drag has ended.
                DragDrop.DoDragDrop(ms_DragScope, data, DragDropEffects.Move);

                // The teardown is skipped if ms_Adorner was cleared elsewhere, but visibility and
                // the dragging flag are always restored.
                if (ms_Adorner != null)
                {
                    AdornerLayer.GetAdornerLayer(ms_DragScope).Remove(ms_Adorner);
                    ms_Adorner = null;

                    ms_DragScope.DragOver -= DragScope_DragOver;
                    ms_DragScope.QueryContinueDrag -= DragScope_QueryContinueDrag;
                    ms_DragScope.DragLeave -= DragScope_DragLeave;
                    ms_DragScope.AllowDrop = false;
                    ms_DragScope = null;

                    ms_DragItem = null;
                }

                item.Visibility = Visibility.Visible;
                ms_IsDragging = false;
            }
        }

        private static void DragScope_DragOver(object sender, DragEventArgs e)
        {
            // Moves the adorner to the pointer position relative to the Timeline and records the
            // same position as Canvas.Left and Canvas.Top on the dragged item.
            if (ms_Adorner != null)
            {
                double x, y;

                Point pos = e.GetPosition(ms_DragScope);

                x = pos.X;
                y = e.GetPosition(ms_DragScope).Y;

                ms_Adorner.LeftOffset = x;
                ms_Adorner.TopOffset = y;

                Canvas.SetLeft(ms_DragItem, ms_Adorner.LeftOffset);
                Canvas.SetTop(ms_DragItem, ms_Adorner.TopOffset);
            }
        }

        private static void DragScope_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Set by DragScope_DragLeave once the pointer is outside the Timeline; cancelling here
            // makes DoDragDrop in StartDrag return.
            if (ms_DragHasLeftScope)
            {
                e.Action = DragAction.Cancel;
                e.Handled = true;
            }
        }

        private static void DragScope_DragLeave(object sender, DragEventArgs e)
        {
            // DragLeave is a bubbling event that also fires when the pointer crosses between child
            // elements. Only the Timeline's own event with the pointer outside its content bounds
            // counts as leaving.
            if (Equals(e.OriginalSource, ms_DragScope))
            {
                Point p = e.GetPosition(ms_DragScope);
                Rect r = VisualTreeHelper.GetContentBounds(ms_DragScope);
                if (!r.Contains(p))
                {
                    ms_DragHasLeftScope = true;
                    e.Handled = true;
                }
            }
        }
    }
}
