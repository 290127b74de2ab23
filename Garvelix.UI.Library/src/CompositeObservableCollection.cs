/*
 * Presents several sequences as one concatenated sequence and reports their changes. The
 * constructor subscribes to each source that raises collection or property change events. Any
 * collection change becomes a Reset, and property change names are passed on unchanged through the
 * BaseNotify event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Garvelix.UI.Library
{
	public class CompositeObservableCollection<T> : BaseNotify, IEnumerable<T>, INotifyCollectionChanged
	{
		private List<IEnumerable<T>> m_Collections = new List<IEnumerable<T>>();
		
		public CompositeObservableCollection(params IEnumerable<T>[] collections)
		{
			foreach (IEnumerable<T> collection in collections)
			{
				m_Collections.Add(collection);
				
				if (collection is INotifyCollectionChanged)
				{
					((INotifyCollectionChanged)collection).CollectionChanged += Collection_CollectionChanged;
				}
				
				if (collection is INotifyPropertyChanged)
				{
					((INotifyPropertyChanged)collection).PropertyChanged += Collection_PropertyChanged;
				}
			}
		}
		
		/// <summary>
		/// Enumerates lazily in constructor order, so each pass reflects current contents, and an
		/// item present in two sources is yielded twice.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			foreach (IEnumerable<T> collection in m_Collections)
			{
				foreach (T item in collection)
				{
					yield return item;
				}
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		public void Refresh()
		{
			CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
		
		public event NotifyCollectionChangedEventHandler CollectionChanged = (sender, args) => {};
		
		/// <summary>
		/// Reset is used because no index offsets across the sources are tracked.
		/// </summary>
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
