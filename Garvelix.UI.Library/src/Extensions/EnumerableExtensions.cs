/*
 * Sequence helpers used by the collection types here; for instance, IndexOf and CopyTo back
 * WeakList.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Garvelix.UI.Library.Extensions
{
	public static class EnumerableExtensions
	{
		public static bool IsEmpty<T>(this IEnumerable<T> list)
		{
			// Uses Count when available, so checking does not start an enumeration.
			if (list is ICollection<T>)
			{
				return ((ICollection<T>)list).Count == 0;
			}
			else
			{
				return !list.Any();
			}
		}

		public static Int32 IndexOf<T>(this IEnumerable<T> source, T item)
		{
			var found = source
					.Select((x, i) => new { Value = x, Index = i })
					.Where(x => object.Equals(x.Value, item))
					.FirstOrDefault();
			
			// Wrapping the index in an object lets null mean not found even when the match is at
			// index 0.
			return found == null ? -1 : found.Index;
		}
		
		public static void CopyTo<T>(this IEnumerable<T> source, T[] array, int startIndex)
		{
			Int32 lowerBound = array.GetLowerBound(0);
			Int32 upperBound = array.GetUpperBound(0);

			if (startIndex < lowerBound)
				throw new ArgumentOutOfRangeException("startIndex", "The start index must be greater than or equal to " +
					"the array lower bound");
			
			if (startIndex > upperBound)
				throw new ArgumentOutOfRangeException("startIndex", "The start index must be less than or equal to the " +
					"array upper bound");
			
			Int32 index = 0;
			foreach (T item in source)
			{
				// For example, a 5-element array, startIndex 3 and three items fill slots 3 and 4,
				// then throw on the third item, leaving the earlier writes in place.
				if (startIndex + index > upperBound)
					throw new ArgumentException("The array capacity is insufficient to copy all items from the source sequence");
				
				array[startIndex + index] = item;
				index++;
			}
		}
		
		public static void AddRange<T>(this ICollection<T> list, IEnumerable<T> range)
		{
			// A null list is ignored silently.
			if (list != null)
			{
				foreach (T item in range)
				{
					list.Add(item);
				}
			}
		}
	}
}
