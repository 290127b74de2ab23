/*
 * Turns a binding value into a bool by asking whether it is a blank string. It offers a preset for
 * each polarity, and only supports one-way bindings because ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Garvelix.UI.View.Converters
{
	internal class StringToBoolConverter : IValueConverter
	{
		public static StringToBoolConverter TrueWhenEmpty = new StringToBoolConverter { Empty = true, NotEmpty = false };
		public static StringToBoolConverter TrueWhenNotEmpty = new StringToBoolConverter { Empty = false, NotEmpty = true };
		public bool Empty { get; set; }
		public bool NotEmpty { get; set; }

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var str = value as string;
			// A value that is not a string becomes null through the as cast, so it counts as
			// empty. A string of only spaces also counts as empty: TrueWhenEmpty returns true for
			// "   ".
			var isEmpty = string.IsNullOrWhiteSpace(str);
			if (isEmpty)
			{
				return Empty;
			}
			return NotEmpty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion IValueConverter Members
	}
}
