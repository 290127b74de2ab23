/*
 * Presents one page of an ObservableCollection as a list of its own. Every index, count, search
 * and enumeration is shifted into the window from CurrentPageID × ItemsPerPage to that plus
 * ItemsPerPage, clipped to the source's Count. Writes, inserts and removals go to the source at
 * the shifted position, while Add and Clear act on the whole source. Any change to the source,
 * page number or page size raises one Reset, and the source's property changes pass on under the
 * same names, so bound views rebuild the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Garvelix.UI.Library
{
    public class PaginatedObservableCollection<T> : BaseNotify, IList<T>, System.Collections.IList, INotifyCollectionChanged
    {
        /// <summary>
        /// The wrapped collection owns the items; this class keeps no copy.
        /// </summary>
        private ObservableCollection<T> m_Collection;

        private NotifyMember<int> m_CurrentPageID;
        private NotifyMember<int> m_ItemsPerPage;

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check when nothing is
        /// subscribed.
        /// </summary>
        private event NotifyCollectionChangedEventHandler m_CollectionChanged = delegate(Object e, NotifyCollectionChangedEventArgs f) { };
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                m_CollectionChanged += value;
            }
            remove
            {
                m_CollectionChanged -= value;
            }
        }

        public PaginatedObservableCollection(ObservableCollection<T> collection)
        {
            // A null collection fails at the subscriptions below. The view starts on page 0 with
            // one item per page.
            m_Collection = collection;

            m_CurrentPageID = new NotifyMember<int>(this, "CurrentPageID", 0);
            m_ItemsPerPage = new NotifyMember<int>(this, "ItemsPerPage", 1);

            m_CurrentPageID.Changed += CurrentPageID_Changed;
            m_ItemsPerPage.Changed += ItemsPerPage_Changed;

            m_Collection.CollectionChanged += Collection_CollectionChanged;
            ((INotifyPropertyChanged)m_Collection).PropertyChanged += Collection_PropertyChanged;
        }

        object System.Collections.IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (T)value; }
        }
        public T this[int index]
        {
            get
            {
                if (index >= 0 && index < Count)
                {
                    // Page-relative: on page 2 with 10 per page, index 3 reads source index 23.
                    return m_Collection[FirstIndex + index];
                }
                throw new ArgumentOutOfRangeException();
            }
            set
            {
                if (index >= 0 && index < Count)
                {
                    m_Collection[FirstIndex + index] = value;
                    return;
                }
                throw new ArgumentOutOfRangeException();
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Bounds are fixed when the enumerator is made, but it reads the source live, so a
            // change during enumeration is not detected.
            return new PagedEnumerator(m_Collection, FirstIndex, LastIndex);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new PagedEnumerator(m_Collection, FirstIndex, LastIndex);
        }

        /// <summary>
        /// Count is LastIndex minus FirstIndex: 25 items, 10 per page, page 2 gives 25 - 20 = 5. A
        /// page past the end gives zero.
        /// </summary>
        public int Count
        {
            get { return System.Math.Max(0, LastIndex - FirstIndex); }

        }
        public bool IsFixedSize
        {
            // These four report the source's IList, not the page.
            get { return ((IList)m_Collection).IsFixedSize; }
        }
        public bool IsReadOnly
        {
            get { return ((IList)m_Collection).IsReadOnly; }
        }
        public bool IsSynchronized
        {
            get { return ((IList)m_Collection).IsSynchronized; }
        }
        public object SyncRoot
        {
            get { return ((IList)m_Collection).SyncRoot; }
        }

        public void Add(T item)
        {
            m_Collection.Add(item);
        }
        public int Add(object value)
        {
            Add((T)value);
            // The item goes to the end of the source, so this is its page position only if that
            // end lies on the current page. With 25 items on page 0 of 10 it lands at 25 and -1 is
            // returned.
            return IndexOf(value);
        }

        public void Clear()
        {
            // Empties the whole source, not just the page.
            m_Collection.Clear();
        }

        /// <summary>
        /// Compares as the underlying collection does, so Remove finds what Contains finds.
        /// </summary>
        public bool Contains(T item)
        {
            // Searches only the current page, with the default equality comparer.
            foreach (T value in this)
                if (EqualityComparer<T>.Default.Equals(value, item))
                    return true;
            return false;
        }
        public bool Contains(object value)
        {
            return (value is T) && Contains((T)value);
        }

        public void CopyTo(T[] array, int index)
        {
            // Copies the items of the current page into the array, starting at index.
            foreach (T item in this)
                array[index++] = item;
        }
        public void CopyTo(Array array, int index)
        {
            foreach (T item in this)
                array.SetValue(item, index++);
        }

        public int IndexOf(T item)
        {
            // The source's first equal item decides. If that copy lies outside the page, -1 is
            // returned even when another equal item is on it. Page 1 of 10 with the item at source
            // index 14 gives 4.
            var value = m_Collection.IndexOf(item);
            if (value >= FirstIndex && value < LastIndex)
            {
                return value - FirstIndex;
            }
            return -1;
        }
        public int IndexOf(object value)
        {
            if (value is T)
            {
                return IndexOf((T)value);
            }
            return -1;
        }

        public void Insert(int index, T item)
        {
            // The item goes in before the page item at index. Index must be below Count, so
            // inserting at position Count, or into an empty page, throws.
            if (index >= 0 && index < Count)
            {
                m_Collection.Insert(FirstIndex + index, item);
                return;
            }
            throw new ArgumentOutOfRangeException();
        }
        public void Insert(int index, object value)
        {
            Insert(index, (T)value);
        }

        public bool Remove(T item)
        {
            // Returns false and removes nothing when no equal item is on the current page;
            // otherwise the source removes its first equal item.
            return Contains(item) && m_Collection.Remove(item);
        }
        public void Remove(object value)
        {
            if (value is T)
            {
                Remove((T)value);
            }
        }

        public void RemoveAt(int index)
        {
            if (index >= 0 && index < Count)
            {
                m_Collection.RemoveAt(FirstIndex + index);
                return;
            }
            throw new ArgumentOutOfRangeException();
        }

        public int ItemsPerPage
        {
            get
            {
                return m_ItemsPerPage.Value;
            }
            set
            {
                // Zero is accepted and empties every page, since FirstIndex and LastIndex are then
                // both 0.
                if (value >= 0)
                {
                    m_ItemsPerPage.Value = value;
                    return;
                }
                throw new ArgumentOutOfRangeException();
            }
        }
        public int CurrentPageID
        {
            get
            {
                return m_CurrentPageID.Value;
            }
            set
            {
                // There is no upper bound; a page past the end is empty rather than an error.
                if (value >= 0)
                {
                    m_CurrentPageID.Value = value;
                    return;
                }
                throw new ArgumentOutOfRangeException();
            }
        }

        protected int FirstIndex
        {
            get
            {
                return CurrentPageID * ItemsPerPage;
            }
        }
        protected int LastIndex
        {
            get
            {
                // Exclusive end of the window, so the last page may be short: 25 items at 10 per
                // page give page 2 the range 20 to 25.
                return System.Math.Min(FirstIndex + ItemsPerPage, m_Collection.Count);
            }
        }

        void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Subscribers always get Reset, since an add or removal outside the page can still
            // shift which items the page shows.
            m_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        private void Collection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyChangedWithoutVerify(e.PropertyName);
        }

        void ItemsPerPage_Changed(object sender, EventArgs e)
        {
            // A new page size or page number shows different items, so the whole page is reported
            // as reset.
            m_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        private void CurrentPageID_Changed(object sender, EventArgs e)
        {
            m_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private class PagedEnumerator : IEnumerator<T>
        {
            ObservableCollection<T> m_Collection;

            private int m_FirstIndex;
            private int m_LastIndex;
            private int m_CurrentIndex;

            public PagedEnumerator(ObservableCollection<T> collection, int firstIndex, int lastIndex)
            {
                m_Collection = collection;

                m_FirstIndex = firstIndex;
                m_LastIndex = lastIndex;

                // Starts one before the first index so the first MoveNext lands on it.
                m_CurrentIndex = firstIndex - 1;
            }

            public T Current
            {
                get { return m_Collection[m_CurrentIndex]; }
            }
            public void Dispose()
            {
                m_Collection = null;

                m_FirstIndex = -1;
                m_LastIndex = -1;
                m_CurrentIndex = -1;
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                ++m_CurrentIndex;
                // False once the exclusive end is reached; for an empty page the first call
                // already returns false.
                return m_CurrentIndex < m_LastIndex;
            }
            public void Reset()
            {
                // Rewinds to the window captured at creation, even if the page has since changed.
                m_CurrentIndex = m_FirstIndex - 1;
            }
        }
    }
}
