/*
 * A list that holds its items through weak references, so listed objects can still be garbage
 * collected. Reads return each entry's current target, which becomes null for collected
 * reference-type items. Count includes dead entries until Purge drops them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvelix.UI.Library.Extensions;

namespace Garvelix.UI.Library
{
	public class WeakList<T> : IList<T>
	{
		private List<WeakReference<T>> m_InnerList = new List<WeakReference<T>>();
	
		public int IndexOf(T item)
		{
			// Compares current targets with object.Equals, so searching for null finds the first
			// collected entry.
			return m_InnerList.Select(wr => wr.Target).IndexOf(item);
		}
	
		public void Insert(int index, T item)
		{
			m_InnerList.Insert(index, new WeakReference<T>(item));
		}
	
		public void RemoveAt(int index)
		{
			m_InnerList.RemoveAt(index);
		}
	
		public T this[int index]
		{
			get
			{
				return m_InnerList[index].Target;
			}
			set
			{
				m_InnerList[index] = new WeakReference<T>(value);
			}
		}
	
		public void Add(T item)
		{
			m_InnerList.Add(new WeakReference<T>(item));
		}
	
		public void Clear()
		{
			m_InnerList.Clear();
		}
	
		public bool Contains(T item)
		{
			return m_InnerList.Any(wr => object.Equals(wr.Target, item));
		}
	
		public void CopyTo(T[] array, int arrayIndex)
		{
			m_InnerList.Select(wr => wr.Target).CopyTo(array, arrayIndex);
		}
	
		public int Count
		{
			get { return m_InnerList.Count; }
		}
	
		public bool IsReadOnly
		{
			get { return false; }
		}
	
		public bool Remove(T item)
		{
			// Removes only the first matching entry.
			int index = IndexOf(item);
			if (index > -1)
			{
				RemoveAt(index);
				return true;
			}
			return false;
		}
	
		public IEnumerator<T> GetEnumerator()
		{
			return m_InnerList.Select(x => x.Target).GetEnumerator();
		}
	
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
		
		public void Purge()
		{
			// Removing dead entries shifts later indices down.
			m_InnerList.RemoveAll(wr => !wr.IsAlive);
		}
	}
}
