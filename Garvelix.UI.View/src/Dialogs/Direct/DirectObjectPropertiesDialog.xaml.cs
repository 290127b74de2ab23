/*
 * Code-behind for the direct object properties dialog. It adds nothing beyond loading its XAML on
 * top of BaseDirectDialog.
 */
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.Library;
using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Commands;

namespace Garvelix.UI.View.Dialogs.Direct
{
	/// <summary>
	/// Interaction logic for DirectObjectPropertiesDialog.xaml
	/// </summary>
	public partial class DirectObjectPropertiesDialog : BaseDirectDialog
	{
		public DirectObjectPropertiesDialog()
		{
			this.InitializeComponent();
		}
	}
}
