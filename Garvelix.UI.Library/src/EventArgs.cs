/*
 * Event arguments carrying one value, set once in the constructor.
 */
using System;

namespace Garvelix.UI.Library
{
	public class EventArgs<T> : EventArgs
	{
		public EventArgs(T value)
		{
			this.Value = value;
		}
		
		public T Value
		{
			get;
			private set;
		}
	}
}
