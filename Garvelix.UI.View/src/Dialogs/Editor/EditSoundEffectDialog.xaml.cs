using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Dialogs.Editor
{
	/// <summary>
	/// Interaction logic for EditSoundEffectDialog.xaml
	/// </summary>
	public partial class EditSoundEffectDialog : BaseEditorDialog
	{
		/// <summary>
		/// Builds the XAML-defined editor layout before the dialog is used.
		/// </summary>
		public EditSoundEffectDialog()
		{
			this.InitializeComponent();
		}
	}
}
