/*
 * Code-behind for the audio editor dialog. It only loads its XAML on top of BaseEditorDialog.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.View.Dialogs.Panels;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.Media;

namespace Garvelix.UI.View.Dialogs.Editor
{
    /// <summary>
    /// Interaction logic for EditAudioDialog.xaml
    /// </summary>
    public partial class EditAudioDialog : BaseEditorDialog
    {
        public EditAudioDialog()
		{
			this.InitializeComponent();
		}
	}
}
