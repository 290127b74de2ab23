/*
 * Keeps two movement-directing flags, director locked and rotation locked, in step with the scene
 * state in both directions. Their starting values are read from the scene state at construction. A
 * local change to either flag sends both current flags, with the directed actor's ID, through
 * SetDirectorDriving. While a view exists, the scene state's change events write new values back
 * into the flags. Subclasses supply the choice lists and the prepare and direct commands.
 */
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.Choices;
using Garvelix.UI.ViewModel.Interfaces;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;
using System.Collections.Generic;
using System.Windows.Input;

namespace Garvelix.UI.ViewModel.Dialogs.Direct
{
    /// <summary>
    /// Base data for movement direction dialog
    /// </summary>
    public abstract class BaseDirectMovementDialogData : BaseDirectDialogData
    {
        #region Members

        /// <summary>
        /// Backing store for IsDirectorLocked; its Changed event is what pushes the flags to the
        /// scene state.
        /// </summary>
        private NotifyMember<bool> m_IsDirectorLocked;
        private NotifyMember<bool> m_IsRotationLocked;

        #endregion Members
        #region Properties

        /// <summary>
        /// Get the director locked choices
        /// </summary>
        public abstract IEnumerable<BoolChoiceItem> DirectorLockedChoices { get; }

        /// <summary>
        /// Get the rotation locked choices
        /// </summary>
        public abstract IEnumerable<BoolChoiceItem> RotationLockedChoices { get; }

        /// <summary>
        /// Get the Prepare command
        /// </summary>
        public abstract ICommand PrepareCommand { get; }

        /// <summary>
        /// Get the Direct command
        /// </summary>
        public abstract ICommand DirectCommand { get; }

        #endregion Properties
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public BaseDirectMovementDialogData( UIModes prepareMode, UIModes directMode )
            : base( prepareMode, directMode ) {
            // Seeds both flags from the scene state so the dialog opens showing the current locks
            // rather than a default.
            m_IsDirectorLocked = new NotifyMember<bool>( this, "IsDirectorLocked", GetVM().SceneState.IsDrivingDirectorLocked );
            m_IsRotationLocked = new NotifyMember<bool>( this, "IsRotationLocked", GetVM().SceneState.IsDrivingRotationLocked );
            m_IsDirectorLocked.Changed += IsDirectorLocked_Changed;
            m_IsRotationLocked.Changed += IsRotationLocked_Changed;
        }

        #endregion Constructors
        #region Methods

        /// <summary>
        /// Get or set the director locked flag
        /// </summary>
        public bool IsDirectorLocked {
            get { return m_IsDirectorLocked.Value; }
            set { m_IsDirectorLocked.Value = value; }
        }

        /// <summary>
        /// Get or set the rotation locked flag
        /// </summary>
        public bool IsRotationLocked {
            get { return m_IsRotationLocked.Value; }
            set { m_IsRotationLocked.Value = value; }
        }

        /// <summary>
        /// Always sends both flags together, so changing one resends the other's current value
        /// unchanged. A null directed actor sends a null ID. Nothing is sent before ApiManager is
        /// initialised or while it reports being inside a handler.
        /// </summary>
        private void IsDirectorLocked_Changed( object sender, ChangedEventArgs<bool> e ) {
            if ( ApiManager.IsInitialised && ( !ApiManager.IsInHandler ) ) {
                GetVM().SceneState.SetDirectorDriving( DirectedActor == null ? null : DirectedActor.ID, IsDirectorLocked, IsRotationLocked );
            }
        }

        /// <summary>
        /// Same push as the director flag handler; both handlers must stay identical so either
        /// change produces the same call.
        /// </summary>
        private void IsRotationLocked_Changed( object sender, ChangedEventArgs<bool> e ) {
            if ( ApiManager.IsInitialised && ( !ApiManager.IsInHandler ) ) {
                GetVM().SceneState.SetDirectorDriving( DirectedActor == null ? null : DirectedActor.ID, IsDirectorLocked, IsRotationLocked );
            }
        }

        /// <summary>
        /// Assigning through the property raises Changed, which reaches IsDirectorLocked_Changed;
        /// the IsInHandler guard there decides whether the value is sent back out.
        /// </summary>
        private void SceneState_IsDrivingDirectorLockedChanged( object sender, ChangedEventArgs<bool> e ) {
            IsDirectorLocked = e.Value;
        }

        private void SceneState_IsDrivingRotationLockedChanged( object sender, ChangedEventArgs<bool> e ) {
            IsRotationLocked = e.Value;
        }

        /// <summary>
        /// Invoked after a view has been created
        /// </summary>
        protected override void OnDialogCreated() {
            base.OnDialogCreated();
            // Scene state subscriptions last only while a view exists; they are removed again in
            // OnDialogClosed.
            GetVM().SceneState.IsDrivingDirectorLockedChanged += SceneState_IsDrivingDirectorLockedChanged;
            GetVM().SceneState.IsDrivingRotationLockedChanged += SceneState_IsDrivingRotationLockedChanged;
        }

        /// <summary>
        /// Invoked after a view has been destroyed
        /// </summary>
        protected override void OnDialogClosed() {
            base.OnDialogClosed();
            // Removes exactly the handlers added in OnDialogCreated, so a later view does not end
            // up with duplicate handlers.
            GetVM().SceneState.IsDrivingDirectorLockedChanged -= SceneState_IsDrivingDirectorLockedChanged;
            GetVM().SceneState.IsDrivingRotationLockedChanged -= SceneState_IsDrivingRotationLockedChanged;
        }

        #endregion Methods
    }
}
