/*
 * Lists the UI modes the application can be in, and the kinds of directed actor. CreateDialogData
 * shows its dialog again only when the mode returns to None, and hides it for every other mode.
 */
namespace Garvelix.UI.ViewModel.State
{
	public enum UIModes
	{
		None,
		PrepareAudio,
		PrepareDialogue,
		PrepareSoundEffects,
		PrepareCameraCuts,
		PrepareCameraMovement,
		PrepareCharacterActions,
		PrepareCharacterProperties,
		PrepareObjectMovement,
		PrepareObjectProperties,
		DirectDialogue,
		DirectSoundEffects,
		DirectCharacterActions,
		DirectCharacterMovement,
		DirectCharacterProperties,
		DirectCharacterEyesAndHead,
		DirectCameraCuts,
		DirectCameraMovement,
		DirectObjectMovement,
		DirectObjectProperties,
		Timeline,
		Video,
		Upload
	}
	
	public enum DirectedActorTypeID
	{
		None,
		Audio,
		Character,
		CharacterActions,
		Camera,
		CameraCuts,
		ObjectMovement,
		ObjectProperties,
		SoundEffects,
	}
}
