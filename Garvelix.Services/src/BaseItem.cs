/*
 * Gives data items value equality by comparing each public instance property through reflection,
 * and makes every subclass supply its own hash code.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace Garvelix.Services
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public abstract class BaseItem
    {
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (GetType() != obj.GetType()) return false;

            System.Type t = GetType();
            PropertyInfo[] properties = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var property in properties)
            {
                object thisValue = t.GetProperty(property.Name).GetValue(this, null);
                object testValue = t.GetProperty(property.Name).GetValue(obj, null);
                // Boxed values are compared by reference first, so two nulls pass; otherwise a
                // null on this side or an Equals mismatch makes the items unequal.
                if (thisValue != testValue)
                {
                    if (thisValue == null || !thisValue.Equals(testValue)) return false;
                }
            }
            return true;
        }

        public abstract override int GetHashCode();
    }
}
