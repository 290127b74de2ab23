/*
 * Panel code-behind that exposes a CreateCommand for its host and handles its list. The filter
 * keeps PropItem entries whose upper-cased label contains the filter text, and double-clicking a
 * PropItem is handed to CreateButton.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garvelix.UI.View.Controls.Widgets;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.Library.Extensions;

namespace Garvelix.UI.View.Dialogs.Panels
{
	public partial class CreatePropPanel : UserControl
	{
		public static readonly DependencyProperty CreateCommandProperty =
			DependencyProperty.Register("CreateCommand", typeof(ICommand), typeof(CreatePropPanel),
				new PropertyMetadata(null));

		public CreatePropPanel()
		{
			InitializeComponent();
		}

		public ICommand CreateCommand
		{
			get { return (ICommand)GetValue(CreateCommandProperty); }
			set { SetValue(CreateCommandProperty, value); }
		}

		/// <summary>
		/// A null or empty filter keeps all PropItem entries; objects of any other type never pass.
		/// </summary>
		private bool ListPanel_Filter(object obj, string filter)
		{
			PropItem propItem = obj as PropItem;
			if (propItem != null)
			{
				if (String.IsNullOrEmpty(filter))
				{
					return true;
				}
				if (propItem.Label.ToUpper().Contains(filter))
				{
					return true;
				}
			}
			return false;
		}

		private void ListPanel_ItemDoubleClick(object sender, ItemMouseEventArgs e)
		{
			if (e.Item is PropItem)
			{
				CreateButton.PerformClick();
			}
		}
	}
}
