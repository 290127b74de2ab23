/*
 * Generic clamp for any IComparable<T> value; for example, 7.Clamp(0, 3) returns 3.
 */
using System;

namespace Garvelix.UI.Library.Extensions
{
	public static class MathExtensions
	{
		public static T Clamp<T>(this T value, T min, T max)
			where T : IComparable<T>
		{
			if (value.CompareTo(min) < 0)
				return min;
			
			if (value.CompareTo(max) > 0)
				return max;
			
			return value;
		}
	}
}
