/*
 * Code-behind for the direct sound effects dialog. It only loads its XAML on top of
 * BaseDirectDialog.
 */
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.ViewModel.Commands;

namespace Garvelix.UI.View.Dialogs.Direct
{
	/// <summary>
	/// Interaction logic for DirectSoundEffectsDialog.xaml
	/// </summary>
	public partial class DirectSoundEffectsDialog : BaseDirectDialog
	{
		public DirectSoundEffectsDialog()
		{
			this.InitializeComponent();
		}
	}
}
