/*
 * Backing store for one property of a BaseNotify owner. Setting Value to a different value raises
 * the member's own Changed event, then makes the owner notify the member's name and any dependent
 * property names.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Garvelix.UI.Library
{
	public class NotifyMember<T>
	{
		public NotifyMember(BaseNotify owner, String name, T value = default(T),
							params String[] depends)
		{
			this.Owner = owner;
			this.Name = name;
			// Goes through the setter before Dependencies is assigned, so a non-default initial
			// value notifies only Name, not the dependencies.
			this.Value = value;
			
			if (depends != null && depends.Length > 0)
			{
				Dependencies = depends;
			}
		}
		
		public NotifyMember(BaseNotify owner, Expression<Func<T>> propertyExpression,
							T value = default(T), params String[] depends)
			: this(owner, ExtractPropertyName(propertyExpression), value,
				   depends
			)
		{
		}

		public BaseNotify Owner
		{
			get;
			private set;
		}

		public String Name
		{
			get;
			private set;
		}

		public String[] Dependencies
		{
			get;
			private set;
		}

		private T m_Value = default(T);
		public T Value
		{
			get { return m_Value; }
			set {
				// Equal values raise nothing; use ForceUpdate to notify regardless.
				if (!EqualityComparer<T>.Default.Equals(m_Value, value))
				{
					ForceUpdate(value);
				}
			}
		}
		
		public void ForceUpdate(T value)
		{
			T old = m_Value;
			m_Value = value;
			RaiseChanged(value, old);
		}
		
		public event EventHandler<ChangedEventArgs<T>> Changed = (sender, args) => {}; 
		
		private void RaiseChanged(T value, T oldValue)
		{
			Changed(this, new ChangedEventArgs<T>(value, oldValue));
			// An empty name skips this owner notification, leaving only Changed and the
			// dependencies.
			if (!String.IsNullOrEmpty(Name))
			{
				Owner.NotifyChanged(Name);
			}
			if (Dependencies != null)
			{
				Owner.NotifyChanged(Dependencies);
			}
		}

		private static String ExtractPropertyName(Expression<Func<T>> propertyExpression)
		{
			MemberExpression memberExpression = propertyExpression.Body as MemberExpression;
			return memberExpression.Member.Name;
		}
	}
}
