using Garvelix.UI.View.Helpers;

namespace Garvelix.UI.View.Dialogs.Picker
{
    /// <summary>
    /// Interaction logic for TexturePickerDialog.xaml
    /// </summary>
    public partial class TexturePickerDialog : BaseDialog
    {
        /// <summary>
        /// Texture picker dialog whose content and behaviour are defined in its XAML and in
        /// BaseDialog.
        /// </summary>
        public TexturePickerDialog()
        {
            InitializeComponent();
        }
    }
}
