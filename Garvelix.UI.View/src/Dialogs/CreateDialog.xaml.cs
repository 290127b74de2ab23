/*
 * Code-behind for the creation dialog that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.ViewModel;

namespace Garvelix.UI.View.Dialogs
{
	public partial class CreateDialog : BaseDialog
	{
		public CreateDialog()
		{
			InitializeComponent();
		}
	}
}
