/*
 * Extends MuTextBox with a clear button found in the control template under the part name
 * PART_ClearButton; clicking it empties the Text of the owning search box.
 */
using System.Windows;
using System.Windows.Controls;

using Garvelix.UI.View.Helpers;

namespace Garvelix.UI.View.Controls
{
    /// <summary>
    /// Derivation of "MuTextbox" element for search purposes
    /// </summary>
    public class MuSearchTextbox : MuTextBox
    {
        Button m_ClearButton;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // OnApplyTemplate can run again when the template changes, so the handler is detached
            // from the previous button before the new lookup; if the template has no such part,
            // nothing clears the text.
            if (m_ClearButton != null)
            {
                m_ClearButton.Click -= new RoutedEventHandler(ClearButton_Click);
            }

            m_ClearButton = Template.FindName("PART_ClearButton", this) as Button;

            if (m_ClearButton != null)
            {
                m_ClearButton.Click += new RoutedEventHandler(ClearButton_Click);
            }
        }

        /// <summary>
        /// Static handler with no instance, so the box to clear is located from the clicked button.
        /// </summary>
        static void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            MuSearchTextbox owner = UIHelper.FindVisualParent<MuSearchTextbox>(sender as UIElement);

            if (owner != null)
            {
                owner.Text = string.Empty;
            }
        }
    }
}
