namespace Garvelix.UI.View.Dialogs
{
	using System.Windows;
	using System.Windows.Input;

	using Garvelix.UI.ViewModel.Actors;
	using Garvelix.UI.ViewModel.Dialogs;

	/// <summary>
	/// The camera dialog controls.
	/// </summary>
	public partial class CameraDialog
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="CameraDialog" /> class.
        /// </summary>
        public CameraDialog()
        {
            this.InitializeComponent();
        }

		/// <summary>
		/// The camera data is the DataContext itself, so setting this property rebinds the whole
		/// dialog. The getter casts, so a DataContext of another type throws.
		/// </summary>
		public CameraDialogData Camera
		{
			get
			{
                return (CameraDialogData)this.DataContext;
			}
			set
			{
				this.DataContext = value;
			}
		}

        /// <summary>
        /// Bring up the edit dialog for this camera.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void Viewport_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Needs Camera to have been set first. A null DataContext makes this throw.
            this.Camera.Camera.ShowEditDialog();
        }
    }
}
