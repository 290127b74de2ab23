namespace Garvelix.UI.View.Controls.Widgets
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	/// <summary>
	/// A <see cref="UserControl"/> that provides a way to edit single line of text, and also browse
	/// for the file to edit.
	/// </summary>
	public partial class FileNameControl : UserControl
	{
		#region Dependency Properties

		/// <summary>
		/// Provides information for the <see cref="FileNameProperty"/> <see cref="DependencyProperty"/>.
		/// </summary>
		public static readonly DependencyProperty FileNameProperty =
			DependencyProperty.Register("FileName", typeof(string), typeof(FileNameControl));

		/// <summary>
		/// Provides information for the <see cref="BrowseCommandProperty"/> <see cref="DependencyProperty"/>.
		/// </summary>
		public static readonly DependencyProperty BrowseCommandProperty =
			DependencyProperty.Register(
				"BrowseCommand",
				typeof(ICommand),
				typeof(FileNameControl));
		#endregion

		#region Constructors
		/// <summary>
		/// Initialises a new instance of the 
		/// <see cref="FileNameControl"/> class.
		/// </summary>
		public FileNameControl()
		{
			// Loads the XAML layout; the named parts it declares are null until this has run.
			this.InitializeComponent();
		}
		#endregion
		#region Properties

		/// <summary>
		/// Gets or sets the name of the file that is displayed and/or edited by the control.
		/// </summary>
		public string FileName
		{
			get
			{
				// Stored as a dependency property so XAML bindings can read and write it, and it
				// stays null until it is set.
				return (string)this.GetValue(FileNameProperty);
			}

			set
			{
				this.SetValue(FileNameProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="ICommand"/> that is used to browse for the file that is expected.
		/// </summary>
		public ICommand BrowseCommand
		{
			get
			{
				// Null is allowed, and while it is unset the browse action has no command to run.
				return (ICommand)this.GetValue(BrowseCommandProperty);
			}

			set
			{
				this.SetValue(BrowseCommandProperty, value);
			}
		}
		#endregion
	}
}
