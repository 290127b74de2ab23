using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;
using System.Collections.ObjectModel;
using System;
using System.Windows.Input;

namespace Garvelix.UI.ViewModel.Dialogs
{
    /// <summary>
    /// Data representing the all cameras dialog
    /// </summary>
    public class AllCamerasDialogData : BaseDialogData
    {
        #region Members

        /// <summary>
        /// The dialog is visible while either flag is true. IsUserShown follows the user's choice,
        /// and IsForcedShown follows camera cuts mode.
        /// </summary>
        private Library.NotifyMember<bool> m_IsUserShown;
        private Library.NotifyMember<bool> m_IsForcedShown;

        #endregion Members
        #region Properties

        /// <summary>
        /// If true this dialog is shown
        /// </summary>
        public bool IsUserShown {
            get { return m_IsUserShown.Value; }
            set { m_IsUserShown.Value = value; }
        }

        /// <summary>
        /// If true this dialog is forced on
        /// </summary>
        public bool IsForcedShown {
            get { return m_IsForcedShown.Value; }
            set { m_IsForcedShown.Value = value; }
        }

        /// <summary>
        /// Get the cameras
        /// </summary>
        public ObservableCollection<Camera> Cameras { get { return GetVM().Actors.Cameras; } }

        /// <summary>
        /// Get the active camera
        /// </summary>
        public Camera ActiveCamera { get { return GetVM().Actors.ActiveCamera; } }

        /// <summary>
        /// Get the chosen actor if it is a camera
        /// </summary>
        public Camera ChosenCamera { get { return GetVM().Actors.ChosenActor as Camera; } }

        /// <summary>
        /// If true the camera cuts mode is active
        /// </summary>
        public bool IsForcedActive { get { return GetVM().Mode.Mode == UIModes.DirectCameraCuts; } }

        /// <summary>
        /// Get the camera click command
        /// </summary>
        public ICommand CameraClickCommand { get; private set; }

        /// <summary>
        /// Get the camera double click command
        /// </summary>
        public ICommand CameraDoubleClickCommand { get; private set; }

        /// <summary>
        /// Get the Create Camera command
        /// </summary>
        public ICommand CreateCameraCommand { get { return GlobalCommands.CreateCamera; } }

        #endregion Properties
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public AllCamerasDialogData() {
            m_IsUserShown = new Library.NotifyMember<bool>( this, () => IsUserShown, false );
            m_IsForcedShown = new Library.NotifyMember<bool>( this, () => IsForcedShown, false );
            m_IsUserShown.Changed += IsUserShown_Changed;
            m_IsForcedShown.Changed += IsForcedShown_Changed;
            CameraClickCommand = new DelegateCommand<Camera>( ChooseCamera );
            CameraDoubleClickCommand = new DelegateCommand<Camera>( ShowCameraWindow );
        }

        #endregion Constructors
        #region Methods

        private void IsUserShown_Changed( object sender, Library.ChangedEventArgs<bool> e ) {
            // Both flags are checked, so turning the user flag off does not hide a dialog that is
            // forced on.
            if ( IsUserShown || IsForcedShown ) { ShowDialog( true ); } else { HideDialog(); }
        }

        private void IsForcedShown_Changed( object sender, Library.ChangedEventArgs<bool> e ) {
            IDialog dialog = Dialog;
            // A forced dialog cannot be closed by the user. If no view exists yet, this is
            // skipped.
            if ( dialog != null ) { dialog.IsClosable = !IsForcedShown; }
            if ( IsUserShown || IsForcedShown ) { ShowDialog( true ); } else { HideDialog(); }
        }

        private void ChooseCamera( Camera camera ) {
            if ( camera != null ) {
                camera.Choose();
            }
        }

        private void ShowCameraWindow( Camera camera ) {
            if ( camera != null ) {
                camera.ShowWindow();
            }
        }

        private void Actors_ActiveCameraChanged( object sender, EventArgs e ) {
            NotifyChanged( () => ActiveCamera );
        }

        private void Actors_ChosenActorChanged( object sender, EventArgs e ) {
            NotifyChanged( () => ChosenCamera );
        }

        /// <summary>
        /// Called when the UI mode changes
        /// </summary>
        /// <param name="oldMode">The old mode</param>
        /// <param name="newMode">The new mode</param>
        /// <param name="mode">The UI companion object that caused the mode change</param>
        protected override void OnUIModeChanged( UIModes oldMode, UIModes newMode, UIMode mode ) {
            base.OnUIModeChanged( oldMode, newMode, mode );
            // Cuts mode forces the list open. Leaving cuts mode only hides it when the user has
            // not also opened it.
            IsForcedShown = newMode == UIModes.DirectCameraCuts;
            NotifyChanged( () => IsForcedActive );
        }

        /// <summary>
        /// Whether externally added properties should be restored after loading is complete
        /// </summary>
        protected override bool RestoreAfterLoading { get { return true; } }

        /// <summary>
        /// Request that a view should be created for this data
        /// </summary>
        /// <returns>The dialog for this data</returns>
        protected override IDialog CreateDialog() {
            return GetVM().Dialogs.CreateAllCamerasDialog( this );
        }

        /// <summary>
        /// Invoked after a view has been created
        /// </summary>
        protected override void OnDialogCreated() {
            base.OnDialogCreated();
            GetVM().Actors.ActiveCameraChanged += Actors_ActiveCameraChanged;
            GetVM().Actors.ChosenActorChanged += Actors_ChosenActorChanged;
        }

        /// <summary>
        /// Invoked after a dialog has been made visible
        /// </summary>
        protected override void OnDialogShown() {
            base.OnDialogShown();
            // Refreshes ChosenCamera on show, because ChosenActorChanged is only handled while a
            // view exists.
            NotifyChanged( () => ChosenCamera );
        }

        /// <summary>
        /// Invoked after a dialog has been hidden
        /// </summary>
        protected override void OnDialogHidden() {
            base.OnDialogHidden();
            // A user close clears the user flag, so the next change to the forced flag does not
            // show the dialog again. Hides caused by the flags leave it set.
            if ( Dialog.IsUserClosed ) { IsUserShown = false; }
        }

        /// <summary>
        /// Invoked after a view has been destroyed
        /// </summary>
        protected override void OnDialogClosed() {
            base.OnDialogClosed();
            GetVM().Actors.ActiveCameraChanged -= Actors_ActiveCameraChanged;
            GetVM().Actors.ChosenActorChanged -= Actors_ChosenActorChanged;
        }

        #endregion Methods
    }
}
