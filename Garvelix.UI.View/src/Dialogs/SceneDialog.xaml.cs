/*
 * Code-behind for the scene dialog. It loads its XAML and supplies a filter predicate that matches
 * actors by label.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.Library;
using Garvelix.UI.View;
using Garvelix.UI.View.Controls.Widgets;
using Garvelix.Services.File;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.Services.Api;

namespace Garvelix.UI.View.Dialogs
{
	/// <summary>
	/// Interaction logic for SceneDialog.xaml
	/// </summary>
	public partial class SceneDialog : BaseDialog
	{
		public SceneDialog()
		{
			this.InitializeComponent();
		}

		private bool ListPanel_Filter(object obj, string filter)
		{
			var actor = obj as Actor;
			if (actor != null)
			{
				if (string.IsNullOrEmpty(filter)) return true;
				// Only the label is upper-cased, so the filter must already be upper-case to
				// match. Items that are not an Actor never match, even with an empty filter.
				if (actor.Label.ToUpper().Contains(filter)) return true;
			}
			return false;
		}
	}
}
