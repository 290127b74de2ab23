/*
 * Extends ObservableCollection so that a PropertyChanged from any contained item is raised again
 * as the collection's ItemPropertyChanged, carrying the item that changed. The collection listens
 * to its own CollectionChanged to attach handlers to added items and detach them from removed or
 * replaced ones. Clearing is overridden because a reset notification lists no old items, so
 * handlers are detached before the base removes the items.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System;

namespace Garvelix.UI.Library
{
    public class TrulyObservableCollection<T> : ObservableCollection<T>
                where T : INotifyPropertyChanged
    {
        public TrulyObservableCollection()
            : base()
        {
            this.CollectionChanged += new NotifyCollectionChangedEventHandler(TrulyObservableCollection_CollectionChanged);
        }

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs> ItemPropertyChanged = delegate { };

        private void TrulyObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                // An item added twice is subscribed twice and raises its changes twice until both
                // copies are removed.
                foreach (Object item in e.NewItems)
                {
                    (item as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(Item_PropertyChanged);
                }
            }
            if (e.OldItems != null)
            {
                foreach (Object item in e.OldItems)
                {
                    (item as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(Item_PropertyChanged);
                }
            }
        }

        protected override void ClearItems()
        {
            // Runs the base reentrancy check first, so a rejected clear leaves item subscriptions
            // intact.
            CheckReentrancy();
            foreach (T item in this)
            {
                item.PropertyChanged -= new PropertyChangedEventHandler(Item_PropertyChanged);
            }
            base.ClearItems();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged(this, new ItemPropertyChangedEventArgs(sender, e.PropertyName));
        }

        public class ItemPropertyChangedEventArgs : PropertyChangedEventArgs
        {
            public ItemPropertyChangedEventArgs(object item, string propertyName)
                : base(propertyName)
            {
                this.Item = item;
            }

            public object Item { get; private set; }
        }
    }
}
