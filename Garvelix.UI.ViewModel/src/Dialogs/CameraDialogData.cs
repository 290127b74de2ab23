using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.View;
using System;

namespace Garvelix.UI.ViewModel.Dialogs
{
    /// <summary>
    /// Data representing the camera dialog
    /// </summary>
    public class CameraDialogData : BaseDialogData
    {
        #region Members

        private Library.NotifyMember<Camera> m_Camera;

        #endregion Members
        #region Properties

        /// <summary>
        /// Get or set the camera shown by the dialog
        /// </summary>
        public Camera Camera {
            get { return m_Camera.Value; }
            set { m_Camera.Value = value; }
        }

        #endregion Properties
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public CameraDialogData() {
            m_Camera = new Library.NotifyMember<Camera>( this, "Camera", null );
            m_Camera.Changed += Camera_Changed;
        }

        #endregion Constructors
        #region Methods

        private void Camera_Changed( object sender, Library.ChangedEventArgs<Camera> e ) {
            // Moves the Deleted subscription to the new camera, so deleting a camera that is no
            // longer shown does not close this dialog.
            if ( e.OldValue != null ) { e.OldValue.Deleted -= Camera_Deleted; }
            if ( e.Value != null ) { e.Value.Deleted += Camera_Deleted; }

        }

        private void Camera_Deleted( object sender, EventArgs e ) {
            // The dialog closes when the camera it shows is deleted.
            CloseDialog();
        }

        /// <summary>
        /// Request that a view should be created for this data
        /// </summary>
        /// <returns>The dialog for this data</returns>
        protected override IDialog CreateDialog() {
            return GetVM().Dialogs.CreateCameraDialog( this );
        }

        #endregion Methods
    }
}
