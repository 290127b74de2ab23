using System;
using System.Runtime.Serialization;

namespace Garvelix.UI.Library
{
	/// <summary>
	/// Represents a weak reference, which references an object while still
	/// allowing that object to be reclaimed by garbage collection
	/// </summary>
	[Serializable()]
	public class WeakReference<T> : WeakReference
	{
		public WeakReference(T target)
			: base(target)
		{
		}

		public WeakReference(T target, Boolean trackResurrection)
			: base(target, trackResurrection)
		{
		}
		
		/// <summary>
		/// Constructor needed for deserialisation.
		/// </summary>
		public WeakReference(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public new T Target
		{
			// A collected target gives null, so casting to a value type T throws.
			get { return (T)base.Target; }
		}
	}
}
