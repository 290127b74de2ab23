using System.Windows.Controls;
using Garvelix.UI.View.Controls.Widgets;
using Garvelix.UI.ViewModel.Data;

namespace Garvelix.UI.View.Dialogs.Editor
{
    public partial class EditCharacterDialog : BaseEditorDialog
    {
        public EditCharacterDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// An empty filter shows every database item, and other objects are always hidden. Contains
        /// is ordinal against the upper-cased label; the list panel hands the filter in upper case.
        /// </summary>
        private bool AppearanceListPanel_Filter(object obj, string filter)
        {
            var item = obj as BaseDatabaseItem;

            if (item != null)
            {
                if (string.IsNullOrEmpty(filter) == true) return true;
                else if (item.Label.ToUpper().Contains(filter) == true) return true;
            }

            return false;
        }
    }
}
