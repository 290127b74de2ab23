using System.Collections.Generic;
using State = Garvelix.UI.ViewModel.State;
namespace Garvelix.UI.ViewModel.Dialogs.Direct
{
    /// <summary>
    /// A dialog to prepare and commit camera movement.
    /// </summary>
    public class DirectCameraMovementDialogData
        : Dialogs.Direct.BaseDirectMovementDialogData
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DirectCameraMovementDialogData()
            : base(State.UIModes.PrepareCameraMovement, State.UIModes.DirectCameraMovement)
        {
        }

        /// <summary>
        /// Gets which actor type is being directed.
        /// </summary>
        public override State.DirectedActorTypeID DirectedActorType
        {
            get { return State.DirectedActorTypeID.Camera; }
        }

        #region Directed Actor Properties

        /// <summary>
        /// Provides options as to whether the camera director movement is locked or unlocked.
        /// </summary>
        public override IEnumerable<Choices.BoolChoiceItem> DirectorLockedChoices
        {
            // The true choice is listed first, so the locked option appears first in the list.
            get
            {
                yield return new Choices.BoolChoiceItem("[UIDirectCameraMovementDialog]LABEL_DIRECTOR_LOCKED", true);
                yield return new Choices.BoolChoiceItem("[UIDirectCameraMovementDialog]LABEL_DIRECTOR_UNLOCKED", false);
            }
        }

        /// <summary>
        /// Provides options as to whether the camera rotation is locked or unlocked.
        /// </summary>
        public override IEnumerable<Choices.BoolChoiceItem> RotationLockedChoices
        {
            // A new sequence is built on every enumeration, so the items are new objects each time
            // and are not reference-equal between reads.
            get
            {
                yield return new Choices.BoolChoiceItem("[UIDirectCameraMovementDialog]LABEL_ROTATION_LOCKED", true);
                yield return new Choices.BoolChoiceItem("[UIDirectCameraMovementDialog]LABEL_ROTATION_UNLOCKED", false);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets the command to prepare one or more actors for animating.
        /// </summary>
        public override System.Windows.Input.ICommand PrepareCommand
        {
            // This returns the shared global command, so CanExecute and Execute use global state
            // rather than this dialog instance.
            get { return ViewModel.Commands.GlobalCommands.PrepareCameraMovement; }
        }

        /// <summary>
        /// Gets the command to start recording actor animating.
        /// </summary>
        public override System.Windows.Input.ICommand DirectCommand
        {
            get { return ViewModel.Commands.GlobalCommands.DirectCameraMovement; }
        }

        #endregion

        /// <summary>
        /// Gets a dialog for UI interaction with these properties.
        /// </summary>
        /// <returns></returns>
        protected override Garvelix.UI.ViewModel.View.IDialog CreateDialog()
        {
            // Every call asks the dialog service for a new view bound to this data.
            return this.GetVM().Dialogs.CreateDirectCameraMovementDialog(this);
        }
    }
}
