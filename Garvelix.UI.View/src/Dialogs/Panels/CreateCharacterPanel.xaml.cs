/*
 * Code-behind for a panel that offers character styles to choose from and exposes a create
 * command. It supplies a text filter and a double-click handler for the style list.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.View.Controls.Widgets;

namespace Garvelix.UI.View.Dialogs.Panels
{
	public partial class CreateCharacterPanel : UserControl
	{
		public static readonly DependencyProperty CreateCommandProperty = DependencyProperty.Register("CreateCommand", typeof(ICommand), typeof(CreateCharacterPanel), new PropertyMetadata(null));

		public CreateCharacterPanel()
		{
			InitializeComponent();
		}
		
		public ICommand CreateCommand
		{
			get
			{
				return (ICommand)GetValue(CreateCommandProperty);
			}
			set
			{
				SetValue(CreateCommandProperty, value);
			}
		}

		/// <summary>
		/// Objects that are not CharacterStyle are always rejected; an empty or null filter accepts
		/// every style.
		/// </summary>
		private bool ListPanel_Filter(object obj, string filter)
		{
			CharacterStyle style = obj as CharacterStyle;

			if (style != null)
			{
				if (String.IsNullOrEmpty(filter))
				{
					return true;
				}

				// Match the name.
				if (style.Label.ToUpper().Contains(filter))
				{
					return true;
				}
			}

			return false;
		}

		private void ListPanel_ItemDoubleClick(object sender, ItemMouseEventArgs e)
		{
			if (e.Item is CharacterStyle)
			{
				// Double-clicking a style acts like pressing the Create button, so it runs
				// whatever that button is wired to.
				CreateButton.PerformClick();
			}
		}
	}
}
