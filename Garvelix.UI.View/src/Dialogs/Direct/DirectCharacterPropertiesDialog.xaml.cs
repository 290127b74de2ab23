/*
 * Code-behind that only builds the dialog's markup-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace Garvelix.UI.View.Dialogs.Direct
{
    public partial class DirectCharacterPropertiesDialog : BaseDirectDialog
	{
        public DirectCharacterPropertiesDialog()
        {
            this.InitializeComponent();
        }
	}
}
