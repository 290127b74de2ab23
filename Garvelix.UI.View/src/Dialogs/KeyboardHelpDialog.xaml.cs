/*
 * Code-behind for a tabbed keyboard help dialog whose previous and next buttons step through the
 * tabs, wrapping at both ends.
 */
using Garvelix.UI.View.Controls;

namespace Garvelix.UI.View.Dialogs
{
    /// <summary>
    /// Interaction logic for KeyboardHelpDialog.xaml
    /// </summary>
    public partial class KeyboardHelpDialog : BaseDialog
    {
        public KeyboardHelpDialog()
        {
            InitializeComponent();
        }

		private void PrevButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Adding Count before subtracting keeps the operand non-negative: with 4 tabs at index
			// 0, (0 + 4 - 1) % 4 = 3, the last tab.
			TabPages.SelectedIndex = (TabPages.SelectedIndex + TabPages.Items.Count - 1) % TabPages.Items.Count;
		}
		
		private void NextButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			TabPages.SelectedIndex = (TabPages.SelectedIndex + 1) % TabPages.Items.Count;
		}
    }
}
