/*
 * Event data holding a new value, which is passed to the base, together with the value it
 * replaced.
 */
using System;

namespace Garvelix.UI.Library
{
    public class ChangedEventArgs<T> : EventArgs<T>
    {
        public ChangedEventArgs(T value, T oldValue)
            : base(value)
        {
            OldValue = oldValue;
        }

        public T OldValue { get; private set; }
    }
}
