namespace Garvelix.UI.View.Dialogs.Panels
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using Garvelix.UI.Library.Extensions;
	using Garvelix.UI.View.Controls.Widgets;
	using Garvelix.UI.ViewModel.Data;

	/// <summary>
	/// Interaction logic for CreateBackdropPanel.xaml.
	/// </summary>
	public partial class CreateBackdropPanel : UserControl
	{
		#region Dependency Properties

		/// <summary>
		/// Provides information for the <see cref="CreateCommandProperty"/> <see cref="DependencyProperty"/>.
		/// </summary>
		public static readonly DependencyProperty CreateCommandProperty =
			DependencyProperty.Register(
				"CreateCommand",
				typeof(ICommand),
				typeof(CreateBackdropPanel),
				new PropertyMetadata(null));

		#endregion

		#region Constructors
		/// <summary>
		/// Initialises a new instance of the <see cref="CreateBackdropPanel"/> class.
		/// </summary>
		public CreateBackdropPanel()
		{
			// Builds the named parts, such as CreateButton, which the double-click handler relies
			// on.
			this.InitializeComponent();
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the create commmand.
		/// </summary>
		public ICommand CreateCommand
		{
			get
			{
				return (ICommand)this.GetValue(CreateCommandProperty);
			}

			set
			{
				this.SetValue(CreateCommandProperty, value);
			}
		}
		#endregion

		#region Implementation
		/// <summary>
		/// Handles the Filter event of the ListPanel control.
		/// </summary>
		/// <param name="obj">The item to filter.</param>
		/// <param name="filter">The filter.</param>
		/// <returns>True if the item passes the filter.</returns>
		private bool ListPanel_Filter(object obj, string filter)
		{
			// Items that are not a BackdropItem never pass the filter, even when the filter is
			// empty.
			var item = obj as BackdropItem;
			if (item != null)
			{
				// no filter = all
				if (string.IsNullOrEmpty(filter))
				{
					return true;
				}

				// The label is upper-cased here and the list panel hands the filter in upper case,
				// so the match ignores case. For example, the search "sky" matches the label
				// "Night sky".
				if (item.Label.ToUpper().Contains(filter))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Handles the ItemDoubleClick event of the ListPanel control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Garvelix.UI.View.Controls.Widgets.ItemMouseEventArgs"/> instance containing the event data.</param>
		private void ListPanel_ItemDoubleClick(object sender, ItemMouseEventArgs e)
		{
			if (e.Item is BackdropItem)
			{
				// A double-click goes through the create button, so it runs whatever that button
				// is wired to rather than a separate path.
				this.CreateButton.PerformClick();
			}
		}
		#endregion
	}
}
