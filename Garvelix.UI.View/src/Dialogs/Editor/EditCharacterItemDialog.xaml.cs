/*
 * Code-behind for an editor dialog based on BaseEditorDialog. Its constructor only loads the
 * XAML-defined content.
 */
using Garvelix.UI.View.Helpers;

namespace Garvelix.UI.View.Dialogs.Editor
{
    /// <summary>
    /// Interaction logic for EditCharacterItemDialog.xaml
    /// </summary>
    public partial class EditCharacterItemDialog : BaseEditorDialog
    {
        public EditCharacterItemDialog()
        {
            InitializeComponent();
        }
    }
}
