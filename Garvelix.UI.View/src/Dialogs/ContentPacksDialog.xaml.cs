/*
 * Code-behind for a dialog that lists content packs and closes when its close button is clicked;
 * its filter keeps ContentPack items whose uppercased label contains the filter text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.ViewModel.Data;

namespace Garvelix.UI.View.Dialogs
{
	/// <summary>
	/// Interaction logic for ContentPacksDialog.xaml
	/// </summary>
	public partial class ContentPacksDialog : BaseDialog
	{
		public ContentPacksDialog()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Rejects any item that is not a ContentPack; a null or empty filter accepts every pack.
		/// </summary>
		private bool ListPanel_Filter(object obj, string filter)
		{
			ContentPack item = obj as ContentPack;
			if (item != null)
			{
				if(string.IsNullOrEmpty(filter))
				{
					return true;
				}
				
				// Only the label is uppercased, so a lowercase filter such as "ab" never matches a
				// label like "Ab".
				if (item.Label.ToUpper().Contains(filter))
				{
					return true;
				}
			}

			return false;
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
