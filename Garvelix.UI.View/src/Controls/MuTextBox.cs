/*
 * Text box that filters typed and pasted text through the regular expression in AllowedCharacters
 * and carries a Watermark string for its template to show while empty.
 */
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garvelix.UI.View.Controls
{
    public class MuTextBox : TextBox
    {
        public MuTextBox()
        {
            DataObject.AddPastingHandler(this, TextBox_PastingEventHandler);
        }
        /// <summary>
        /// Gets or sets a regex state of allowed characters
        /// </summary>
        public string AllowedCharacters
        {
            get { return (string)GetValue(AllowedCharactersProperty); }
            set { SetValue(AllowedCharactersProperty, value); }
        }
        public static readonly DependencyProperty AllowedCharactersProperty =
            DependencyProperty.Register("AllowedCharacters", typeof(string), typeof(MuTextBox), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets display text when TextBox is empty
        /// </summary>
        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof(string), typeof(MuTextBox), new PropertyMetadata(string.Empty));

        /// <summary>
        /// A new Regex is built on each call from the current AllowedCharacters, so changes take
        /// effect at once. IsMatch succeeds on a match anywhere in the text: pattern "[0-9]"
        /// accepts the pasted text "a1". An invalid pattern throws ArgumentException.
        /// </summary>
        private bool IsAllowedCharacters(string text)
        {
            Regex regex = new Regex(AllowedCharacters);
            return regex.IsMatch(text);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // An empty pattern turns filtering off for typing. Setting Handled stops the rejected
            // text from being inserted.
            if (!string.IsNullOrEmpty(AllowedCharacters) && !IsAllowedCharacters(e.Text))
            {
                e.Handled = true;
            }

            base.OnPreviewTextInput(e);
        }

        private void TextBox_PastingEventHandler(object sender, DataObjectPastingEventArgs e)
        {
            string text = e.DataObject.GetData(typeof(string)) as string;

            // Unlike typing, this check runs even when AllowedCharacters is empty; a null text
            // cancels the paste.
            if (text == null || !IsAllowedCharacters(text))
            {
                // An empty pattern matches every string, so with AllowedCharacters empty only
                // pastes without string data are refused here.
                e.CancelCommand();
                e.Handled = true;
            }
        }
    }
}
