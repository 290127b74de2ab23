/*
 * Notifying tree node that groups items of type T and holds child categories plus expanded and
 * selected flags. Items starts as an ObservableCollection but can be replaced with any sequence.
 * The clear and add helpers mutate the current Items in place, and they work only when it is an
 * IList<T>, throwing InvalidOperationException otherwise. GetCategoryByID searches the tree
 * depth-first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Garvelix.UI.Library;

namespace Garvelix.UI.ViewModel.Data
{
    public class Category<T> : BaseDatabaseItem where T : BaseNotify
    {
        private NotifyMember<IEnumerable<T>> m_Items;
        private NotifyMember<bool> m_IsExpanded;
        private NotifyMember<bool> m_IsSelected;

        public Category()
        {
            Categories = new ObservableCollection<Category<T>>();
            m_Items = new NotifyMember<IEnumerable<T>>(this, "Items", new ObservableCollection<T>());
            m_IsExpanded = new NotifyMember<bool>(this, "IsExpanded", false);
            m_IsSelected = new NotifyMember<bool>(this, "IsSelected", false);
        }

        public ObservableCollection<Category<T>> Categories
        {
            get;
            private set;
        }

        /// <summary>
        /// Setting this swaps out the whole sequence that the helpers then mutate. An array passes
        /// the IList&lt;T&gt; check, but its Add and Clear throw NotSupportedException.
        /// </summary>
        public IEnumerable<T> Items
        {
            get { return m_Items.Value; }
            set { m_Items.Value = value; }
        }

        public void ClearItems()
        {
            var mutableItems = Items as IList<T>;
            if (mutableItems != null)
            {
                mutableItems.Clear();
            }
            else
            {
                throw new System.InvalidOperationException("Category items list does not implement IList<T>");
            }
        }

        public void AddItem(T item)
        {
            var mutableItems = Items as IList<T>;
            if (mutableItems != null)
            {
                mutableItems.Add(item);
            }
            else
            {
                throw new System.InvalidOperationException("Category items list does not implement IList<T>");
            }
        }

        /// <summary>
        /// Adds items one at a time, so an ObservableCollection raises one change notification per
        /// item. A null items argument throws when the loop starts.
        /// </summary>
        public void AddItems(IEnumerable<T> items)
        {
            var mutableItems = Items as IList<T>;
            if (mutableItems != null)
            {
                foreach (T item in items)
                {
                    mutableItems.Add(item);
                }
            }
            else
            {
                throw new System.InvalidOperationException("Category items list does not implement IList<T>");
            }
        }

        public bool IsExpanded
        {
            get { return m_IsExpanded.Value; }
            set { m_IsExpanded.Value = value; }
        }

        public bool IsSelected
        {
            get { return m_IsSelected.Value; }
            set { m_IsSelected.Value = value; }
        }

        /// <summary>
        /// Pre-order search: each category is checked before its children, and the first match in
        /// list order wins. For example, with roots A{B} and C, an ID shared by B and C returns B.
        /// Returns null when nothing matches, including for an empty list.
        /// </summary>
        public static Category<T> GetCategoryByID(IEnumerable<Category<T>> categories, int categoryID)
        {
            foreach (Category<T> category in categories)
            {
                if (category.ID == categoryID)
                {
                    return category;
                }

                Category<T> childCategory = GetCategoryByID(category.Categories, categoryID);
                if (childCategory != null)
                {
                    return childCategory;
                }
            }
            return null;
        }

    }
}
