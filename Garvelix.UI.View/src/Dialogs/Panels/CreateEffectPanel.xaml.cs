/*
 * Panel listing effects to create. Its list filter keeps EffectItem entries whose upper-cased
 * label contains the filter text, and double-clicking an EffectItem triggers the Create button.
 * The command behind creation is supplied through the CreateCommand dependency property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Garvelix.UI.Library;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.View.Controls;
using Garvelix.UI.View.Controls.Widgets;
using Garvelix.UI.View.Dialogs;
using Garvelix.UI.View.Helpers;
using Garvelix.UI.ViewModel.Data;

namespace Garvelix.UI.View.Dialogs.Panels
{
	/// <summary>
	/// Interaction logic for CreateEffectPanel.xaml
	/// </summary>
	public partial class CreateEffectPanel : UserControl
	{
		public CreateEffectPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets the CreateCommand
		/// </summary>
		public ICommand CreateCommand
		{
			get { return (ICommand)GetValue(CreateCommandProperty); }
			set { SetValue(CreateCommandProperty, value); }
		}
		public static readonly DependencyProperty CreateCommandProperty =
			DependencyProperty.Register("CreateCommand", typeof(ICommand), typeof(CreateEffectPanel), new PropertyMetadata(null));
		
		/// <summary>
		/// Objects other than EffectItem are never shown. The filter is compared as given against
		/// the upper-cased label, so it must already be upper case: "FIRE" matches the label
		/// "Fireball", but "fire" does not.
		/// </summary>
		bool ListPanel_Filter(object obj, string filter)
		{
			EffectItem item = obj as EffectItem;
		
			if (item != null)
			{
				if (string.IsNullOrEmpty(filter))
				{
					return true;
				}
		
				if (item.Label.ToUpper().Contains(filter))
				{
					return true;
				}
			}
		
			return false;
		}

		void ListPanel_ItemDoubleClick(object sender, ItemMouseEventArgs e)
		{
			// Double-clicks on other item types do nothing.
			if (e.Item is EffectItem)
			{
				CreateButton.PerformClick();
			}
		}
	}
}
