/*
 * Code-behind for a colour picker panel. Once the hex box holds six or more characters after a key
 * event, focus moves to Dropper and back, and the caret is placed after the sixth character.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Garvelix.UI.View.Dialogs.Panels
{
    /// <summary>
    /// Interaction logic for ColourPickerPanel.xaml
    /// </summary>
    public partial class ColourPickerPanel : UserControl
    {
        public ColourPickerPanel()
        {
            InitializeComponent();
        }

        private void OnHexChanged(object sender, KeyEventArgs keyEventArgs)
        {
            if(HexBox.Text.Length >= 6)
            {
                Dropper.Focus();
                HexBox.Focus();
                HexBox.CaretIndex = 6;
            }
        }
    }
}
