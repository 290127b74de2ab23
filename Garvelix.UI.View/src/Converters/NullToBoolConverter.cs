/*
 * Turns a binding value into a bool by testing only for null. The two presets cover both
 * polarities, and ConvertBack throws, so bindings must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Garvelix.UI.View.Converters
{
	public class NullToBoolConverter : IValueConverter
	{
		public static readonly NullToBoolConverter TrueWhenNull = new NullToBoolConverter() { Null = true, NotNull = false };
		public static readonly NullToBoolConverter TrueWhenNotNull = new NullToBoolConverter() { Null = false, NotNull = true };
		public bool Null { get; set; }
		public bool NotNull { get; set; }

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only a null reference counts as Null. An empty string or DBNull.Value gives NotNull.
			if (value == null)
			{
				return Null;
			}
			return NotNull;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion IValueConverter Members
	}
}
