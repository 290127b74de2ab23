/*
 * Panel code-behind that exposes rename, delete and create commands as dependency properties for
 * its host, plus a list filter and a double-click shortcut. The filter keeps PresetItem and
 * Favourite entries whose label contains the filter text. A double-click on a Favourite is handed
 * to CreateButton.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garvelix.UI.View.Controls.Widgets;
using Garvelix.UI.ViewModel.Presets;
using Garvelix.UI.Library.Extensions;

namespace Garvelix.UI.View.Dialogs.Panels
{
	public partial class CreateFavouritePanel : UserControl
	{
		/// <summary>
		/// Default null; the panel's code-behind only stores these commands and does not call them
		/// itself.
		/// </summary>
		public static readonly DependencyProperty RenameCommandProperty =
			DependencyProperty.Register("RenameCommand", typeof(ICommand), typeof(CreateFavouritePanel),
			new PropertyMetadata(null));

		public static readonly DependencyProperty DeleteCommandProperty =
			DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(CreateFavouritePanel),
				new PropertyMetadata(null));

		public static readonly DependencyProperty CreateCommandProperty =
			DependencyProperty.Register("CreateCommand", typeof(ICommand), typeof(CreateFavouritePanel),
				new PropertyMetadata(null));

		public CreateFavouritePanel()
		{
			InitializeComponent();
		}

		public ICommand RenameCommand
		{
			get { return (ICommand)GetValue(RenameCommandProperty); }
			set { SetValue(RenameCommandProperty, value); }
		}

		public ICommand DeleteCommand
		{
			get { return (ICommand)GetValue(DeleteCommandProperty); }
			set { SetValue(DeleteCommandProperty, value); }
		}

		public ICommand CreateCommand
		{
			get { return (ICommand)GetValue(CreateCommandProperty); }
			set { SetValue(CreateCommandProperty, value); }
		}

		/// <summary>
		/// A null or empty filter keeps every PresetItem and Favourite, and any other object is
		/// dropped. The label is upper-cased but the filter is used as given, so "CHAIR" matches a
		/// label "Chair" while "chair" does not.
		/// </summary>
		private bool ListPanel_Filter(object obj, string filter)
		{
			PresetItem presetItem = obj as PresetItem;
			if (presetItem != null)
			{
				if (String.IsNullOrEmpty(filter))
				{
					return true;
				}
				if (presetItem.Label.ToUpper().Contains(filter))
				{
					return true;
				}
			}

			Favourite favourite = obj as Favourite;
			if (favourite != null)
			{
				if (String.IsNullOrEmpty(filter))
				{
					return true;
				}
				if (favourite.Label.ToUpper().Contains(filter))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Double-clicks on anything other than a Favourite, PresetItem entries included, do
		/// nothing.
		/// </summary>
		private void ListPanel_ItemDoubleClick(object sender, ItemMouseEventArgs e)
		{
			Favourite item = e.Item as Favourite;
			if (item != null)
			{
				CreateButton.PerformClick();
			}
		}
	}
}
