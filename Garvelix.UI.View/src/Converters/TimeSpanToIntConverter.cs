/*
 * Converts between a TimeSpan and a double count of milliseconds or seconds, chosen by Unit, for
 * two-way bindings to numeric inputs. Numbers are always read and written as doubles with the
 * invariant culture, whatever culture the binding passes.
 */
using System;
using System.Windows.Data;
using Garvelix.UI.ViewModel.Data;
using System.Globalization;

namespace Garvelix.UI.View.Converters
{
	class TimeSpanToIntConverter : IValueConverter
	{
		public Units Unit { get; set; }
		public enum Units { Milliseconds, Seconds }

		public TimeSpanToIntConverter(Units units = Units.Milliseconds)
		{
			this.Unit = units;
		}
		/// <summary>
		/// Object initializers run after the constructor, so the Unit set here replaces the default
		/// argument.
		/// </summary>
		public static readonly TimeSpanToIntConverter ToMilliseconds = new TimeSpanToIntConverter
		{
			Unit = Units.Milliseconds,
		};
		public static readonly TimeSpanToIntConverter ToSeconds = new TimeSpanToIntConverter
		{
			Unit = Units.Seconds,
		};

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is TimeSpan)
			{
				switch (this.Unit)
				{
					case Units.Milliseconds:
						{
							var span = (TimeSpan)value;
							return span.TotalMilliseconds;
						}
					// Any Unit other than Milliseconds, that is Seconds, lands here. For example,
					// 1.5 s gives 1.5, while the Milliseconds case gives 1500.
					default:
						{
							var span = (TimeSpan)value;
							return span.TotalSeconds;
						}
				}
			}
			
			// A value that is not a TimeSpan is passed through as a double. Null gives 0, and a
			// non-numeric string throws FormatException.
			return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The binding's culture is ignored, so "2.5" parses as 2.5 in any locale. With Seconds
			// that becomes a TimeSpan of 2500 ms.
			var d = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
			switch (this.Unit)
			{
				case Units.Milliseconds:
					{
						return TimeSpan.FromMilliseconds(d);
					}
				default:
					{
						return TimeSpan.FromSeconds(d);
					}
			}
		}
	}
}
