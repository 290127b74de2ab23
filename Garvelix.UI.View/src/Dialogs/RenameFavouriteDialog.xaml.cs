/*
 * Dialog code-behind that only loads its XAML and adds no behaviour beyond BaseDialog.
 */
using System.Windows.Controls;
using System.Windows;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.Presets;

namespace Garvelix.UI.View.Dialogs
{
	public partial class RenameFavouriteDialog : BaseDialog
	{
		public RenameFavouriteDialog()
		{
			InitializeComponent();
		}
	}
}
