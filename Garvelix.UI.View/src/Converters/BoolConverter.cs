/*
 * Maps a bool to one of two configurable objects, True or False, for one-way bindings. Invert and
 * Normal are shared preset instances.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Garvelix.UI.View.Converters
{
	public class BoolConverter : IValueConverter
	{
		public static BoolConverter Invert = new BoolConverter()
		{
			True = false,
			False = true,
		};
		public static BoolConverter Normal = new BoolConverter()
		{
			True = true,
			False = false,
		};
		/// <summary>
		/// These can be any object, for example a Visibility, not just a bool.
		/// </summary>
		public object True { get; set; }
		public object False { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if(value is bool)
			{
				if((bool)value)
				{
					return this.True;
				}
				else
				{
					return this.False;
				}
			}

			// Any non-bool input, including null, yields UnsetValue, so the binding uses its
			// fallback value.
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Converting back always gives null, whatever the input.
			return null;
		}
	}
}
