/*
 * Holds the application's global UI commands as static ICommand fields, each a DelegateCommand
 * that pairs an On… action with an optional Can… predicate reading the shared view model singleton
 * through GetVM. Most actions switch the view model's UI mode, open a dialog built from
 * localisation keys, or forward to ApiManager to spawn, load, save or reset. Many predicates are
 * gated on the transport being stopped and memory not being low. The static constructor subscribes
 * to transport and memory change events so the Prepare and Direct commands re-query whether they
 * can run. Flows that save and then continue register a post-save callback before calling
 * OnSaveSet, so the follow-up step runs only after a successful save.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Actors.Tracks;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.Dialogs;
using Garvelix.UI.ViewModel.Dialogs.File;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.Presets;
using Garvelix.UI.ViewModel.State;
using Garvelix.Services.Api;
using Garvelix.Services.Data;

namespace Garvelix.UI.ViewModel.Commands
{
    /// <summary>
    /// A static holder for the commands that views bind to. Field initialisers run in textual order
    /// when the type is first touched, and only then does the static constructor run. Lambdas that
    /// read GetVM().Actors.ChosenActor fetch the chosen actor each time the command executes or is
    /// queried, not at initialisation, so one command object always acts on the current selection.
    /// </summary>
    public static class GlobalCommands
    {

        ////////////////////////////////////////////////
        // Assignments

        public static readonly ICommand RequestExit = new DelegateCommand(OnRequestExit);
        /// <summary>
        /// All six create-dialog commands share the CanShowCreateDialog predicate, so they all
        /// become unavailable together while memory is low.
        /// </summary>
        public static readonly ICommand ShowCreateCharactersDialog = new DelegateCommand(OnShowCreateCharactersDialog, () => CanShowCreateDialog);
        public static readonly ICommand ShowCreatePropsDialog = new DelegateCommand(OnShowCreatePropsDialog, () => CanShowCreateDialog);
        public static readonly ICommand ShowCreateBackdropsDialog = new DelegateCommand(OnShowCreateBackdropsDialog, () => CanShowCreateDialog);
        public static readonly ICommand ShowCreateEffectsDialog = new DelegateCommand(OnShowCreateEffectsDialog, () => CanShowCreateDialog);
        public static readonly ICommand ShowCreateLightsDialog = new DelegateCommand(OnShowCreateLightsDialog, () => CanShowCreateDialog);
        public static readonly ICommand ShowCreateWordsDialog = new DelegateCommand(OnShowCreateWordsDialog, () => CanShowCreateDialog);
        /// <summary>
        /// Import is gated only on the transport here; the licence check happens inside the action,
        /// which shows the licence activation dialog instead of the file picker.
        /// </summary>
        public static readonly ICommand ShowImportDialog = new DelegateCommand(OnShowImportDialog, () => CanShowImportDialog);
        public static readonly ICommand ShowWelcomeDialog = new DelegateCommand(OnShowWelcomeDialog);
        public static readonly ICommand ShowKeyboardHelpDialog = new DelegateCommand(OnShowKeyboardHelpDialog);
        public static readonly ICommand ShowAboutDialog = new DelegateCommand(OnShowAboutDialog);
        public static readonly ICommand ShowNewSceneDialog = new DelegateCommand(OnShowNewSceneDialog, () => CanShowNewSceneDialog);
        public static readonly ICommand ShowOpenSceneDialog = new DelegateCommand(OnShowOpenSceneDialog, () => CanShowOpenSceneDialog);
        public static readonly ICommand ShowSaveSceneAsDialog = new DelegateCommand(OnShowSaveSceneAsDialog, () => CanShowSaveSceneAsDialog);
        public static readonly ICommand ShowOptionsDialog = new DelegateCommand(OnShowOptionsDialog, () => CanShowOptionsDialog);
        /// <summary>
        /// The chosen actor is looked up at call time in both the action and the predicate; with no
        /// chosen actor the predicate returns false.
        /// </summary>
        public static readonly ICommand ShowEditChosenActorDialog = new DelegateCommand(() => OnShowEditActorDialog(GetVM().Actors.ChosenActor), () => CanShowEditActorDialog(GetVM().Actors.ChosenActor));
        /// <summary>
        /// Reuses the same edit-dialog action and predicate as the chosen-actor command, but always
        /// targets the scene's environment actor instead.
        /// </summary>
        public static readonly ICommand ShowEditEnvironmentDialog = new DelegateCommand(() => OnShowEditActorDialog(GetVM().Actors.Environment), () => CanShowEditActorDialog(GetVM().Actors.Environment));
        public static readonly ICommand ShowAllCamerasDialog = new DelegateCommand(OnShowAllCamerasDialog, () => CanShowAllCamerasDialog);
        /// <summary>
        /// Show and hide for the cameras dialog use opposite predicates on IsUserShown, so normally
        /// only one of the pair is enabled; in DirectCameraCuts mode both are disabled.
        /// </summary>
        public static readonly ICommand HideAllCamerasDialog = new DelegateCommand(OnHideAllCamerasDialog, () => CanHideAllCamerasDialog);
        public static readonly ICommand ShowSceneDialog = new DelegateCommand(OnShowSceneDialog, () => CanShowSceneDialog);
        public static readonly ICommand HideSceneDialog = new DelegateCommand(OnHideSceneDialog, () => CanHideSceneDialog);
        public static readonly ICommand ShowRenderLayersDialog = new DelegateCommand(OnShowRenderLayersDialog, () => CanShowRenderLayersDialog);
        public static readonly ICommand HideRenderLayersDialog = new DelegateCommand(OnHideRenderLayersDialog, () => CanHideRenderLayersDialog);
        public static readonly ICommand ShowEasterEggsDialog = new DelegateCommand(OnShowEasterEggDialog, () => CanShowEasterEggsDialog);
        public static readonly ICommand ShowContentPacksDialog = new DelegateCommand(OnShowContentPacksDialog, () => CanShowContentPacksDialog);
        public static readonly ICommand ShowLicenseActivationDialog = new DelegateCommand(OnShowLicenseActivationDialog, () => CanShowLicenseActivationDialog);
        /// <summary>
        /// ShowTimeline only enters the timeline mode, while ToggleTimeline also leaves it, which
        /// is why their predicates differ.
        /// </summary>
        public static readonly ICommand ShowTimeline = new DelegateCommand(OnShowTimeline, () => CanShowTimeline);
        public static readonly ICommand ToggleTimeline = new DelegateCommand(OnToggleTimeline, () => CanToggleTimeline);
        public static readonly ICommand ShowMakeVideoDialog = new DelegateCommand(OnShowMakeVideoDialog, () => CanShowMakeVideoDialog);
        public static readonly ICommand ShowUploadVideoDialog = new DelegateCommand(OnShowUploadVideoDialog, () => CanShowUploadVideoDialog);
        /// <summary>
        /// Typed on object because the parameter is either a PresetSceneItem from a preset scene
        /// control or a plain path string from the open file dialog.
        /// </summary>
        public static readonly ICommand LoadSet = new DelegateCommand<object>(OnLoadSet, CanLoadSet);
        /// <summary>
        /// Goes through OnSaveSet, which in beta redirects to the save-as flow instead of writing
        /// the file.
        /// </summary>
        public static readonly ICommand SaveSet = new DelegateCommand<string>(OnSaveSet, CanSaveSet);
        /// <summary>
        /// Shares CanSaveSet with SaveSet but skips the beta redirect; the save-as dialog targets
        /// this command, so choosing a path actually saves instead of reopening the same dialog.
        /// </summary>
        public static readonly ICommand ConfirmSaveSet = new DelegateCommand<string>(OnConfirmSaveSet, CanSaveSet);
        /// <summary>
        /// Each create command takes the picked catalogue item as its parameter, and its predicate
        /// rejects a null item as well as any item while memory is low.
        /// </summary>
        public static readonly ICommand CreateCharacter = new DelegateCommand<CharacterStyle>(OnCreateCharacter, CanCreateCharacter);
        public static readonly ICommand CreateProp = new DelegateCommand<PropItem>(OnCreateProp, CanCreateProp);
        public static readonly ICommand CreateBackdrop = new DelegateCommand<BackdropItem>(OnCreateBackdrop, CanCreateBackdrop);
        public static readonly ICommand CreateEffect = new DelegateCommand<EffectItem>(OnCreateEffect, CanCreateEffect);
        public static readonly ICommand CreateLight = new DelegateCommand<LightItem>(OnCreateLight, CanCreateLight);
        /// <summary>
        /// Has no parameter because ApiManager.SpawnCamera takes none; the make-video dialog also
        /// reuses this command for its create button.
        /// </summary>
        public static readonly ICommand CreateCamera = new DelegateCommand(OnCreateCamera, () => CanCreateCamera);
        public static readonly ICommand CreateFavourite = new DelegateCommand<Favourite>(OnCreateFavourite, CanCreateFavourite);
        public static readonly ICommand SelectAll = new DelegateCommand(OnSelectAll, () => CanSelectAll);
        public static readonly ICommand SelectNone = new DelegateCommand(OnSelectNone, () => CanSelectNone);
        /// <summary>
        /// The actor commands below all follow one pattern: a predicate that requires a stopped
        /// transport and the actor's own Can… flag, and an action that re-checks both before
        /// calling the actor.
        /// </summary>
        public static readonly ICommand DeleteChosenActor = new DelegateCommand(() => OnDeleteActor(GetVM().Actors.ChosenActor), () => CanDeleteActor(GetVM().Actors.ChosenActor));
        public static readonly ICommand GroupChosenActor = new DelegateCommand(() => OnGroupActor(GetVM().Actors.ChosenActor), () => CanGroupActor(GetVM().Actors.ChosenActor));
        public static readonly ICommand UngroupChosenActor = new DelegateCommand(() => OnUngroupActor(GetVM().Actors.ChosenActor), () => CanUngroupActor(GetVM().Actors.ChosenActor));
        public static readonly ICommand LockChosenActor = new DelegateCommand(() => OnLockActor(GetVM().Actors.ChosenActor), () => CanLockActor(GetVM().Actors.ChosenActor));
        public static readonly ICommand UnlockChosenActor = new DelegateCommand(() => OnUnlockActor(GetVM().Actors.ChosenActor), () => CanUnlockActor(GetVM().Actors.ChosenActor));
        public static readonly ICommand CutChosenActor = new DelegateCommand(() => OnCutActor(GetVM().Actors.ChosenActor), () => CanCutActor(GetVM().Actors.ChosenActor));
        public static readonly ICommand CopyChosenActor = new DelegateCommand(() => OnCopyActor(GetVM().Actors.ChosenActor), () => CanCopyActor(GetVM().Actors.ChosenActor));
        /// <summary>
        /// The lambda wraps the CanPaste method, while Undo and Redo pass their predicate methods
        /// directly as the delegate.
        /// </summary>
        public static readonly ICommand Paste = new DelegateCommand(OnPaste, () => CanPaste());
        /// <summary>
        /// Declared as DelegateCommand rather than ICommand, which exposes RaiseCanExecuteChanged
        /// to code that changes the undo buffer.
        /// </summary>
        public static readonly DelegateCommand Undo = new DelegateCommand(OnUndo, CanUndo);
        public static readonly DelegateCommand Redo = new DelegateCommand(OnRedo, CanRedo);
        /// <summary>
        /// Unlike most actor commands, look-at and move-to are not gated on the transport, so they
        /// stay available while playing or recording.
        /// </summary>
        public static readonly ICommand LookAtChosenActor = new DelegateCommand(() => OnLookAtActor(GetVM().Actors.ChosenActor), () => CanLookAtActor(GetVM().Actors.ChosenActor));
        public static readonly ICommand MoveToChosenActor = new DelegateCommand(() => OnMoveToActor(GetVM().Actors.ChosenActor), () => CanMoveToActor(GetVM().Actors.ChosenActor));
        /// <summary>
        /// Only the toggle command has no predicate, because flipping is always valid; the explicit
        /// lit and unlit commands are each enabled only when they would change something.
        /// </summary>
        public static readonly ICommand ToggleLitMode = new DelegateCommand(OnToggleLitMode);
        public static readonly ICommand LitMode = new DelegateCommand(OnLitMode, () => CanLitMode);
        public static readonly ICommand UnlitMode = new DelegateCommand(OnUnlitMode, () => CanUnlitMode);
        public static readonly ICommand ShowCameras = new DelegateCommand(OnShowCameras, () => CanShowCameras);
        public static readonly ICommand HideCameras = new DelegateCommand(OnHideCameras, () => CanHideCameras);
        public static readonly ICommand ShowEffects = new DelegateCommand(OnShowEffects, () => CanShowEffects);
        public static readonly ICommand HideEffects = new DelegateCommand(OnHideEffects, () => CanHideEffects);
        public static readonly ICommand ShowLights = new DelegateCommand(OnShowLights, () => CanShowLights);
        public static readonly ICommand HideLights = new DelegateCommand(OnHideLights, () => CanHideLights);
        public static readonly ICommand ShowInvisible = new DelegateCommand(OnShowInvisible, () => CanShowInvisible);
        public static readonly ICommand HideInvisible = new DelegateCommand(OnHideInvisible, () => CanHideInvisible);
        public static readonly ICommand EnableSnapping = new DelegateCommand(OnEnableSnapping, () => CanEnableSnapping);
        public static readonly ICommand DisableSnapping = new DelegateCommand(OnDisableSnapping, () => CanDisableSnapping);
        /// <summary>
        /// The Prepare and Direct commands are typed as DelegateCommand so RaiseCommandChanges can
        /// call RaiseCanExecuteChanged on them when transport or memory state changes.
        /// </summary>
        public static readonly DelegateCommand PrepareAudio = new DelegateCommand(OnPrepareAudio, () => CanPrepare);
        public static readonly DelegateCommand PrepareDialogue = new DelegateCommand(OnPrepareDialogue, () => CanPrepare);
        public static readonly DelegateCommand PrepareSoundEffects = new DelegateCommand(OnPrepareSoundEffects, () => CanPrepare);
        public static readonly DelegateCommand PrepareCameraCuts = new DelegateCommand(OnPrepareCameraCuts, () => CanPrepare);
        public static readonly DelegateCommand PrepareCameraMovement = new DelegateCommand(OnPrepareCameraMovement, () => CanPrepare);
        public static readonly DelegateCommand PrepareCharacterActions = new DelegateCommand(OnPrepareCharacterActions, () => CanPrepare);
        public static readonly DelegateCommand PrepareCharacterProperties = new DelegateCommand(OnPrepareCharacterProperties, () => CanPrepare);
        public static readonly DelegateCommand PrepareObjectProperties = new DelegateCommand(OnPrepareObjectProperties, () => CanPrepare);
        public static readonly DelegateCommand PrepareObjectMovement = new DelegateCommand(OnPrepareObjectMovement, () => CanPrepare);
        public static readonly DelegateCommand DirectDialogue = new DelegateCommand(OnDirectDialogue, () => CanDirect);
        public static readonly DelegateCommand DirectSoundEffects = new DelegateCommand(OnDirectSoundEffects, () => CanDirect);
        public static readonly DelegateCommand DirectCameraCuts = new DelegateCommand(OnDirectCameraCuts, () => CanDirect);
        public static readonly DelegateCommand DirectCameraMovement = new DelegateCommand(OnDirectCameraMovement, () => CanDirect);
        public static readonly DelegateCommand DirectCharacterEyesAndHead = new DelegateCommand(OnDirectCharacterEyesAndHead, () => CanDirect);
        public static readonly DelegateCommand DirectCharacterActions = new DelegateCommand(OnDirectCharacterActions, () => CanDirect);
        public static readonly DelegateCommand DirectCharacterMovement = new DelegateCommand(OnDirectCharacterMovement, () => CanDirect);
        public static readonly DelegateCommand DirectCharacterProperties = new DelegateCommand(OnDirectCharacterProperties, () => CanDirect);
        public static readonly DelegateCommand DirectObjectMovement = new DelegateCommand(OnDirectObjectMovement, () => CanDirect);
        public static readonly DelegateCommand DirectObjectProperties = new DelegateCommand(OnDirectObjectProperties, () => CanDirect);
        /// <summary>
        /// Enabled only while at least one track differs from its default; executing it asks for
        /// confirmation before anything is reset.
        /// </summary>
        public static readonly ICommand ResetAllTracks = new DelegateCommand(OnResetAllTracks, () => CanResetAllTracks);
        /// <summary>
        /// The Sound parameter must carry a non-blank ID for the preview to be enabled.
        /// </summary>
        public static readonly ICommand PlaySound = new DelegateCommand<Sound>(OnPlaySound, CanPlaySound);
        /// <summary>
        /// No predicate, so stop can always be sent even when nothing is playing.
        /// </summary>
        public static readonly ICommand StopSound = new DelegateCommand(OnStopSound);
        /// <summary>
        /// Test mode and validating each have a toggle plus explicit enable and disable commands
        /// whose predicates mirror the current flag.
        /// </summary>
        public static readonly ICommand ToggleTestMode = new DelegateCommand(OnToggleTestMode);
        public static readonly ICommand EnableTestMode = new DelegateCommand(OnEnableTestMode, () => CanEnableTestMode);
        public static readonly ICommand DisableTestMode = new DelegateCommand(OnDisableTestMode, () => CanDisableTestMode);
        public static readonly ICommand EnableValidating = new DelegateCommand(OnEnableValidating, () => CanEnableValidating);
        public static readonly ICommand DisableValidating = new DelegateCommand(OnDisableValidating, () => CanDisableValidating);
        /// <summary>
        /// These three open regional web pages and have no predicate, so they are always enabled.
        /// </summary>
        public static readonly ICommand PurchaseUpgrade = new DelegateCommand(OnPurchaseUpgrade);
        public static readonly ICommand LaunchTutorials = new DelegateCommand(OnLaunchTutorials);
        public static readonly ICommand LaunchForum = new DelegateCommand(OnLaunchForum);
        /// <summary>
        /// Enabled only while the joiner executable is found on disk; the check is repeated each
        /// time the predicate is queried.
        /// </summary>
        public static readonly ICommand LaunchVideoJoiner = new DelegateCommand(OnLaunchVideoJoiner, () => CanLaunchVideoJoiner);
        /// <summary>
        /// The favourite dialog commands take the actor or favourite as their parameter and prefill
        /// the dialog from it.
        /// </summary>
        public static readonly ICommand ShowSaveFavouriteDialog = new DelegateCommand<Actor>(OnShowSaveFavouriteDialog, CanShowSaveFavouriteDialog);
        public static readonly ICommand ShowRenameFavouriteDialog = new DelegateCommand<Favourite>(OnShowRenameFavouriteDialog, CanShowRenameFavouriteDialog);
        public static readonly ICommand ShowDeleteFavouriteDialog = new DelegateCommand<Favourite>(OnShowDeleteFavouriteDialog, CanShowDeleteFavouriteDialog);

        /// <summary>
        /// Subscribing here ties the refresh of the Prepare and Direct commands to live view model
        /// state; it requires the view model instance to exist when the type is first used.
        /// </summary>
        static GlobalCommands()
        {
            // Transport changes matter because CanPrepare and CanDirect both require a stopped
            // transport.
            GetVM().Transport.StateChanged += Transport_StateChanged;
            // Memory changes matter because CanPrepare and CanDirect both also require memory not
            // to be low.
            GetVM().Memory.IsLowMemoryChanged += Memory_IsLowMemoryChanged;
        }

        ////////////////////////////////////////////////
        // Event handlers

        static void Memory_IsLowMemoryChanged(object sender, EventArgs e)
        {
            // Low-memory status flips the result of CanPrepare and CanDirect, so bound buttons
            // have to re-query them.
            RaiseCommandChanges();
        }

        static void Transport_StateChanged(object sender, ChangedEventArgs<RecordingTypeID> e)
        {
            // The event argument is ignored; any transport state change triggers a full re-query,
            // whatever the recording type.
            RaiseCommandChanges();
        }

        ////////////////////////////////////////////////
        // Command actions

        #region File commands

        private static readonly ICommand ImportObject = new DelegateCommand<String>(OnImportObject);
        /// <summary>
        /// Raising CanExecuteChanged makes bound controls call the predicates again and update
        /// their enabled state, since the predicates read live state that the command cannot
        /// observe by itself.
        /// </summary>
        private static void RaiseCommandChanges()
        {
            // Prepare commands are raised first and Direct commands second; the order has no
            // effect on the result because each raise is independent.
            PrepareAudio.RaiseCanExecuteChanged();
            PrepareCameraMovement.RaiseCanExecuteChanged();
            PrepareCharacterActions.RaiseCanExecuteChanged();
            PrepareCharacterProperties.RaiseCanExecuteChanged();
            PrepareDialogue.RaiseCanExecuteChanged();
            PrepareObjectMovement.RaiseCanExecuteChanged();
            PrepareObjectProperties.RaiseCanExecuteChanged();
            PrepareSoundEffects.RaiseCanExecuteChanged();

            DirectCameraCuts.RaiseCanExecuteChanged();
            DirectCameraMovement.RaiseCanExecuteChanged();
            DirectCharacterActions.RaiseCanExecuteChanged();
            DirectCharacterEyesAndHead.RaiseCanExecuteChanged();
            DirectCharacterMovement.RaiseCanExecuteChanged();
            DirectCharacterProperties.RaiseCanExecuteChanged();
            DirectDialogue.RaiseCanExecuteChanged();
            DirectObjectMovement.RaiseCanExecuteChanged();
            DirectObjectProperties.RaiseCanExecuteChanged();
            DirectSoundEffects.RaiseCanExecuteChanged();
        }

        private static void OnRequestExit()
        {
            // Bails out quietly when the view model forbids exiting, so no confirmation dialog
            // appears at all.
            if (!GetVM().CanExit)
                return;

            // The active UI mode is cleared before asking, and it stays None even if the user then
            // cancels.
            GetVM().Mode.Mode = UIModes.None;

            ConfirmationDialogData dialog;
            // Unsaved changes produce a three-choice dialog (save, exit without saving, cancel);
            // otherwise only exit or cancel is offered.
            if (GetVM().SetFile.HasChanges)
            {
                // Cancel is both the cancel and the default button, so the default response to
                // this dialog is to stay in the application.
                dialog = new ConfirmationDialogData
                {
                    Title = "[UIConfirmExitDialog]TITLE",
                    Text = new[] { "[UIConfirmExitDialog]LABEL_HAS_CHANGES" },
                    Commands = new ICommand[]
                    {
                        new ButtonCommand { Label = "[UIConfirmExitDialog]BUTTON_SAVE", Command = new DelegateCommand(OnSaveSetThenExit) },
                        new ButtonCommand { Label = "[UIConfirmExitDialog]BUTTON_EXIT_WITHOUT_SAVING", Command = new DelegateCommand(OnExit) },
                        new ButtonCommand { Label = "[UIConfirmExitDialog]BUTTON_CANCEL", IsCancel = true, IsDefault = true },
                    }
                };
            }
            else
            {
                // Without unsaved changes the only way out is the plain exit button, which runs
                // OnExit directly.
                dialog = new ConfirmationDialogData
                {
                    Title = "[UIConfirmExitDialog]TITLE",
                    Text = new[] { "[UIConfirmExitDialog]LABEL_NO_CHANGES" },
                    Commands = new ICommand[]
                    {
                        new ButtonCommand { Label = "[UIConfirmExitDialog]BUTTON_EXIT", Command = new DelegateCommand(OnExit) },
                        new ButtonCommand { Label = "[UIConfirmExitDialog]BUTTON_CANCEL", IsCancel = true, IsDefault = true },
                    }
                };
            }

            // Nothing happens after the dialog returns; the outcome is decided entirely by the
            // command bound to the pressed button.
            dialog.ShowDialog(true);
        }

        /// <summary>
        /// The callback is registered before the save starts, so it is in place whenever the save
        /// completes; a failed save leaves the application open.
        /// </summary>
        private static void OnSaveSetThenExit()
        {
            // On success this re-runs OnRequestExit, which reads HasChanges again and builds a
            // fresh confirmation dialog instead of exiting immediately.
            GetVM().AddPostSaveAction(success => { if (success) OnRequestExit(); });
            // Passing null makes OnConfirmSaveSet use the current scene file name, or fall back to
            // the save-as dialog when the scene has never been saved.
            OnSaveSet(null);
        }

        /// <summary>
        /// Reached only from a confirmation button; it resets the UI mode and then asks the API to
        /// shut down.
        /// </summary>
        private static void OnExit()
        {
            GetVM().Mode.Mode = UIModes.None;

            // If the API was never initialised, only the mode reset happens and the application
            // keeps running.
            if (ApiManager.IsInitialised)
                ApiManager.Exit();
        }

        /// <summary>
        /// Creating content is blocked under low memory; the transport state is not checked here.
        /// </summary>
        private static bool CanShowCreateDialog { get { return !IsLowMemory; } }

        /// <summary>
        /// Each create-tab handler below clears the current UI mode first and then switches the
        /// shared Create dialog state to its own tab.
        /// </summary>
        private static void OnShowCreateCharactersDialog()
        {
            GetVM().Mode.Mode = UIModes.None;
            GetVM().DialogStates.Create.ShowCharacters();
        }

        private static void OnShowCreatePropsDialog()
        {
            GetVM().Mode.Mode = UIModes.None;
            GetVM().DialogStates.Create.ShowProps();
        }

        private static void OnShowCreateBackdropsDialog()
        {
            GetVM().Mode.Mode = UIModes.None;
            GetVM().DialogStates.Create.ShowBackdrops();
        }

        private static void OnShowCreateEffectsDialog()
        {
            GetVM().Mode.Mode = UIModes.None;
            GetVM().DialogStates.Create.ShowEffects();
        }

        private static void OnShowCreateLightsDialog()
        {
            GetVM().Mode.Mode = UIModes.None;
            GetVM().DialogStates.Create.ShowLights();
        }

        /// <summary>
        /// Words use a separate CreateWords dialog instead of a tab of the shared Create dialog.
        /// </summary>
        private static void OnShowCreateWordsDialog()
        {
            GetVM().Mode.Mode = UIModes.None;
            GetVM().DialogStates.CreateWords.ShowDialog(true);
        }

        private static bool CanShowImportDialog { get { return GetVM().Transport.IsStopped; } }

        private static void OnShowImportDialog()
        {
            // Both conditions are re-checked because Execute can be reached without a prior
            // CanExecute call; if either fails, the licence activation dialog is shown instead.
            if (CanShowImportDialog && IsImportLicenced())
            {
                GetVM().Mode.Mode = UIModes.None;

                // The chosen path is handed to the private ImportObject command, which runs
                // OnImportObject to route it by extension.
                var dialog = new OpenFileDialogData
                {
                    Filters = new[]
                    {
                        FileDialogData.GetLocalisedFilter("UIImportDialog","FILEFILTER_MODEL","*.ase","*.fbx"),
                        FileDialogData.GetLocalisedFilter("UIImportDialog","FILEFILTER_ALL","*.*"),
                    },
                    OpenCommand = ImportObject,
                };
                // This call passes no argument, unlike the view model dialogs shown elsewhere in
                // this class with ShowDialog(true).
                dialog.ShowDialog();
            }
            else
            {
                GetVM().DialogStates.LicenseActivation.ShowDialog(true);
            }
        }

        /// <summary>
        /// Dispatches a picked file by extension. For example "Tree.FBX" lowers to ".fbx" and opens
        /// the FBX import dialog, while "Tree.obj" matches no case and produces the unknown-format
        /// message.
        /// </summary>
        private static void OnImportObject(String fileName)
        {
            // The licence is checked again because the import command can be executed without the
            // dialog having gone through OnShowImportDialog.
            if (IsImportLicenced())
            {
                // The flag records only whether a known extension matched; no materials dialog is
                // opened from it.
                Boolean showMaterialsDialog = false;
                // A blank or null path is ignored silently, without any error message.
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    // Lower-casing makes the match case-insensitive; a name with no extension
                    // yields an empty string and falls through to the error.
                    String extension = Path.GetExtension(fileName).ToLowerInvariant();
                    switch (extension)
                    {
                        case ".ase":
                            ShowImportAseDialog(fileName);
                            showMaterialsDialog = true;
                            break;
                        case ".fbx":
                            ShowImportFbxDialog(fileName);
                            showMaterialsDialog = true;
                            break;
                    }
                    if (!showMaterialsDialog)
                    {
                        // The message is the localised unknown-format text shown as an
                        // informational dialog.
                        GarvelixViewModel.Instance.ShowErrorDialog(ApiManager.Localise("ErrorCodes", "ECC_UnknownFormat", 4096), ErrorID.Info_Message, null, null, -1, null);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the path on the shared ImportAse dialog state before showing it, so the dialog
        /// reads the file the user just picked.
        /// </summary>
        private static void ShowImportAseDialog(String fileName)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                ImportAseDialogData dialog = GetVM().DialogStates.ImportAse;
                dialog.FileName = fileName;
                dialog.ShowDialog(true);
            }
        }

        /// <summary>
        /// Same as the ASE path, but it also re-checks the import licence before opening the FBX
        /// dialog.
        /// </summary>
        private static void ShowImportFbxDialog(String fileName)
        {
            if (!string.IsNullOrWhiteSpace(fileName) && IsImportLicenced())
            {
                ImportFbxDialogData dialog = GetVM().DialogStates.ImportFbx;
                dialog.FileName = fileName;
                dialog.ShowDialog(true);
            }
        }

        /// <summary>
        /// Returns true when any one of the four import features is licensed; every import entry
        /// point in this class relies on this single check.
        /// </summary>
        private static Boolean IsImportLicenced()
        {
            return ApiManager.IsFeatureLicenced(FeatureTypeID.Import_Ase)
                || ApiManager.IsFeatureLicenced(FeatureTypeID.Import_CollisionObject)
                || ApiManager.IsFeatureLicenced(FeatureTypeID.Import_CollisionGeometry)
                || ApiManager.IsFeatureLicenced(FeatureTypeID.Import_FBX);
        }

        /// <summary>
        /// The welcome, keyboard help and about dialogs are created new on each call, unlike the
        /// dialogs kept on DialogStates, which are reused.
        /// </summary>
        private static void OnShowWelcomeDialog()
        {
            WelcomeDialogData dialog = new WelcomeDialogData();
            dialog.ShowDialog(true);
        }

        private static void OnShowKeyboardHelpDialog()
        {
            KeyboardHelpDialogData dialog = new KeyboardHelpDialogData();
            dialog.ShowDialog(true);
        }

        private static void OnShowAboutDialog()
        {
            AboutDialogData dialog = new AboutDialogData();
            dialog.ShowDialog(true);
        }

        /// <summary>
        /// A new scene can be started only while the transport is stopped.
        /// </summary>
        private static bool CanShowNewSceneDialog { get { return GetVM().Transport.IsStopped; } }

        /// <summary>
        /// With unsaved changes the user chooses between saving first, discarding and continuing,
        /// or cancelling; with none, the new scene dialog opens straight away.
        /// </summary>
        private static void OnShowNewSceneDialog()
        {
            if (GetVM().SetFile.HasChanges)
                new ConfirmationDialogData
                {
                    // The New button carries its own predicate, so it is disabled if the transport
                    // starts while the confirmation is open.
                    Title = "[UIConfirmNewSceneDialog]TITLE",
                    Text = new[] { "[UIConfirmNewSceneDialog]LABEL_TEXT" },
                    Commands = new ICommand[]
                    {
                        new ButtonCommand { Label = "[UIConfirmNewSceneDialog]BUTTON_SAVE", Command = new DelegateCommand(OnSaveSetThenShowNewSceneDialog) },
                        new ButtonCommand { Label = "[UIConfirmNewSceneDialog]BUTTON_NEW", Command = new DelegateCommand(OnConfirmShowNewSceneDialog, () => CanShowNewSceneDialog) },
                        new ButtonCommand { Label = "[UIConfirmNewSceneDialog]BUTTON_CANCEL", IsCancel = true, IsDefault = true }
                    }
                }.ShowDialog(true);
            else
                OnConfirmShowNewSceneDialog();
        }

        /// <summary>
        /// After a successful save this re-enters OnShowNewSceneDialog, which checks HasChanges
        /// again before opening the new scene dialog.
        /// </summary>
        private static void OnSaveSetThenShowNewSceneDialog()
        {
            GetVM().AddPostSaveAction(success => { if (success) OnShowNewSceneDialog(); });
            OnSaveSet(null);
        }

        private static void OnConfirmShowNewSceneDialog()
        {
            // Opens the shared NewScene dialog state; it is reached either directly or from a
            // confirmation button.
            GetVM().DialogStates.NewScene.ShowDialog(true);
        }

        /// <summary>
        /// Same check as the other scene dialogs, expressed through the IsTransportStopped helper.
        /// </summary>
        private static bool CanShowOpenSceneDialog { get { return IsTransportStopped; } }

        private static void OnShowOpenSceneDialog()
        {
            // Mirrors the new-scene flow: unsaved changes ask save, open or cancel; otherwise the
            // open dialog appears immediately.
            if (GetVM().SetFile.HasChanges)
                new ConfirmationDialogData
                {
                    Title = "[UIConfirmOpenSceneDialog]TITLE",
                    Text = new[] { "[UIConfirmOpenSceneDialog]LABEL_TEXT" },
                    Commands = new ICommand[]
                    {
                        new ButtonCommand { Label = "[UIConfirmOpenSceneDialog]BUTTON_SAVE", Command = new DelegateCommand(OnSaveSetThenShowOpenSceneDialog) },
                        new ButtonCommand { Label = "[UIConfirmOpenSceneDialog]BUTTON_OPEN", Command = new DelegateCommand(OnConfirmShowOpenSceneDialog, () => CanShowOpenSceneDialog) },
                        new ButtonCommand { Label = "[UIConfirmOpenSceneDialog]BUTTON_CANCEL", IsCancel = true, IsDefault = true }
                    }
                }.ShowDialog(true);
            else
                OnConfirmShowOpenSceneDialog();
        }

        private static void OnSaveSetThenShowOpenSceneDialog()
        {
            // A successful save leads back into OnShowOpenSceneDialog, which reads HasChanges
            // again before showing the file picker.
            GetVM().AddPostSaveAction(success => { if (success) OnShowOpenSceneDialog(); });
            OnSaveSet(null);
        }

        /// <summary>
        /// Picks the initial folder from the current scene, then the last used file, then the
        /// Documents folder. For example, with no current file and a last file "C:\Scenes\a.set",
        /// the picker starts in "C:\Scenes".
        /// </summary>
        private static void OnConfirmShowOpenSceneDialog()
        {
            string fileName = GetVM().SetFile.FileName;
            string directory = Path.GetDirectoryName(fileName);

            if (string.IsNullOrWhiteSpace(fileName))
            {
                fileName = GetVM().SetFile.LastFileName;
                directory = Path.GetDirectoryName(fileName);
            }

            // Both names blank means nothing has been opened or saved yet, so the picker starts in
            // the user's Documents folder.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                directory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }

            // The picked path is passed as a string to LoadSet, which loads it and records it as
            // recently used.
            var dialog = new OpenFileDialogData
            {
                InitialDirectory = directory,
                Filters = new[]
                {
                    FileDialogData.GetLocalisedFilter("UIOpenSceneDialog","FILEFILTER_SET","*.set"),
                    FileDialogData.GetLocalisedFilter("UIOpenSceneDialog","FILEFILTER_ALL","*.*"),
                },
                OpenCommand = LoadSet,
            };
            dialog.ShowDialog();
        }

        private static bool CanShowSaveSceneAsDialog { get { return GetVM().Transport.IsStopped; } }

        /// <summary>
        /// Both beta and non-beta paths end in OnConfirmShowSaveSceneAsDialog; beta only adds one
        /// acknowledgement step first.
        /// </summary>
        private static void OnShowSaveSceneAsDialog()
        {
            // in beta we show a warning that scenes cannot be shared yet
            if (GarvelixViewModel.Instance.IsBeta)
            {
                // The single OK button is both default and cancel and carries the continue
                // command, so acknowledging the warning leads on to the save-as dialog.
                var dialog = new ConfirmationDialogData
                {
                    Title = "[UIConfirmSaveSceneDialog]TITLE_BETA",
                    Text = new[] { "[UIConfirmSaveSceneDialog]LABEL_BETA" },
                    Commands = new ICommand[]
                    {
                        new ButtonCommand { Label = "[UIConfirmSaveSceneDialog]BUTTON_OK", IsCancel = true, IsDefault = true , Command = new DelegateCommand(()=>{ OnConfirmShowSaveSceneAsDialog();})},
                    }
                };
                dialog.ShowDialog(true);
            }
            else
            {
                OnConfirmShowSaveSceneAsDialog();
            }
        }

        /// <summary>
        /// An unsaved scene defaults to "Garvelix.set" in the Documents folder. A saved scene
        /// defaults to its own name and folder.
        /// </summary>
        private static void OnConfirmShowSaveSceneAsDialog()
        {
            // The name and folder are split from the current scene file and used as the picker
            // defaults.
            String fileName = GetVM().SetFile.FileName;
            String defaultFilename = Path.GetFileName(fileName);
            String directory = Path.GetDirectoryName(fileName);

            if (String.IsNullOrWhiteSpace(fileName))
            {
                defaultFilename = "Garvelix.set";
                directory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }

            // DefaultExtension makes a typed name without an extension come back as a .set file,
            // and the result goes to ConfirmSaveSet so it is saved without re-entering the beta
            // redirect.
            var dialog = new SaveFileDialogData
            {
                DefaultFileName = defaultFilename,
                DefaultExtension = "set",
                InitialDirectory = directory,
                Filters = new[]
                {
                    FileDialogData.GetLocalisedFilter("UIOpenSceneDialog","FILEFILTER_SET","*.set"),
                    FileDialogData.GetLocalisedFilter("UIOpenSceneDialog","FILEFILTER_ALL","*.*"),
                },
                SaveCommand = ConfirmSaveSet,
            };
            dialog.ShowDialog();
        }
        #endregion

        /// <summary>
        /// Options can be opened only while the transport is stopped; a fresh options dialog object
        /// is created each time.
        /// </summary>
        private static bool CanShowOptionsDialog { get { return GetVM().Transport.IsStopped; } }

        private static void OnShowOptionsDialog()
        {
            var dialog = new OptionsDialogData();
            dialog.ShowDialog(true);
        }

        /// <summary>
        /// Low memory disables editing for any actor; otherwise the actor's own CanShowEditDialog
        /// flag decides, and a null actor is rejected.
        /// </summary>
        private static bool CanShowEditActorDialog(Actor actor)
        {
            if (IsLowMemory)
                return false;

            return actor != null && actor.CanShowEditDialog;
        }

        /// <summary>
        /// Repeats the memory and actor checks because Execute can run without the predicate having
        /// been queried.
        /// </summary>
        private static void OnShowEditActorDialog(Actor actor)
        {
            if (GetVM().Memory.IsLowMemory)
                return;

            if (actor != null && actor.CanShowEditDialog)
                actor.ShowEditDialog();
        }

        /// <summary>
        /// Disabled in DirectCameraCuts mode; otherwise enabled only while the user has not already
        /// chosen to show the cameras dialog.
        /// </summary>
        private static bool CanShowAllCamerasDialog
        {
            get
            {
                if (GetVM().Mode.Mode == UIModes.DirectCameraCuts)
                    return false; // forced on normally
                else
                    return !GetVM().DialogStates.AllCameras.IsUserShown;
            }
        }

        /// <summary>
        /// The hide counterpart is enabled only while the user has the dialog shown, outside
        /// DirectCameraCuts mode.
        /// </summary>
        private static bool CanHideAllCamerasDialog
        {
            get
            {
                if (GetVM().Mode.Mode == UIModes.DirectCameraCuts)
                    return false; // forced on normally
                else
                    return GetVM().DialogStates.AllCameras.IsUserShown;
            }
        }

        /// <summary>
        /// These only flip the user's preference flag; the dialog state decides what is actually
        /// displayed.
        /// </summary>
        private static void OnShowAllCamerasDialog() { GetVM().DialogStates.AllCameras.IsUserShown = true; }
        private static void OnHideAllCamerasDialog() { GetVM().DialogStates.AllCameras.IsUserShown = false; }
        /// <summary>
        /// For the scene and render layers dialogs, show and hide read the same IsVisible flag with
        /// opposite results, so exactly one of each pair is enabled.
        /// </summary>
        private static bool CanShowSceneDialog { get { return !GetVM().DialogStates.Scene.IsVisible; } }
        private static bool CanHideSceneDialog { get { return GetVM().DialogStates.Scene.IsVisible; } }
        private static void OnShowSceneDialog() { GetVM().DialogStates.Scene.ShowDialog(true); }
        private static void OnHideSceneDialog() { GetVM().DialogStates.Scene.HideDialog(); }
        private static bool CanShowRenderLayersDialog { get { return !GetVM().DialogStates.RenderLayers.IsVisible; } }
        private static bool CanHideRenderLayersDialog { get { return GetVM().DialogStates.RenderLayers.IsVisible; } }

        /// <summary>
        /// Opening render layers requires the IsPlayPlus licence; without it the licence activation
        /// dialog is shown instead, while hiding needs no licence check.
        /// </summary>
        private static void OnShowRenderLayersDialog()
        {
            if (GarvelixViewModel.Instance.Licence.IsPlayPlus)
                GetVM().DialogStates.RenderLayers.ShowDialog(true);
            else
                GetVM().DialogStates.LicenseActivation.ShowDialog(true);
        }
        private static void OnHideRenderLayersDialog() { GetVM().DialogStates.RenderLayers.HideDialog(); }
        private static bool CanShowEasterEggsDialog { get { return !IsLowMemory; } }

        /// <summary>
        /// Clears the UI mode and opens a freshly created dialog object on every call.
        /// </summary>
        private static void OnShowEasterEggDialog()
        {
            GetVM().Mode.Mode = UIModes.None;
            var dialog = new EasterEggsDialogData();
            dialog.ShowDialog(true);
        }
        /// <summary>
        /// Always enabled, so licence activation stays reachable whatever the transport or memory
        /// state.
        /// </summary>
        public static bool CanShowLicenseActivationDialog { get { return true; } }

        private static void OnShowLicenseActivationDialog()
        {
            GetVM().DialogStates.LicenseActivation.ShowDialog(true);
        }
        /// <summary>
        /// Content packs need both a stopped transport and enough memory.
        /// </summary>
        private static bool CanShowContentPacksDialog { get { return IsTransportStopped && !IsLowMemory; } }

        /// <summary>
        /// Clears the UI mode first, then shows content packs for an IsPlayPlus licence or licence
        /// activation otherwise.
        /// </summary>
        private static void OnShowContentPacksDialog()
        {
            GetVM().Mode.Mode = UIModes.None;

            if (GarvelixViewModel.Instance.Licence.IsPlayPlus)
                GetVM().DialogStates.ContentPacks.ShowDialog(true);
            else
                GetVM().DialogStates.LicenseActivation.ShowDialog(true);
        }

        /// <summary>
        /// The timeline can be entered only while stopped and not low on memory.
        /// </summary>
        private static bool CanShowTimeline { get { return IsTransportStopped && !IsLowMemory; } }
        /// <summary>
        /// Leaving the timeline is always allowed once it is active; entering it uses the same rule
        /// as ShowTimeline.
        /// </summary>
        private static bool CanToggleTimeline { get { return GetVM().Mode.Mode == UIModes.Timeline ? true : CanShowTimeline; } }

        private static void OnShowTimeline()
        {
            GetVM().Mode.Mode = UIModes.Timeline;
        }

        /// <summary>
        /// Any mode other than Timeline is replaced by Timeline; only Timeline itself switches back
        /// to None.
        /// </summary>
        private static void OnToggleTimeline()
        {
            if (GetVM().Mode.Mode == UIModes.Timeline)
                GetVM().Mode.Mode = UIModes.None;
            else
                GetVM().Mode.Mode = UIModes.Timeline;
        }

        /// <summary>
        /// Only memory gates this; a scene without cameras is handled inside the action.
        /// </summary>
        private static bool CanShowMakeVideoDialog { get { return !IsLowMemory; } }

        /// <summary>
        /// With no cameras the user is offered to create one through CreateCamera; video mode is
        /// entered only on a later call, once a camera exists.
        /// </summary>
        private static void OnShowMakeVideoDialog()
        {
            if (GetVM().Actors.Cameras.IsEmpty())
                new ConfirmationDialogData
                {
                    Title = "[UIMakeVideoNoCamerasDialog]TITLE",
                    Text = new[] { "[UIMakeVideoNoCamerasDialog]LABEL_NO_CAMERAS" },
                    Commands = new ICommand[]
                    {
                        new ButtonCommand { Label = "[UIMakeVideoNoCamerasDialog]BUTTON_CREATE", IsDefault = true, Command = CreateCamera },
                        new ButtonCommand { Label = "[UIMakeVideoNoCamerasDialog]BUTTON_CANCEL", IsCancel = true }
                    }
                }.ShowDialog(true);
            else
                GetVM().Mode.Mode = UIModes.Video;
        }

        /// <summary>
        /// Uploading needs enough memory and a video file name ending in .avi, compared
        /// case-insensitively. For example "clip.AVI" passes while "clip.mp4" or an empty name does
        /// not.
        /// </summary>
        private static bool CanShowUploadVideoDialog
        {
            get
            {
                if (IsLowMemory)
                    return false;

                String fileName = GetVM().VideoFileName;
                if (String.IsNullOrWhiteSpace(fileName) || Path.GetExtension(fileName).ToLower() != ".avi")
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Only switches to the upload mode; the file itself is read from VideoFileName by whatever
        /// handles that mode.
        /// </summary>
        private static void OnShowUploadVideoDialog()
        {
            GetVM().Mode.Mode = UIModes.Upload;
        }

        // With boolean parameters we will handle the simple clicking but we will handle any command parameters inside.
        private static bool CanLoadSet(object parameter)
        {
            // A preset is loadable when it carries a non-blank file name; a string is loadable
            // when it is non-blank; null or any other type is rejected.
            if (parameter is PresetSceneItem)
            {
                PresetSceneItem item = (PresetSceneItem)parameter;
                if (!string.IsNullOrWhiteSpace(item.FileName))
                    return true;
            }
            else if (parameter is string)
            {
                string item = (string)parameter;
                if (!string.IsNullOrWhiteSpace(item))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Routes by parameter type. A preset can show licence activation, load online by its ID,
        /// or load a local file, and only the local file is added to recently used scenes.
        /// </summary>
        private static void OnLoadSet(object parameter)
        {
            // If the command came from a preset scene control then a scene object will be passed
            // otherwise a string may be passed for into from e.g. the open dialog.
            if (parameter is PresetSceneItem)
            {
                PresetSceneItem item = (PresetSceneItem)parameter;
                // The file name is required even for online presets, matching CanLoadSet, although
                // the online load uses only the ID.
                if (!string.IsNullOrWhiteSpace(item.FileName))
                {
                    if (item.IsUnavailable)
                    {
                        GetVM().DialogStates.LicenseActivation.ShowDialog(true);
                    }
                    else if (item.IsOnline)
                    {
                        ApiManager.LoadOnlineSet(item.ID);
                    }
                    else
                    {
                        // A local preset loads by path with the same true argument that every
                        // LoadSet call in this class passes, and it is then recorded as a recent
                        // scene.
                        ApiManager.LoadSet(item.FileName, true);
                        GetVM().RecentlyUsed.AddScene(item.FileName);
                    }
                }
            }
            else if (parameter is string)
            {
                string fileName = (string)parameter;
                // A blank path does nothing, so cancelling or failing to pick in the open dialog
                // loads nothing.
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    ApiManager.LoadSet(fileName, true);

                    // The database's empty scene is loaded like any other file but kept out of the
                    // recently used list.
                    if (fileName != GetVM().Database.EmptyScene.FileName)
                    {
                        GetVM().RecentlyUsed.AddScene(fileName);
                    }
                }
            }
        }

        /// <summary>
        /// The file name parameter is ignored; saving depends only on the transport being stopped.
        /// </summary>
        private static bool CanSaveSet(string fileName)
        {
            if (!IsTransportStopped)
                return false;

            return true;
        }

        /// <summary>
        /// In beta every save, even of an already-named scene, goes through the save-as dialog and
        /// its warning; otherwise it saves directly.
        /// </summary>
        private static void OnSaveSet(String fileName)
        {
            // in beta we show a warning that scenes cannot be shared yet
            if (GarvelixViewModel.Instance.IsBeta)
            {
                OnShowSaveSceneAsDialog();
            }
            else
            {
                OnConfirmSaveSet(fileName);
            }
        }

        /// <summary>
        /// A null or blank name means the current scene file; if the scene has never been saved
        /// either, the save-as dialog is shown and no save happens in this call.
        /// </summary>
        private static void OnConfirmSaveSet(String fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                fileName = GarvelixViewModel.Instance.SetFile.FileName;
            if (string.IsNullOrWhiteSpace(fileName))
            {
                OnShowSaveSceneAsDialog();
                return;
            }

            // On a save the path is always written as a recent scene, whether it came from the
            // parameter or from the current scene file.
            ApiManager.SaveSet(fileName, true);
            GetVM().RecentlyUsed.AddScene(fileName);
        }

        /// <summary>
        /// A null style is rejected, and low memory disables character creation for every style.
        /// </summary>
        private static bool CanCreateCharacter(CharacterStyle style)
        {
            if (IsLowMemory)
                return false;

            return style != null;
        }

        /// <summary>
        /// Unavailable styles lead to licence activation; available ones spawn with a random
        /// visible default profile for that style, or with empty profile data if none exists.
        /// </summary>
        private static void OnCreateCharacter(CharacterStyle style)
        {
            if (style != null)
            {
                if (style.IsUnavailable)
                {
                    GetVM().DialogStates.LicenseActivation.ShowDialog(true);
                }
                else
                {
                    //create small amount of info for input
                    IEnumerable<Garvelix.Services.Data.Character.DefaultProfile> profiles =
                        ServiceManager.Service.CharacterDefaultProfiles.Where(p => p.StyleID == style.ID && p.IsVisible);
                    // The Where query is deferred, so Count and ElementAt each enumerate the
                    // profile list again.
                    int count = profiles.Count();
                    String profileData = String.Empty;
                    if (count > 0)
                    {
                        // Random.Next(n) returns 0 to n-1; with three matching profiles the index
                        // is 0, 1 or 2. A new Random is created for each spawn.
                        int index = (new Random()).Next(profiles.Count());
                        profileData = profiles.ElementAt(index).Profile.Data;
                    }
                    ApiManager.SpawnCharacter(style.ID, profileData);
                }
            }
        }

        /// <summary>
        /// Same shape as the other create predicates: low memory disables it, otherwise any
        /// non-null item is allowed.
        /// </summary>
        private static bool CanCreateProp(PropItem item)
        {
            if (IsLowMemory)
                return false;

            return item != null;
        }

        /// <summary>
        /// Unavailable props open licence activation; online props spawn by ID and are not added to
        /// recents, while local props spawn and are recorded.
        /// </summary>
        private static void OnCreateProp(PropItem item)
        {
            if (item != null)
            {
                if (item.IsUnavailable)
                {
                    GetVM().DialogStates.LicenseActivation.ShowDialog(true);
                }
                else if (item.IsOnline)
                {
                    ApiManager.SpawnOnlineProp(item.ID);
                }
                else
                {
                    ApiManager.SpawnProp(item.ID);

                    GetVM().RecentlyUsed.AddProp(item.ID);
                }
            }
        }

        private static bool CanCreateBackdrop(BackdropItem item)
        {
            if (IsLowMemory)
                return false;

            return item != null;
        }

        /// <summary>
        /// Backdrops have no availability or online branch; the item is spawned and its ID recorded
        /// through the recently used prop list.
        /// </summary>
        private static void OnCreateBackdrop(BackdropItem item)
        {
            if (item != null)
            {
                ApiManager.SpawnBackdrop(item.ID);

                GetVM().RecentlyUsed.AddProp(item.ID);
            }
        }

        private static bool CanCreateEffect(EffectItem item)
        {
            if (IsLowMemory)
                return false;

            return item != null;
        }

        /// <summary>
        /// Unavailable effects open licence activation instead of spawning; effects are not
        /// recorded as recently used.
        /// </summary>
        private static void OnCreateEffect(EffectItem item)
        {
            if (item != null)
            {
                if (item.IsUnavailable)
                {
                    GetVM().DialogStates.LicenseActivation.ShowDialog(true);
                }
                else
                {
                    ApiManager.SpawnEffect(item.ID);
                }
            }
        }

        private static bool CanCreateLight(LightItem item)
        {
            if (IsLowMemory)
                return false;

            return item != null;
        }

        /// <summary>
        /// Lights follow the effect pattern: licence activation for unavailable items, otherwise a
        /// spawn by ID with no recents entry.
        /// </summary>
        private static void OnCreateLight(LightItem item)
        {
            if (item != null)
            {
                if (item.IsUnavailable)
                {
                    GetVM().DialogStates.LicenseActivation.ShowDialog(true);
                }
                else
                {
                    ApiManager.SpawnLight(item.ID);
                }
            }
        }

        /// <summary>
        /// Cameras need no item, so memory is the only condition.
        /// </summary>
        private static bool CanCreateCamera
        {
            get
            {
                if (IsLowMemory)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Also reached from the make-video dialog's create button when the scene has no cameras.
        /// </summary>
        private static void OnCreateCamera()
        {
            ApiManager.SpawnCamera();
        }

        /// <summary>
        /// A favourite needs a non-null value and enough memory to be spawned.
        /// </summary>
        private static bool CanCreateFavourite(Favourite favourite)
        {
            if (IsLowMemory)
                return false;

            return favourite != null;
        }

        /// <summary>
        /// The favourite's type, ID and label are all passed to the API, so the spawned actor is
        /// created from the stored favourite.
        /// </summary>
        private static void OnCreateFavourite(Favourite favourite)
        {
            if (favourite != null)
            {
                ApiManager.SpawnFavourite(favourite.TypeID, favourite.ID, favourite.Label);
            }
        }

        /// <summary>
        /// Selection changes are blocked while the transport runs; the actions themselves do not
        /// re-check it.
        /// </summary>
        private static bool CanSelectAll { get { return IsTransportStopped; } }

        private static void OnSelectAll()
        {
            GetVM().Actors.SelectAll();
        }

        private static bool CanSelectNone { get { return IsTransportStopped; } }

        private static void OnSelectNone()
        {
            GetVM().Actors.SelectNone();
        }

        /// <summary>
        /// Deleting requires a stopped transport plus the actor's CanDelete flag; a null chosen
        /// actor disables the command.
        /// </summary>
        private static bool CanDeleteActor(Actor actor)
        {
            if (!IsTransportStopped)
                return false;

            return actor != null && actor.CanDelete;
        }

        /// <summary>
        /// The action repeats the predicate's checks because Execute can be invoked without
        /// CanExecute being consulted first.
        /// </summary>
        private static void OnDeleteActor(Actor actor)
        {
            if (!IsTransportStopped)
                return;

            if (actor != null && actor.CanDelete)
                actor.Delete();
        }

        /// <summary>
        /// Group, ungroup, lock, unlock, cut and copy below all follow this shape: a stopped
        /// transport and the matching actor flag are required.
        /// </summary>
        private static bool CanGroupActor(PhysicalActor actor)
        {
            if (!IsTransportStopped)
                return false;

            return actor != null && actor.CanGroup;
        }

        /// <summary>
        /// Re-checks the transport and the CanGroup flag before grouping, as the other actor
        /// actions do.
        /// </summary>
        private static void OnGroupActor(PhysicalActor actor)
        {
            if (!IsTransportStopped)
                return;

            if (actor != null && actor.CanGroup)
                actor.Group();
        }

        private static bool CanUngroupActor(PhysicalActor actor)
        {
            if (!IsTransportStopped)
                return false;

            return actor != null && actor.CanUngroup;
        }

        private static void OnUngroupActor(PhysicalActor actor)
        {
            if (!IsTransportStopped)
                return;

            if (actor != null && actor.CanUngroup)
                actor.Ungroup();
        }

        private static bool CanLockActor(PhysicalActor actor)
        {
            if (!IsTransportStopped)
                return false;

            return actor != null && actor.CanLock;
        }

        private static void OnLockActor(PhysicalActor actor)
        {
            if (!IsTransportStopped)
                return;

            if (actor != null && actor.CanLock)
                actor.Lock();
        }

        private static bool CanUnlockActor(PhysicalActor actor)
        {
            if (!IsTransportStopped)
                return false;

            return actor != null && actor.CanUnlock;
        }

        private static void OnUnlockActor(PhysicalActor actor)
        {
            if (!IsTransportStopped)
                return;

            if (actor != null && actor.CanUnlock)
                actor.Unlock();
        }

        /// <summary>
        /// Cut and copy need a stopped transport but, unlike paste, not enough memory.
        /// </summary>
        private static bool CanCutActor(PhysicalActor actor)
        {
            if (!IsTransportStopped)
                return false;

            return actor != null && actor.CanCut;
        }

        private static void OnCutActor(PhysicalActor actor)
        {
            if (!IsTransportStopped)
                return;

            if (actor != null && actor.CanCut)
                actor.Cut();
        }

        private static bool CanCopyActor(PhysicalActor actor)
        {
            if (!IsTransportStopped)
                return false;

            return actor != null && actor.CanCopy;
        }

        private static void OnCopyActor(PhysicalActor actor)
        {
            if (!IsTransportStopped)
                return;

            if (actor != null && actor.CanCopy)
                actor.Copy();
        }

        /// <summary>
        /// Paste needs enough memory, a stopped transport and content on the view model's
        /// clipboard.
        /// </summary>
        private static bool CanPaste()
        {
            if (IsLowMemory)
                return false;

            if (!IsTransportStopped)
                return false;

            return GetVM().Clipboard.CanPaste;
        }

        /// <summary>
        /// Guards only on the transport before asking the clipboard to paste.
        /// </summary>
        private static void OnPaste()
        {
            if (!IsTransportStopped)
                return;

            GetVM().Clipboard.Paste();
        }

        /// <summary>
        /// Undo and redo both need a stopped transport plus the undo buffer's own availability.
        /// </summary>
        private static bool CanUndo()
        {
            if (!IsTransportStopped)
                return false;

            return GetVM().UndoBuffer.CanUndo;
        }

        private static void OnUndo()
        {
            if (!IsTransportStopped)
                return;

            GetVM().UndoBuffer.Undo();
        }

        private static bool CanRedo()
        {
            if (!IsTransportStopped)
                return false;

            return GetVM().UndoBuffer.CanRedo;
        }

        /// <summary>
        /// Reads Transport.IsStopped directly, which gives the same result as the
        /// IsTransportStopped helper used by Undo.
        /// </summary>
        private static void OnRedo()
        {
            if (!GetVM().Transport.IsStopped)
                return;

            GetVM().UndoBuffer.Redo();
        }

        /// <summary>
        /// The actor's own CanLookAt flag decides, with no transport or memory condition.
        /// </summary>
        private static bool CanLookAtActor(PhysicalActor actor)
        {
            return actor != null && actor.CanLookAt;
        }

        private static void OnLookAtActor(PhysicalActor actor)
        {
            if (actor != null && actor.CanLookAt)
                actor.LookAt();
        }

        /// <summary>
        /// Like look-at, move-to depends only on the actor and its CanMoveTo flag.
        /// </summary>
        private static bool CanMoveToActor(PhysicalActor actor)
        {
            return actor != null && actor.CanMoveTo;
        }

        private static void OnMoveToActor(PhysicalActor actor)
        {
            if (actor != null && actor.CanMoveTo)
                actor.MoveTo();
        }

        /// <summary>
        /// Toggling reads IsLit and writes its inverse; the explicit lit and unlit predicates below
        /// each enable only the command that would change the state.
        /// </summary>
        private static void OnToggleLitMode() { GetVM().ViewState.SetIsLit(!GetVM().ViewState.IsLit); }
        private static bool CanLitMode { get { return !GetVM().ViewState.IsLit; } }
        private static void OnLitMode() { GetVM().ViewState.SetIsLit(true); }
        private static bool CanUnlitMode { get { return GetVM().ViewState.IsLit; } }
        private static void OnUnlitMode() { GetVM().ViewState.SetIsLit(false); }
        /// <summary>
        /// The visibility pairs for cameras, effects, lights and invisible items each mirror one
        /// view state flag, so one command of each pair is enabled at a time.
        /// </summary>
        private static bool CanShowCameras { get { return !GetVM().ViewState.AreCamerasVisible; } }
        private static void OnShowCameras() { GetVM().ViewState.SetCamerasVisible(true); }
        private static bool CanHideCameras { get { return GetVM().ViewState.AreCamerasVisible; } }
        private static void OnHideCameras() { GetVM().ViewState.SetCamerasVisible(false); }
        private static bool CanShowEffects { get { return !GetVM().ViewState.AreEffectsVisible; } }
        private static void OnShowEffects() { GetVM().ViewState.SetEffectsVisible(true); }
        private static bool CanHideEffects { get { return GetVM().ViewState.AreEffectsVisible; } }
        private static void OnHideEffects() { GetVM().ViewState.SetEffectsVisible(false); }
        private static bool CanShowLights { get { return !GetVM().ViewState.AreLightsVisible; } }
        private static void OnShowLights() { GetVM().ViewState.SetLightsVisible(true); }
        private static bool CanHideLights { get { return GetVM().ViewState.AreLightsVisible; } }
        private static void OnHideLights() { GetVM().ViewState.SetLightsVisible(false); }
        private static bool CanShowInvisible { get { return !GetVM().ViewState.AreInvisibleVisible; } }
        private static void OnShowInvisible() { GetVM().ViewState.SetInvisibleVisible(true); }
        private static bool CanHideInvisible { get { return GetVM().ViewState.AreInvisibleVisible; } }
        private static void OnHideInvisible() { GetVM().ViewState.SetInvisibleVisible(false); }
        /// <summary>
        /// Snapping follows the same pattern on the scene state instead of the view state.
        /// </summary>
        private static bool CanEnableSnapping { get { return !GetVM().SceneState.IsSnapping; } }
        private static void OnEnableSnapping() { GetVM().SceneState.SetSnapping(true); }
        private static bool CanDisableSnapping { get { return GetVM().SceneState.IsSnapping; } }
        private static void OnDisableSnapping() { GetVM().SceneState.SetSnapping(false); }
        /// <summary>
        /// CanPrepare and CanDirect apply the same rule, and both are refreshed by
        /// RaiseCommandChanges on transport or memory changes.
        /// </summary>
        private static bool CanPrepare { get { return !IsLowMemory && IsTransportStopped; } }
        /// <summary>
        /// Each Prepare handler only sets the UI mode, replacing whatever mode was active.
        /// </summary>
        private static void OnPrepareAudio() { GetVM().Mode.Mode = UIModes.PrepareAudio; }
        private static void OnPrepareDialogue() { GetVM().Mode.Mode = UIModes.PrepareDialogue; }
        private static void OnPrepareSoundEffects() { GetVM().Mode.Mode = UIModes.PrepareSoundEffects; }
        private static void OnPrepareCameraCuts() { GetVM().Mode.Mode = UIModes.PrepareCameraCuts; }
        private static void OnPrepareCameraMovement() { GetVM().Mode.Mode = UIModes.PrepareCameraMovement; }
        private static void OnPrepareCharacterActions() { GetVM().Mode.Mode = UIModes.PrepareCharacterActions; }
        private static void OnPrepareCharacterProperties() { GetVM().Mode.Mode = UIModes.PrepareCharacterProperties; }
        private static void OnPrepareObjectProperties() { GetVM().Mode.Mode = UIModes.PrepareObjectProperties; }
        private static void OnPrepareObjectMovement() { GetVM().Mode.Mode = UIModes.PrepareObjectMovement; }
        private static bool CanDirect { get { return !IsLowMemory && IsTransportStopped; } }
        /// <summary>
        /// Each Direct handler likewise only sets its UI mode; DirectCameraCuts also disables the
        /// show and hide cameras dialog commands.
        /// </summary>
        private static void OnDirectDialogue() { GetVM().Mode.Mode = UIModes.DirectDialogue; }
        private static void OnDirectSoundEffects() { GetVM().Mode.Mode = UIModes.DirectSoundEffects; }
        private static void OnDirectCameraCuts() { GetVM().Mode.Mode = UIModes.DirectCameraCuts; }
        private static void OnDirectCameraMovement() { GetVM().Mode.Mode = UIModes.DirectCameraMovement; }
        private static void OnDirectCharacterEyesAndHead() { GetVM().Mode.Mode = UIModes.DirectCharacterEyesAndHead; }
        private static void OnDirectCharacterActions() { GetVM().Mode.Mode = UIModes.DirectCharacterActions; }
        private static void OnDirectCharacterMovement() { GetVM().Mode.Mode = UIModes.DirectCharacterMovement; }
        private static void OnDirectCharacterProperties() { GetVM().Mode.Mode = UIModes.DirectCharacterProperties; }
        private static void OnDirectObjectMovement() { GetVM().Mode.Mode = UIModes.DirectObjectMovement; }
        private static void OnDirectObjectProperties() { GetVM().Mode.Mode = UIModes.DirectObjectProperties; }
        /// <summary>
        /// An empty track list, or one where every track is at its default, makes reset
        /// unavailable.
        /// </summary>
        private static bool CanResetAllTracks { get { return GetVM().Tracks.AllTracks.Any(t => !t.IsDefault); } }

        /// <summary>
        /// Reset is confirmed first, with cancel as the default button, so pressing Enter does not
        /// reset anything.
        /// </summary>
        private static void OnResetAllTracks()
        {
            var dialog = new ConfirmationDialogData
            {
                Title = "[UIConfirmResetAllTracksDialog]TITLE",
                Text = new[] { "[UIConfirmResetAllTracksDialog]LABEL_TEXT" },
                Commands = new ICommand[]
                    {
                        new ButtonCommand { Label = "[UIConfirmResetAllTracksDialog]BUTTON_RESET", Command = new DelegateCommand(OnConfirmResetAllTracks) },
                        new ButtonCommand { Label = "[UIConfirmResetAllTracksDialog]BUTTON_CANCEL", IsCancel = true, IsDefault = true }
                    }
            };
            dialog.ShowDialog(true);
        }

        /// <summary>
        /// Runs only from the dialog's reset button and asks the API to reset all tracks.
        /// </summary>
        private static void OnConfirmResetAllTracks()
        {
            ApiManager.ResetAllTracks();
        }
        /// <summary>
        /// A sound is playable only if it is non-null and has a non-blank ID.
        /// </summary>
        public static bool CanPlaySound(Sound sound)
        {
            if (sound != null && !string.IsNullOrWhiteSpace(sound.ID))
                return true;

            return false;
        }

        /// <summary>
        /// Repeats the predicate's checks before asking the API to preview the sound by its ID.
        /// </summary>
        public static void OnPlaySound(Sound sound)
        {
            if (sound != null && !string.IsNullOrWhiteSpace(sound.ID))
            {
                ApiManager.PreviewSound(sound.ID);
            }
        }

        /// <summary>
        /// Stops playback through the API without inspecting any sound.
        /// </summary>
        public static void OnStopSound()
        {
            ApiManager.StopSound();
        }

        /// <summary>
        /// Test mode is toggled by writing the inverse of IsTestMode through SetTestMode, and the
        /// enable and disable predicates mirror that flag.
        /// </summary>
        public static void OnToggleTestMode() { GetVM().Mode.SetTestMode(!GetVM().Mode.IsTestMode); }
        public static bool CanEnableTestMode { get { return !GetVM().Mode.IsTestMode; } }
        public static void OnEnableTestMode() { GetVM().Mode.SetTestMode(true); }
        public static bool CanDisableTestMode { get { return GetVM().Mode.IsTestMode; } }
        public static void OnDisableTestMode() { GetVM().Mode.SetTestMode(false); }
        /// <summary>
        /// Validating is held on the scene state and uses the same mirrored enable and disable
        /// pair.
        /// </summary>
        public static bool CanEnableValidating { get { return !GetVM().SceneState.IsValidating; } }
        public static void OnEnableValidating() { GetVM().SceneState.SetValidating(true); }
        public static bool CanDisableValidating { get { return GetVM().SceneState.IsValidating; } }
        public static void OnDisableValidating() { GetVM().SceneState.SetValidating(false); }

        /// <summary>
        /// Chooses the regional licence page from IsChinese and starts it with Process.Start.
        /// </summary>
        public static void OnPurchaseUpgrade()
        {
            if (GarvelixViewModel.Instance.IsChinese)
                Process.Start("http://www.studio-cn.example/Licence");
            else
                Process.Start("http://www.studio.example/Licence");
        }

        /// <summary>
        /// Uses the same regional choice as the upgrade command for the tutorials page.
        /// </summary>
        public static void OnLaunchTutorials()
        {
            if (GarvelixViewModel.Instance.IsChinese)
                Process.Start("http://www.studio-cn.example/Tutorials");
            else
                Process.Start("http://www.studio.example/Tutorials");
        }

        /// <summary>
        /// Opens the regional forum page, again chosen by IsChinese.
        /// </summary>
        public static void OnLaunchForum()
        {
            if (GarvelixViewModel.Instance.IsChinese)
                Process.Start("http://www.studio-cn.example/bbs");
            else
                Process.Start("http://www.studio.example/Forum");
        }

        public static bool CanLaunchVideoJoiner
        {
            // The relative path is resolved against the process's current working directory, not
            // the executable's folder.
            get { return File.Exists("..\\VideoJoiner\\VideoJoiner.exe"); }
        }

        public static void OnLaunchVideoJoiner()
        {
            // Starts the joiner from the same relative path that the predicate checks.
            Process.Start("..\\VideoJoiner\\VideoJoiner.exe");
        }

        /// <summary>
        /// Saving a favourite requires the actor to report CanSaveFavourites.
        /// </summary>
        public static bool CanShowSaveFavouriteDialog(Actor actor)
        {
            return actor != null && actor.CanSaveFavourites;
        }

        /// <summary>
        /// The save dialog is prefilled with the actor's current label as the favourite name.
        /// </summary>
        public static void OnShowSaveFavouriteDialog(Actor actor)
        {
            if (actor != null)
            {
                var dialog = new SaveFavouriteDialogData
                {
                    Actor = actor,
                    Label = actor.Label,
                };
                dialog.ShowDialog(true);
            }
        }

        /// <summary>
        /// Renaming is allowed only for editable favourites.
        /// </summary>
        public static bool CanShowRenameFavouriteDialog(Favourite favourite)
        {
            return favourite != null && favourite.IsEditable;
        }

        /// <summary>
        /// The rename dialog starts from the favourite's existing label.
        /// </summary>
        public static void OnShowRenameFavouriteDialog(Favourite favourite)
        {
            if (favourite != null)
            {
                var dialog = new RenameFavouriteDialogData
                {
                    Favourite = favourite,
                    Label = favourite.Label,
                };
                dialog.ShowDialog(true);
            }
        }

        /// <summary>
        /// Deleting requires an editable favourite whose type is not ActorTypeID.None.
        /// </summary>
        public static bool CanShowDeleteFavouriteDialog(Favourite favourite)
        {
            return favourite != null && favourite.TypeID != ActorTypeID.None && favourite.IsEditable;
        }

        /// <summary>
        /// The action checks only for null; the type and editability rules are applied by the
        /// predicate.
        /// </summary>
        public static void OnShowDeleteFavouriteDialog(Favourite favourite)
        {
            if (favourite != null)
            {
                var dialog = new DeleteFavouriteDialogData
                {
                    Favourite = favourite
                };
                dialog.ShowDialog(true);
            }
        }

        ////////////////////////////////////////////////
        // Helper properties and methods

        private static GarvelixViewModel GetVM()
        {
            // In design mode this returns null instead of the singleton; every member of this
            // class reads view model state through it.
            return Utilities.IsInDesignMode ? null : GarvelixViewModel.Instance;
        }

        /// <summary>
        /// Shared memory gate used by most create, dialog and mode predicates.
        /// </summary>
        private static bool IsLowMemory
        {
            get { return GetVM().Memory.IsLowMemory; }
        }

        /// <summary>
        /// Shared transport gate used by the editing, selection and save predicates.
        /// </summary>
        private static bool IsTransportStopped
        {
            get { return GetVM().Transport.IsStopped; }
        }

        /// <summary>
        /// Returns the parameter cast to T when it is a T, and default(T) when it is null or of
        /// another type. For example, GetParameter&lt;string&gt;(5) returns null.
        /// </summary>
        private static T GetParameter<T>(object parameter, bool assert = true)
        {
            if (parameter != null)
            {
                if (assert && !Utilities.IsInDesignMode && !(parameter is T))
                    return default(T);

                if (parameter is T)
                    return (T)parameter;
            }

            return default(T);
        }

        private static bool ValidateParameter<T>(object parameter, bool assert = true)
        {
            // For reference types this is true only when the parameter is a non-null T.
            return GetParameter<T>(parameter, assert) != null;
        }
    }
}
