using Garvelix.UI.ViewModel.Choices;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Interfaces;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;
using System.Collections.Generic;
using System.Windows.Input;

namespace Garvelix.UI.ViewModel.Dialogs.Direct
{
    /// <summary>
    /// Data representing the direct object movement dialog
    /// </summary>
    public class DirectObjectMovementDialogData : BaseDirectMovementDialogData
    {
        #region Properties

        /// <summary>
        /// Get the type of the directed actor
        /// </summary>
        public override DirectedActorTypeID DirectedActorType => DirectedActorTypeID.ObjectMovement;

        /// <summary>
        /// Get the director locked choices
        /// </summary>
        public override IEnumerable<BoolChoiceItem> DirectorLockedChoices {
            get {
                // Each read builds a new array. The locked choice is listed first, with the value
                // true.
                BoolChoiceItem[] items = new BoolChoiceItem[] {
                    new BoolChoiceItem("[UIDirectObjectMovementDialog]LABEL_DIRECTOR_LOCKED", true),
                    new BoolChoiceItem("[UIDirectObjectMovementDialog]LABEL_DIRECTOR_UNLOCKED", false),
                };
                return items;
            }
        }

        /// <summary>
        /// Get the rotation locked choices
        /// </summary>
        public override IEnumerable<BoolChoiceItem> RotationLockedChoices {
            get {
                // Each read builds a new array, listed in the same order as the director choices.
                BoolChoiceItem[] items = new BoolChoiceItem[] {
                    new BoolChoiceItem("[UIDirectObjectMovementDialog]LABEL_ROTATION_LOCKED", true),
                    new BoolChoiceItem("[UIDirectObjectMovementDialog]LABEL_ROTATION_UNLOCKED", false),
                };
                return items;
            }
        }

        /// <summary>
        /// Get the Prepare command
        /// </summary>
        public override ICommand PrepareCommand { get { return GlobalCommands.PrepareObjectMovement; } }

        /// <summary>
        /// Get the Direct command
        /// </summary>
        public override ICommand DirectCommand { get { return GlobalCommands.DirectObjectMovement; } }

        #endregion Properties
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public DirectObjectMovementDialogData()
            : base( UIModes.PrepareObjectMovement, UIModes.DirectObjectMovement ) {
        }

        #endregion Constructors
        #region Methods

        /// <summary>
        /// Request that a view should be created for this data
        /// </summary>
        /// <returns>The dialog for this data</returns>
        protected override IDialog CreateDialog() {
            return GetVM().Dialogs.CreateDirectObjectMovementDialog( this );
        }

        #endregion Methods
    }
}
