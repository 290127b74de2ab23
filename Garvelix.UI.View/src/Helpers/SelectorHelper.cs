/*
 * Keeps a ListBox's or DataGrid's selected items in step with an IList supplied through the
 * SelectedItems attached property. Setting that property runs SelectedItems_Changed, which builds
 * a SyncManager for the control's own SelectedItems and the supplied list and stores it in the
 * SyncManager attached property so that it can be disposed when the list is replaced or cleared.
 * The manager first merges the two lists into their union, then listens to both: a change in the
 * control's selection rebuilds the bound list wholesale, while a change in the bound list is
 * applied item by item to the selection.
 */
using System.Collections.Specialized;
using System.Windows;
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Collections;

namespace Garvelix.UI.View.Helpers
{
    public static class SelectorHelper
    {
        public static void SetSelectedItems(DependencyObject obj, IList value)
        {
            obj.SetValue(SelectedItemsProperty, value);
        }
        public static IList GetSelectedItems(DependencyObject obj)
        {
            return (IList)obj.GetValue(SelectedItemsProperty);
        }

        /// <summary>
        /// Holds the live manager per selector, so that a later change of SelectedItems can find
        /// and dispose it.
        /// </summary>
        public static void SetSyncManager(DependencyObject obj, SyncManager value)
        {
            obj.SetValue(SyncManagerProperty, value);
        }
        public static SyncManager GetSyncManager(DependencyObject obj)
        {
            return (SyncManager)obj.GetValue(SyncManagerProperty);
        }

        /// <summary>
        /// The value is the bound list itself; selection moves through that list's contents, and
        /// the change callback only runs when a different list, or null, is assigned.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.RegisterAttached("SelectedItems", typeof(IList), typeof(SelectorHelper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedItems_Changed));

        public static readonly DependencyProperty SyncManagerProperty =
            DependencyProperty.RegisterAttached("SyncManager", typeof(SyncManager), typeof(SelectorHelper), new PropertyMetadata(null));

        public class SyncManager : IDisposable
        {
            private readonly IList m_SelectorItems = null;
            private readonly IList m_BindingItems = null;

            /// <summary>
            /// Both lists must implement INotifyCollectionChanged, since the casts below throw
            /// otherwise.
            /// </summary>
            public SyncManager(IList selectorItems, IList bindingItems)
            {
                m_SelectorItems = selectorItems;
                m_BindingItems = bindingItems;

                // The merge runs before the handlers are attached, so the items it adds do not set
                // off either handler.
                SyncCollections();

                ((INotifyCollectionChanged)m_SelectorItems).CollectionChanged += SelectorItems_CollectionChanged;
                ((INotifyCollectionChanged)m_BindingItems).CollectionChanged += BindingItems_CollectionChanged;
            }

            public void Dispose()
            {
                ((INotifyCollectionChanged)m_SelectorItems).CollectionChanged -= SelectorItems_CollectionChanged;
                ((INotifyCollectionChanged)m_BindingItems).CollectionChanged -= BindingItems_CollectionChanged;
            }

            /// <summary>
            /// Makes both lists hold the union, with no duplicates added. Example: selection {A},
            /// bound {B} gives bound {B, A}, then selection {A, B}.
            /// </summary>
            private void SyncCollections()
            {
                if (m_SelectorItems.Count > 0)
                {
                    foreach (object o in m_SelectorItems)
                    {
                        if (!m_BindingItems.Contains(o))
                            m_BindingItems.Add(o);
                    }
                }

                if (m_BindingItems.Count > 0)
                {
                    foreach (object o in m_BindingItems)
                    {
                        if (!m_SelectorItems.Contains(o))
                            m_SelectorItems.Add(o);
                    }
                }
            }

            private void SelectorItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                INotifyCollectionChanged incc = (INotifyCollectionChanged)m_BindingItems;
                // Detaching the opposite handler while the bound list is rewritten stops the Clear
                // and Add calls from echoing back into the selection.
                incc.CollectionChanged -= BindingItems_CollectionChanged;

                // The bound list is cleared and refilled rather than patched, so after any
                // selection change it holds exactly the selected items in selection order.
                m_BindingItems.Clear();
                foreach (object o in m_SelectorItems)
                    m_BindingItems.Add(o);

                incc.CollectionChanged += BindingItems_CollectionChanged;
            }

            private void BindingItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                INotifyCollectionChanged incc = (INotifyCollectionChanged)m_SelectorItems;
                incc.CollectionChanged -= SelectorItems_CollectionChanged;

                // A Reset, such as ObservableCollection.Clear, carries no item lists, so the
                // selection is emptied outright; Add and Remove are then applied from NewItems and
                // OldItems, with Contains checks avoiding duplicates.
                if (e.Action == NotifyCollectionChangedAction.Reset)
                    m_SelectorItems.Clear();

                if (e.NewItems != null)
                {
                    foreach (object o in e.NewItems)
                    {
                        if (!m_SelectorItems.Contains(o))
                            m_SelectorItems.Add(o);
                    }
                }

                if (e.OldItems != null)
                {
                    foreach (object o in e.OldItems)
                    {
                        if (m_SelectorItems.Contains(o))
                            m_SelectorItems.Remove(o);
                    }
                }

                incc.CollectionChanged += SelectorItems_CollectionChanged;
            }
        }

        /// <summary>
        /// Setting a new list disposes any existing manager and creates a new one for that list.
        /// </summary>
        static void SelectedItems_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Attached to anything that is not a Selector, the property is stored but no syncing
            // happens.
            Selector selector = d as Selector;
            if (selector != null)
            {
                SyncManager sm = GetSyncManager(selector);

                IList newItems = e.NewValue as IList;

                if (newItems != null)
                {
                    if (sm != null)
                        sm.Dispose();
                    // Passing the typed selector chooses the private overload, so the manager gets
                    // the control's own SelectedItems, not the attached value.
                    SetSyncManager(selector, new SyncManager(GetSelectedItems(selector), newItems));
                }
                else
                {
                    if (sm != null)
                    {
                        sm.Dispose();
                        SetSyncManager(selector, null);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for any Selector other than ListBox or DataGrid.
        /// </summary>
        private static IList GetSelectedItems(Selector selector)
        {
            IList il = null;

            if (selector is ListBox)
                il = ((ListBox)selector).SelectedItems;
            else if (selector is DataGrid)
                il = ((DataGrid)selector).SelectedItems;

            return il;
        }
    }
}
