/*
 * Keeps an int Value in a text box, shown as decimal or hex and optionally zero-padded to the
 * width of Maximum. Coercion clamps Value to [Minimum, Maximum] and keeps Maximum at or above
 * Minimum. Any change of Value, ShowLeadingZeroes or IsHex rewrites Text through
 * UpdateTextFromValue, and typed text comes back through UpdateValueFromText, which parses,
 * assigns Value and reformats. GetStringFormat and GetExpression both take their digit count from
 * Maximum through GetNumDigits.
 */
using System;
using System.Text;
using System.Windows;
using System.Globalization;

namespace Garvelix.UI.View.Controls
{
	/* This class is numeric text box containing an integer type. */
	public class IntegerTextBox : NumericTextBox
	{
		#region Dependency Properties

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(IntegerTextBox),
			 new PropertyMetadata(0, ValueProperty_Changed, ValueProperty_CoerceValue));

		public int Value
		{
			get { return (int)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(IntegerTextBox),
			 new PropertyMetadata(0, MinimumProperty_Changed));

		public int Minimum
		{
			get { return (int)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(IntegerTextBox),
			 new PropertyMetadata(100, MaximumProperty_Changed, MaximumProperty_CoerceValue));

		public int Maximum
		{
			get { return (int)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public static readonly DependencyProperty ShowLeadingZeroesProperty = DependencyProperty.Register("ShowLeadingZeroes", typeof(bool), typeof(IntegerTextBox),
			 new PropertyMetadata(false, ShowLeadingZeroesProperty_Changed));

		public bool ShowLeadingZeroes
		{
			get { return (bool)GetValue(ShowLeadingZeroesProperty); }
			set { SetValue(ShowLeadingZeroesProperty, value); }
		}

		public static readonly DependencyProperty IsHexProperty = DependencyProperty.Register("IsHex", typeof(bool), typeof(IntegerTextBox),
			 new PropertyMetadata(false, IsHexProperty_Changed));

		public bool IsHex
		{
			get { return (bool)GetValue(IsHexProperty); }
			set { SetValue(IsHexProperty, value); }
		}

		#endregion
		
		/// <summary>
		/// Unparsable text, such as an empty box, leaves Value as it was. UpdateTextFromValue is
		/// called directly because WPF raises no change callback when the coerced value equals the
		/// old one; typing 500 with Maximum 100 while Value is already 100 still puts 100 back in
		/// the box.
		/// </summary>
		protected override void UpdateValueFromText()
		{
			int newValue;
			if (IsHex)
			{
				if (int.TryParse(Text, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out newValue))
				{
					Value = newValue;
					UpdateTextFromValue();
				}
			}
			else
			{
				if (int.TryParse(Text, out newValue))
				{
					Value = newValue;
					UpdateTextFromValue();
				}
			}
		}

		protected override void UpdateTextFromValue()
		{
			string newText = Value.ToString(GetStringFormat());
			// The comparison ends a loop: setting Text raises OnTextChanged, which parses back
			// into Value when the box is unfocused.
			if (newText != Text)
			{
				Text = newText;
			}
		}

		/// <summary>
		/// With hex, leading zeroes and Maximum 255 this gives "X2". With decimal, leading zeroes
		/// and Maximum 100 it gives "000", so 7 shows as "007". Plain decimal uses "0", which
		/// prints the number unpadded.
		/// </summary>
		protected override string GetStringFormat()
		{
			StringBuilder sb = new StringBuilder();

			if (IsHex)
			{
				sb.Append('X');
				if (ShowLeadingZeroes)
				{
					sb.Append(GetNumDigits(Maximum, 16));
				}
			}
			else
			{
				if (ShowLeadingZeroes)
				{
					sb.Append('0', GetNumDigits(Maximum, 10));
				}
				else
				{
					sb.Append('0');
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Built on the first call to GetExpression and reused after that.
		/// </summary>
		private System.Text.RegularExpressions.Regex m_Expression;

		/// <summary>
		/// Matches the whole string: an optional minus sign only when Minimum is below zero, then
		/// zero to maxDigits digits. For Minimum -5 and Maximum 100 in decimal this is
		/// ^(\-?)(\d{0,3})$, which lets an empty box or a lone "-" through while typing.
		/// </summary>
		protected override System.Text.RegularExpressions.Regex GetExpression()
		{
			if (m_Expression == null)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append("^");

				if (Minimum < 0)
				{
					sb.Append(@"(\-?)");
				}

				int maxDigits = GetNumDigits(Maximum, IsHex ? 16 : 10);

				sb.Append(@"(");
				sb.Append(IsHex ? "[0-9a-fA-F]" : @"\d");
				sb.Append(@"{0,");
				sb.Append(maxDigits);
				sb.Append(@"})");

				sb.Append("$");

				m_Expression = new System.Text.RegularExpressions.Regex(sb.ToString());
			}

			return m_Expression;
		}

		#region Helpers

		/// <summary>
		/// Counts powers of numberBase up to number. For 100 in base 10, i takes 1, 10 and 100,
		/// giving 3; for 255 in base 16, i takes 1 and 16, giving 2. Because i is a long,
		/// multiplying past int.MaxValue cannot wrap. A negative number also skips the loop and
		/// ends up at 1.
		/// </summary>
		private static int GetNumDigits(int number, int numberBase)
		{
			int value = 0;
			for (long i = 1; i <= number; i *= numberBase)
			{
				value++;
			}
			// If the number is 0, it would return 0 digits, therefore clamp it to 1
			return Math.Max(value, 1);
		}

		#endregion

		#region Event Handlers

		private static void ValueProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var numericTextBox = (IntegerTextBox)obj;

			// Update the text from this new Value
			numericTextBox.UpdateTextFromValue();
		}

		/// <summary>
		/// With Minimum 0 and Maximum 100, 150 becomes 100 and -3 becomes 0.
		/// </summary>
		private static object ValueProperty_CoerceValue(DependencyObject obj, object value)
		{
			var numericTextBox = (IntegerTextBox)obj;
			var min = numericTextBox.Minimum;
			var max = numericTextBox.Maximum;
			var number = (int)value;

			if (number < min)
			{
				return min;
			}
			else if (number > max)
			{
				return max;
			}

			return value;
		}

		/// <summary>
		/// Maximum is coerced first so that the Value clamp sees the raised Maximum. For example,
		/// setting Minimum to 50 while Maximum is 20 lifts Maximum to 50, and Value to 50.
		/// </summary>
		private static void MinimumProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var numericTextBox = (IntegerTextBox)obj;

			// Coerce the maximum because it may now be lower
			numericTextBox.CoerceValue(MaximumProperty);

			// Coerce the value because it may now be lower
			numericTextBox.CoerceValue(ValueProperty);
		}

		private static void MaximumProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var numericTextBox = (IntegerTextBox)obj;

			// Coerce the value because it may need to increase
			numericTextBox.CoerceValue(ValueProperty);
		}

		/// <summary>
		/// Only the lower bound is enforced here.
		/// </summary>
		private static object MaximumProperty_CoerceValue(DependencyObject obj, object value)
		{
			var numericTextBox = (IntegerTextBox)obj;
			var min = numericTextBox.Minimum;
			var number = (int)value;

			if (number < min)
			{
				return min;
			}

			return value;
		}

		private static void ShowLeadingZeroesProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var numericTextBox = (IntegerTextBox)obj;

			// Update the text from this new Value
			numericTextBox.UpdateTextFromValue();
		}
		
		private static void IsHexProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var numericTextBox = (IntegerTextBox)obj;

			// Update the text to reflect the new hex format
			numericTextBox.UpdateTextFromValue();
		}

		#endregion
	}
}
