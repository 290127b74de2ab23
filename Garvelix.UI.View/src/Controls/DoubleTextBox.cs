/*
 * Text box for editing a double, kept in two-way sync with a Value dependency property. Parsed
 * text is written into Value, and each change of Value, Precision or ShowLeadingZeroes reformats
 * Text with a custom numeric format built from Precision and Maximum. Value is coerced into
 * [Minimum, Maximum], and Maximum is coerced to be no less than Minimum, so changing a bound
 * re-coerces what depends on it. A regular expression built from the same settings is cached and
 * handed out through GetExpression. A reentrancy flag keeps the parse and format directions from
 * triggering each other.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace Garvelix.UI.View.Controls
{
	public class DoubleTextBox : NumericTextBox
	{
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
			"Value", typeof(double), typeof(NumericTextBox),
			new PropertyMetadata(0.0, ValueProperty_Changed, ValueProperty_CoerceValue));

		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
			"Minimum", typeof(double), typeof(NumericTextBox),
			new PropertyMetadata(-100.0, MinimumProperty_Changed));

		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
			"Maximum", typeof(double), typeof(NumericTextBox),
			new PropertyMetadata(100.0, MaximumProperty_Changed, MaximumProperty_CoerceValue));

		public static readonly DependencyProperty ShowLeadingZeroesProperty = DependencyProperty.Register(
			"ShowLeadingZeroes", typeof(bool), typeof(NumericTextBox),
			new PropertyMetadata(false, ShowLeadingZeroesProperty_Changed));

		public static readonly DependencyProperty PrecisionProperty = DependencyProperty.Register(
			"Precision", typeof(int), typeof(NumericTextBox),
			new PropertyMetadata(1, PrecisionProperty_Changed));

		/// <summary>
		/// Set while one sync direction runs, so the Value change callback it causes cannot run the
		/// other direction back into it.
		/// </summary>
		private bool m_IsUpdating = false;
		/// <summary>
		/// Built on first use by GetExpression and set back to null when Precision changes, so the
		/// next call rebuilds it.
		/// </summary>
		private Regex m_Expression = null;

		public DoubleTextBox() : base()
		{

		}

		public double Value
		{
			get { return (double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}
		public double Minimum
		{
			get { return (double)GetValue(MinimumProperty); } 
			set { SetValue(MinimumProperty, value); }
		}
		public double Maximum
		{
			get { return (double)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}
		public bool ShowLeadingZeroes
		{
			get { return (bool)GetValue(ShowLeadingZeroesProperty); }
			set { SetValue(ShowLeadingZeroesProperty, value); }
		}
		public int Precision
		{
			get { return (int)GetValue(PrecisionProperty); }
			set { SetValue(PrecisionProperty, value); }
		}

		protected override void UpdateValueFromText()
		{
			if (!m_IsUpdating)
			{
				m_IsUpdating = true;

				double value;
				// If parsing fails, Value and Text are both left as they are.
				if (Double.TryParse(this.Text, out value))
				{
					this.Value = value;
					// Clearing the flag first lets the text be rewritten in its formatted,
					// possibly clamped form: with Maximum 100 and Precision 1, typing 150 stores
					// 100, and the text becomes "100.0".
					m_IsUpdating = false;
					this.UpdateTextFromValue();
				}

				m_IsUpdating = false;
			}
		}
		protected override void UpdateTextFromValue()
		{
			if (!m_IsUpdating)
			{
				m_IsUpdating = true;

				string text = this.Value.ToString(this.GetStringFormat());
				// Assigning only a differing string avoids a redundant Text change.
				if (text != this.Text)
				{
					this.Text = text;
				}

				m_IsUpdating = false;
			}
		}
		protected override string GetStringFormat()
		{
			StringBuilder format = new StringBuilder();

			// Leading zeroes pad the integer part to the digit count of the truncated Maximum:
			// Maximum 100 and Precision 2 give "000.00", so 5 shows as "005.00".
			if (this.ShowLeadingZeroes)
				format.Append('0', GetNumDigits((int)this.Maximum, 10));
			else
				format.Append('0');

			if (this.Precision > 0)
			{
				format.Append('.');
				format.Append('0', this.Precision);
			}

			return format.ToString();
		}
		protected override Regex GetExpression()
		{
			if (m_Expression == null)
			{
				StringBuilder expr = new StringBuilder();

				expr.Append("^");

				// A negative Minimum permits an optional leading minus sign.
				if (this.Minimum < 0.0)
				{
					expr.Append("(\\-?)");
				}
				// Rounding to Precision first counts the digits the formatted maximum shows: 99.96
				// at Precision 1 rounds to 100, giving 3 digits instead of 2. With Maximum 100,
				// Precision 1 and a negative Minimum the pattern is ^(\-?)(\d{0,3})(\.\d{0,1})?$;
				// every part may be empty, so partial entries such as "-" or "12." match.
				int numDigits = GetNumDigits((int)Math.Round(this.Maximum, this.Precision), 10);

				expr.Append("(\\d{0,");
				expr.Append(numDigits);
				expr.Append("})");

				if (this.Precision > 0)
				{
					expr.Append("(\\.");

					expr.Append("\\d{0,");
					expr.Append(this.Precision);
					expr.Append("})?");
				}

				expr.Append("$");


				m_Expression = new Regex(expr.ToString());
			}

			return m_Expression;
		}

		private static int GetNumDigits(int number, int numberBase)
		{
			int result = 0;
			// Counts the powers of the base not above number: for 100 the loop passes at 1, 10 and
			// 100, giving 3. The counter is a long, so multiplying past int.MaxValue cannot wrap,
			// and zero or negative numbers give 1.
			for (long i = 1; i <= number; i *= numberBase)
			{
				result++;
			}
			return (result <= 0 ? 1 : result);
		}

		// ValueProperty

		private static void ValueProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			DoubleTextBox textBox = (DoubleTextBox)obj;
			textBox.UpdateTextFromValue();
		}

		private static object ValueProperty_CoerceValue(DependencyObject obj, object value)
		{
			DoubleTextBox textBox = (DoubleTextBox)obj;

			double minimum = textBox.Minimum;
			double maximum = textBox.Maximum;

			double newValue = (double)value;

			if (newValue < minimum)
				return minimum;
			else if (newValue > maximum)
				return maximum;

			return value;
		}

		// MinimumProperty
		private static void MinimumProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			DoubleTextBox textBox = (DoubleTextBox)obj;
			// Maximum is re-coerced before Value because Value's coercion reads Maximum; raising
			// Minimum above Maximum lifts Maximum to it before Value is clamped.
			textBox.CoerceValue(DoubleTextBox.MaximumProperty);
			textBox.CoerceValue(DoubleTextBox.ValueProperty);
		}

		// MaximumProperty
		private static void MaximumProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			DoubleTextBox textBox = (DoubleTextBox)obj;
			textBox.CoerceValue(DoubleTextBox.ValueProperty);
		}

		private static object MaximumProperty_CoerceValue(DependencyObject obj, object value)
		{
			DoubleTextBox textBox = (DoubleTextBox)obj;

			double minimum = textBox.Minimum;
			double maximum = (double)value;

			// A Maximum below Minimum becomes Minimum, leaving a range where Value can only equal
			// Minimum.
			if (maximum < minimum)
				return minimum;

			return value;
		}

		// PrecisionProperty
		private static void PrecisionProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			DoubleTextBox textBox = (DoubleTextBox)obj;
			// Dropping the cached pattern makes the next GetExpression call build one with the new
			// decimal count.
			textBox.m_Expression = null;
			textBox.UpdateTextFromValue();
		}

		// ShowLeadingZeroesProperty
		static void ShowLeadingZeroesProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			DoubleTextBox textBox = (DoubleTextBox)obj;
			textBox.UpdateTextFromValue();
		}
	}
}
