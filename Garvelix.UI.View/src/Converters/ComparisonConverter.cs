namespace Garvelix.UI.View.Converters
{
	using System;
	using System.Globalization;
	using System.Windows.Data;

	/// <summary>
	/// Provides a way to compare values.
	/// </summary>
	public class ComparisonConverter : IValueConverter
	{
		/// <summary>
		/// An enumeration that defines the comparison operators.
		/// </summary>
		public enum Operators
		{
			/// <summary>
			/// Less than.
			/// </summary>
			LessThan,

			/// <summary>
			/// Less than or equal to.
			/// </summary>
			LessThanOrEqual,

			/// <summary>
			/// Equal to.
			/// </summary>
			Equal,

			/// <summary>
			/// Greater than or equal to.
			/// </summary>
			GreaterThanOrEqual,

			/// <summary>
			/// Greater than.
			/// </summary>
			GreaterThan
		}

		/// <summary>
		/// A preset converter that is a less-than comparison that returns True/False objects.
		/// </summary>
		public static ComparisonConverter LessThan = new ComparisonConverter()
		{
			Operator = Operators.LessThan,
			True = true,
			False = false
		};

		/// <summary>
		/// A preset converter that is a less-than-or-equal-to comparison that returns True/False objects.
		/// </summary>
		public static ComparisonConverter LessThanOrEqual = new ComparisonConverter()
		{
			Operator = Operators.LessThanOrEqual,
			True = true,
			False = false
		};

		/// <summary>
		/// A preset converter that is an equal-to comparison that returns True/False objects.
		/// </summary>
		public static ComparisonConverter Equal = new ComparisonConverter()
		{
			Operator = Operators.Equal,
			True = true,
			False = false
		};

		/// <summary>
		/// A preset converter that is a greater-than-or-equal-to comparison that returns True/False objects.
		/// </summary>
		public static ComparisonConverter GreaterThanOrEqual = new ComparisonConverter()
		{
			Operator = Operators.GreaterThanOrEqual,
			True = true,
			False = false
		};

		/// <summary>
		/// A preset converter that is a greater-than comparison that returns True/False objects.
		/// </summary>
		public static ComparisonConverter GreaterThan = new ComparisonConverter()
		{
			Operator = Operators.GreaterThan,
			True = true,
			False = false
		};

		/// <summary>
		/// A preset converter that is a less-than comparison that returns 
		/// <see cref="System.Windows.Visibility"/> enum values.
		/// </summary>
		public static ComparisonConverter VisibleWhenLessThan = new ComparisonConverter()
		{
			Operator = Operators.LessThan,
			True = System.Windows.Visibility.Visible,
			False = System.Windows.Visibility.Collapsed
		};

		/// <summary>
		/// A preset converter that is a less-than-or-equal-to comparison that returns 
		/// <see cref="System.Windows.Visibility"/> enum values.
		/// </summary>
		public static ComparisonConverter VisibleWhenLessThanOrEqual = new ComparisonConverter()
		{
			Operator = Operators.LessThanOrEqual,
			True = System.Windows.Visibility.Visible,
			False = System.Windows.Visibility.Collapsed
		};

		/// <summary>
		/// A preset converter that is an equal-to comparison that returns 
		/// <see cref="System.Windows.Visibility"/> enum values.
		/// </summary>
		public static ComparisonConverter VisibleWhenEqual = new ComparisonConverter()
		{
			Operator = Operators.Equal,
			True = System.Windows.Visibility.Visible,
			False = System.Windows.Visibility.Collapsed
		};

		/// <summary>
		/// A preset converter that is a greater-than-or-equal-to comparison that returns  
		/// <see cref="System.Windows.Visibility"/> enum values.
		/// </summary>
		public static ComparisonConverter VisibleWhenGreaterThanOrEqual = new ComparisonConverter()
		{
			Operator = Operators.GreaterThanOrEqual,
			True = System.Windows.Visibility.Visible,
			False = System.Windows.Visibility.Collapsed
		};

		/// <summary>
		/// A preset converter that is a greater-than comparison that returns  
		/// <see cref="System.Windows.Visibility"/> enum values.
		/// </summary>
		public static ComparisonConverter VisibleWhenGreaterThan = new ComparisonConverter()
		{
			Operator = Operators.GreaterThan,
			True = System.Windows.Visibility.Visible,
			False = System.Windows.Visibility.Collapsed
		};

		#region Constructors
		/// <summary>
		/// Initialises a new instance of the <see cref="ComparisonConverter"/> class.
		/// </summary>
		public ComparisonConverter()
		{
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the comparison operator.
		/// </summary>
		public Operators Operator { get; set; }

		/// <summary>
		/// Gets or sets the object that is treated as "True".
		/// </summary>
		public object True { get; set; }

		/// <summary>
		/// Gets or sets the object that is treated as "False".
		/// </summary>
		public object False { get; set; }
		#endregion

		#region IValueConverter Members
		/// <summary>
		/// Converts the source to a destination value, applying a comparison operation.
		/// </summary>
		/// <param name="value">The value to evaluate.</param>
		/// <param name="targetType">The target type.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns>An object that is the result of comparing source to the parameter.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// convert into a double
			var val = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
			// Both sides are read as doubles with the invariant culture, so the parameter text
			// "0.5" parses the same on every locale. If the value cannot be converted, an
			// exception is thrown, and a null value or parameter becomes 0. For example,
			// VisibleWhenGreaterThan with value 3 and parameter "0" returns Visible.
			var param = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);

			// compare
			switch (this.Operator)
			{
				// Each case returns the configured True or False object as it stands, so the
				// presets can yield either a bool or a Visibility.
				case Operators.LessThan:
					{
						if (val < param)
						{
							return this.True;
						}

						return this.False;
					}

				case Operators.LessThanOrEqual:
					{
						if (val <= param)
						{
							return this.True;
						}

						return this.False;
					}

				// This is an exact double equality, so results of arithmetic that differ in the
				// last bit do not count as equal.
				case Operators.Equal:
					{
						if (val == param)
						{
							return this.True;
						}

						return this.False;
					}

				case Operators.GreaterThanOrEqual:
					{
						if (val >= param)
						{
							return this.True;
						}

						return this.False;
					}

				// If the comparison involves NaN, every operator here gives False.
				case Operators.GreaterThan:
					{
						if (val > param)
						{
							return this.True;
						}

						return this.False;
					}
			}

			// default is false
			return this.False;
		}

		/// <summary>
		/// Converts back an object back to its original source.
		/// </summary>
		/// <param name="value">The value value.</param>
		/// <param name="targetType">The target type.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns>Always returns null.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Nothing is written back to the source, so two-way bindings through this converter
			// get null back.
			return null;
		}
		#endregion
	}
}
