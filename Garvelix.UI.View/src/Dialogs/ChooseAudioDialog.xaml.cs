/*
 * Code-behind for the audio chooser dialog. It loads its XAML and supplies a filter predicate that
 * matches database items by label.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.Library;
using Garvelix.UI.View;
using Garvelix.UI.View.Controls.Widgets;
using Garvelix.Services.File;
using Garvelix.Services.Api;
using Garvelix.UI.View.Dialogs.Panels;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.Data;

namespace Garvelix.UI.View.Dialogs
{
	/// <summary>
	/// Interaction logic for ChooseAudioDialog.xaml
	/// </summary>
	public partial class ChooseAudioDialog : BaseDialog
	{
		public ChooseAudioDialog()
		{
			this.InitializeComponent();
		}

		private bool ListPanel_Filter(object obj, string filter)
		{
			var dbItem = obj as BaseDatabaseItem;
			if (dbItem != null)
			{
				if (string.IsNullOrEmpty(filter)) return true;
				// The label is upper-cased but the filter is not, so a lower-case filter never
				// matches. Objects that are not BaseDatabaseItem never match, even with an empty
				// filter.
				if (dbItem.Label.ToUpper().Contains(filter)) return true;
			}
			return false;
		}
	}
}
