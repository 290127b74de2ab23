/*
 * Lazy filtered view over a source sequence that re-raises the source's changes. A null Filter
 * passes every item. When the source's collection changes, a Reset is raised so bound views
 * re-enumerate, and property change names are forwarded through BaseNotify.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Garvelix.UI.Library
{
	public class FilteredObservableCollection<T> : BaseNotify, IEnumerable<T>,
		INotifyCollectionChanged
	{
		private IEnumerable<T> m_Collection;
		
		public FilteredObservableCollection(IEnumerable<T> collection,
			Predicate<T> filter = null)
		{
			m_Collection = collection;
			Filter = filter;
			
			if (collection is INotifyCollectionChanged)
			{
				((INotifyCollectionChanged)collection).CollectionChanged +=
					Collection_CollectionChanged;
			}
			
			if (collection is INotifyPropertyChanged)
			{
				((INotifyPropertyChanged)m_Collection).PropertyChanged +=
					Collection_PropertyChanged;
			}
		}
		
		public IEnumerator<T> GetEnumerator()
		{
			if (m_Collection != null)
			{
				// OfType also drops null items, so they never appear, even without a filter.
				using (IEnumerator<T> e = m_Collection.OfType<T>().GetEnumerator())
				{
					while (e.MoveNext())
					{
						T item = e.Current;
						// The filter runs on every enumeration, not once per change.
						if (Filter == null || Filter(item))
						{
							yield return item;
						}
					}
				}
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		public Predicate<T> Filter
		{
			get; set;
		}
		
		/// <summary>
		/// Setting Filter raises nothing on its own, so call this afterwards for bound views to
		/// pick up the new filter.
		/// </summary>
		public void Refresh()
		{
			CollectionChanged(this, new NotifyCollectionChangedEventArgs(
								  NotifyCollectionChangedAction.Reset
							  ));
		}
		
		public event NotifyCollectionChangedEventHandler CollectionChanged = (sender, args) => {};
		
		private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Refresh();
		}
		
		private void Collection_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			NotifyChangedWithoutVerify(e.PropertyName);
		}
	}
}
