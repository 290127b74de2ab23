/*
 * Base for text boxes that hold a number. Each typed character and each paste is applied to a copy
 * of Text and matched against the subclass's GetExpression regex, and it is rejected on a
 * mismatch. Text is turned into the value on Enter, on Commit, on focus loss, and on any text
 * change while the box is unfocused. Focus loss also reformats the text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace Garvelix.UI.View.Controls
{
	/* This class is a base class for all numeric text boxes. */
	public abstract class NumericTextBox : TextBox
	{
		public NumericTextBox()
		{
			DataObject.AddPastingHandler(this, TextBox_PastingHandler);

			// This runs the subclass override before the subclass constructor body, so the
			// override can only rely on dependency property defaults.
			UpdateTextFromValue();
		}

		/// <summary>
		/// Lets outside code push the typed text into the value without moving focus.
		/// </summary>
		public void Commit()
		{
			UpdateValueFromText();
		}

		#region Events

		private void TextBox_PastingHandler(object sender, DataObjectPastingEventArgs e)
		{
			string data = e.DataObject.GetData(typeof(string)) as string;
			string text = GetInputPreview(data);
			if (ValidateText(text) == false)
			{
				e.CancelCommand();
				e.Handled = true;
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Setting Handled stops the TextBox from inserting the rejected characters.
		/// </summary>
		protected override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			string text = GetInputPreview(e.Text);
			if (ValidateText(text) == false)
			{
				e.Handled = true;
			}

			base.OnPreviewTextInput(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Return)
			{
				UpdateValueFromText();
				e.Handled = true;
			}

			if (e.Key == Key.Space)
			{
				e.Handled = true;
			}

			base.OnPreviewKeyDown(e);
		}

		/// <summary>
		/// While the box has focus, typed text is not parsed, so in-between states such as "-"
		/// leave the value alone.
		/// </summary>
		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			if (IsKeyboardFocused == false)
			{
				UpdateValueFromText();
			}

			base.OnTextChanged(e);
		}

		/// <summary>
		/// Parsing and then reformatting on blur replaces partial or unparsable text with the
		/// formatted current value.
		/// </summary>
		protected override void OnIsKeyboardFocusedChanged(DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue == false)
			{
				UpdateValueFromText();
				UpdateTextFromValue();
			}
			else
			{
				SelectAll();
			}
			base.OnIsKeyboardFocusedChanged(e);
		}

		#endregion

		#region Abstracts

		// Update the value from the contents of the textbox
		protected abstract void UpdateValueFromText();

		// Update the contents of the textbox from the value
		protected abstract void UpdateTextFromValue();

		// Get the format descriptor for the numeric formatter
		protected abstract string GetStringFormat();

		// Get the regex expression for validation
		protected abstract Regex GetExpression();

		#endregion

		#region Helpers

		/// <summary>
		/// Builds the text as it would read once the input replaces the selection at the caret.
		/// </summary>
		private string GetInputPreview(string input)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(Text);
			sb.Remove(CaretIndex, SelectionLength);
			sb.Insert(CaretIndex, input);
			return sb.ToString();
		}

		private bool ValidateText(string text)
		{
			GetExpression();

			return GetExpression().IsMatch(text);
		}

		#endregion
	}
}
