/*
 * Gives view models one interface for window and dialog work without referencing view types. Each
 * Create…Dialog method takes a view-model object as data and returns an IDialog. CreateDialogData,
 * for example, passes itself to CreateCreateDialog and then drives the result through its base
 * class. Main-window, error, progress, file and context-menu operations return nothing instead,
 * and the service also exposes a WPF Dispatcher.
 */
using System;
using System.Collections.Generic;
using Garvelix.UI.ViewModel.Dialogs.File;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.UI.ViewModel.State;
namespace Garvelix.UI.ViewModel.View
{
	public interface IDialogService
	{
		/// <summary>
		/// A WPF Dispatcher runs work on the thread that owns it, and WPF objects may only be
		/// touched from their owner thread.
		/// </summary>
		System.Windows.Threading.Dispatcher Dispatcher { get; }

		void ShowMainWindow();
		void CloseMainWindow();
		
        IEnumerable<IDialog> GetDialogs();

        IDialog GetDialogByViewModel(object data);
		
		void ShowErrorDialog(Error error);
		
		/// <summary>
		/// None of the progress calls takes a dialog handle; callers pass Progress data to show or
		/// update, and SetProgress takes a percentage as a double.
		/// </summary>
		void ShowProgressDialog(Progress data);
		void UpdateProgressDialog(Progress data);
		void CloseProgressDialog();
		void StartProgress();
		void SetProgress(double percentage);
		void PauseProgress();
		void StopProgress();
		
		IDialog CreateConfirmationDialog(object data);
		
		void ShowOpenFileDialog(OpenFileDialogData data);
		void ShowSaveFileDialog(SaveFileDialogData data);
		
		IDialog CreateWelcomeDialog(object data);
		IDialog CreateKeyboardHelpDialog(object data);
		IDialog CreateAboutDialog(object data);
		IDialog CreateNewSceneDialog(object data);
		IDialog CreateOptionsDialog(object data);
		IDialog CreateEasterEggsDialog(object data);
		IDialog CreateContentPacksDialog(object data);
		
		IDialog CreateEditActorDialog(object data);
		IDialog CreateEditCharacterDialog(object data);
		IDialog CreateEditCharacterItemDialog(object data);
		IDialog CreateEditAudioDialog(object data);
		IDialog CreateEditBlockDialog(object data);
		IDialog CreateEditStartEndTimeDialog(object data);
		IDialog CreateEditCurrentTimeDialog(object data);
		IDialog CreateEditRenderLayerDialog(object data);
		
		IDialog CreateColourPickerDialog(object data);
		
		IDialog CreateTexturePickerDialog(object data);
		
		IDialog CreateActionPickerDialog(object data);
		IDialog CreateImportedActionPickerDialog(object data);
		
		IDialog CreateChooseAudioDialog(object data);
		IDialog CreateRecordAudioDialog(object data);
		
		IDialog CreateAllCamerasDialog(object data);
		IDialog CreateCameraDialog(object data);
		
		IDialog CreateSceneDialog(object data);
		
		IDialog CreateRenderLayersDialog(object data);
		
		/// <summary>
		/// CreateDialogData.CreateDialog calls this with itself as data, and it subscribes to model
		/// events once the dialog is created.
		/// </summary>
		IDialog CreateCreateDialog(object data);
		IDialog CreateCreateWordsDialog(object data);
		
		IDialog CreateImportAseDialog(object data);
		IDialog CreateImportFbxDialog(object data);
		
		IDialog CreateSaveFavouriteDialog(object data);
		IDialog CreateRenameFavouriteDialog(object data);
		IDialog CreateDeleteFavouriteDialog(object data);
		
		IDialog CreatePrepareAudioDialog(object data);
		IDialog CreatePrepareDialogueDialog(object data);
		IDialog CreatePrepareSoundEffectsDialog(object data);
		IDialog CreatePrepareCameraMovementDialog(object data);
		IDialog CreatePrepareCharacterActionsDialog(object data);
		IDialog CreatePrepareCharacterPropertiesDialog(object data);
		IDialog CreatePrepareObjectPropertiesDialog(object data);
		IDialog CreatePrepareObjectMovementDialog(object data);
		
		IDialog CreateDirectDialogueDialog(object data);
		IDialog CreateDirectSoundEffectsDialog(object data);
		IDialog CreateDirectCameraCutsDialog(object data);
		IDialog CreateDirectCameraMovementDialog(object data);
		IDialog CreateDirectCharacterEyesAndHeadDialog(object data);
		IDialog CreateDirectCharacterActionsDialog(object data);
		IDialog CreateDirectCharacterMovementDialog(object data);
		IDialog CreateDirectCharacterPropertiesDialog(object data);
		IDialog CreateDirectObjectMovementDialog(object data);
		IDialog CreateDirectObjectPropertiesDialog(object data);
		IDialog CreateMakeVideoDialog(object data);
		IDialog CreateUploadVideoDialog(object data);

		IDialog CreateTimelineDialog(object data);

		IDialog CreateRenderPaymentDialog(object data);

		IDialog CreateLicenseActivationDialog(object data);
		IDialog CreateNagScreenDialog(object data);
		
		/// <summary>
		/// Takes IMenuItem entries, which may nest their own child items.
		/// </summary>
		void ShowContextMenu(IEnumerable<IMenuItem> commands);
	}
}
