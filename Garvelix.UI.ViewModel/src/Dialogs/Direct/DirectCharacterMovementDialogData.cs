/*
 * Numpad handling for directing a character's movement: after the base handling, keys 1, 2 and 3
 * set the directed character's locomotion mode to walk, run or teleport. The constructor passes
 * UIModes.None as its first mode, where the dialogue and object-properties dialogs pass a prepare
 * mode.
 */
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Actors.Tracks;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using System.Timers;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.View;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Dialogs.Direct
{
  #region DirectCharacterMovementDialogData

  public class DirectCharacterMovementDialogData : BaseDirectDialogData
  {
    #region Constructor

    public DirectCharacterMovementDialogData()
      : base(UIModes.None, UIModes.DirectCharacterMovement)
    {
    }
    #endregion

    #region Properties

    public override DirectedActorTypeID DirectedActorType
    {
      get { return DirectedActorTypeID.Character; }
    }
    #endregion

    #region BaseDirectDialogData Methods

    protected override void OnNumpadInput(string input, int index)
    {
      base.OnNumpadInput(input, index);
      // Any other directed actor type, or any other key, leaves locomotion unchanged.
      Character character = DirectedActor as Character;
      if (character != null)
      {
        switch (input)
        {
          case "1":
            character.LocomotionMode = LocomotionMode.Walk;
            break;
          case "2":
            character.LocomotionMode = LocomotionMode.Run;
            break;
          case "3":
            character.LocomotionMode = LocomotionMode.Teleport;
            break;
        }
      }
    }

    protected override IDialog CreateDialog()
    {
      return GetVM().Dialogs.CreateDirectCharacterMovementDialog(this);
    }
    #endregion
  }
  #endregion
}
