/*
 * Base for objects that raise INotifyPropertyChanged: subclasses name changed properties either as
 * strings or as lambdas such as () => Title, and each name produces one PropertyChanged event in
 * the order given.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Diagnostics;

namespace Garvelix.UI.Library
{
	public abstract class BaseNotify : INotifyPropertyChanged
	{
		/// <summary>
		/// Starts with an empty handler so raising never needs a null check, even when nothing has
		/// subscribed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged = (sender, args) => {};

		public void NotifyChanged<T>(params Expression<Func<T>>[] propertyExpressions)
		{
			NotifyChangedWithoutVerify(propertyExpressions.Select(ExtractPropertyName).ToArray());
		}

		public void NotifyChanged(params string[] properties)
		{
			foreach (String property in properties)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}
		
		public void NotifyChangedWithoutVerify(params string[] properties)
		{
			foreach (String property in properties)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}

		/// <summary>
		/// Expects the lambda body to be a direct member access; any other body leaves
		/// memberExpression null.
		/// </summary>
		private static String ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
		{
			MemberExpression memberExpression = propertyExpression.Body as MemberExpression;
			return memberExpression.Member.Name;
		}

		[DebuggerStepThrough]
		[Conditional("DEBUG")]
		public void VerifyPropertyName(String propertyName)
		{
			PropertyDescriptor property = TypeDescriptor.GetProperties(this)[propertyName];
		}
	}
}
