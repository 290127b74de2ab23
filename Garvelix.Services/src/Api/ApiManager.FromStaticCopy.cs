/*
 * Declares the callback slots of ApiManager.FromGarvelix: one static delegate field per callback,
 * grouped by name into engine start-up and ticking, input, textures, errors, editor flags, set
 * saving and loading, transport, render layers, actors, cameras, characters, tracks, blocks, typed
 * properties, palettes, sound, clipboard, progress, video, content packs and licence. Every field
 * is private and static, so there is a single set of handlers for the whole process, and only code
 * inside FromGarvelix can read or assign one. No field is initialised here, so each stays null
 * until assigned, and invoking an unassigned one throws NullReferenceException.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Garvelix;

namespace Garvelix.Services.Api
{
    public static partial class ApiManager
    {
        [StructLayout(LayoutKind.Sequential, Pack=4)] //Present to Pack=4 to allow compatibility with C API.
        public partial class FromGarvelix
        {
            /// <summary>
            /// Almost every field's type is named as the field name plus Delegate, so each
            /// callback's parameter list is fixed by that delegate type and not here. If a delegate
            /// is handed to unmanaged code as a function pointer, holding it in a static field
            /// stops the garbage collector from collecting it while native code may still call it.
            /// </summary>
            static OnInitialiseDelegate OnInitialise;
            static OnPostInitialiseDelegate OnPostInitialise;
            static OnExitDelegate OnExit;
            static OnTickDelegate OnTick;
            static OnTickDispatcherDelegate OnTickDispatcher;
            static OnRequestExitDelegate OnRequestExit;
            static OnInputDelegate OnInput;
            /// <summary>
            /// Unlike the On-prefixed notifications, SetEmptyTextureID, SetTextureData and
            /// SetSoundWaveData are named as actions that supply data.
            /// </summary>
            static SetEmptyTextureIDDelegate SetEmptyTextureID;
            static SetTextureDataDelegate SetTextureData;
            /// <summary>
            /// Plain assignment to one of these fields replaces any earlier handler. Only += would
            /// combine handlers into one multicast delegate.
            /// </summary>
            static OnErrorDelegate OnError;
            /// <summary>
            /// Each editor flag from memory through director driving has its own slot, so a handler
            /// for one flag is never called for another.
            /// </summary>
            static OnMemoryChangedDelegate OnMemoryChanged;
            static OnVideoFormatChangedDelegate OnVideoFormatChanged;
            static OnTestModeChangedDelegate OnTestModeChanged;
            static OnIsValidatingChangedDelegate OnIsValidatingChanged;
            static OnPosedChangedDelegate OnPosedChanged;
            static OnSnappingChangedDelegate OnSnappingChanged;
            static OnLitModeChangedDelegate OnLitModeChanged;
            static OnVisibilityChangedDelegate OnVisibilityChanged;
            static OnDirectorDrivingChangedDelegate OnDirectorDrivingChanged;
            /// <summary>
            /// Saving and Saved, and Loading and Loaded, pair up by name as before and after.
            /// Nothing in these declarations decides which one is invoked first.
            /// </summary>
            static OnSetChangedDelegate OnSetChanged;
            static OnSetSavingDelegate OnSetSaving;
            static OnSetSavedDelegate OnSetSaved;
            static OnSetLoadingDelegate OnSetLoading;
            static OnSetLoadedDelegate OnSetLoaded;
            /// <summary>
            /// These two slots are named as requests to show UI rather than as change
            /// notifications.
            /// </summary>
            static ShowMessageBoxDelegate ShowMessageBox;
            static ShowImportObjectDialogDelegate ShowImportObjectDialog;
            static OnTransportStateChangedDelegate OnTransportStateChanged;
            static OnTransportTimeChangedDelegate OnTransportTimeChanged;
            static OnTransportStartTimeChangedDelegate OnTransportStartTimeChanged;
            /// <summary>
            /// The end-time slot reuses the start-time delegate type, so both handlers must take
            /// the same parameters. Changing that delegate type changes both callbacks at once.
            /// </summary>
            static OnTransportStartTimeChangedDelegate OnTransportEndTimeChanged;
            /// <summary>
            /// The six render layer slots split add and remove from per-attribute changes to label,
            /// visibility, rendering and separate shadows.
            /// </summary>
            static OnRenderLayerAddedDelegate OnRenderLayerAdded;
            static OnRenderLayerRemovedDelegate OnRenderLayerRemoved;
            static OnRenderLayerLabelChangedDelegate OnRenderLayerLabelChanged;
            static OnRenderLayerVisibleChangedDelegate OnRenderLayerVisibleChanged;
            static OnRenderLayerRenderedChangedDelegate OnRenderLayerRenderedChanged;
            static OnRenderLayerSeparateShadowsChangedDelegate OnRenderLayerSeparateShadowsChanged;
            /// <summary>
            /// Actor slots cover spawning, initialising, deleting and per-attribute state changes,
            /// each with its own delegate type.
            /// </summary>
            static OnActorSpawnedDelegate OnActorSpawned;
            static OnActorInitialisedDelegate OnActorInitialised;
            static OnActorDeletedDelegate OnActorDeleted;
            static OnActorLabelChangedDelegate OnActorLabelChanged;
            static OnActorChoosableStateChangedDelegate OnActorChoosableStateChanged;
            static OnActorClipboardStateChangedDelegate OnActorClipboardStateChanged;
            static OnActorGroupStateChangedDelegate OnActorGroupStateChanged;
            static OnActorLockStateChangedDelegate OnActorLockStateChanged;
            static OnActorRenderLayerChangedDelegate OnActorRenderLayerChanged;
            static OnActorCanResetChangedDelegate OnActorCanResetChanged;
            /// <summary>
            /// The singular and plural chosen-actor slots are separate fields, so setting one does
            /// not set the other.
            /// </summary>
            static OnChosenActorChangedDelegate OnChosenActorChanged;
            static OnChosenActorsChangedDelegate OnChosenActorsChanged;
            static OnActorDrivingChangedDelegate OnActorDrivingChanged;
            static OnActorFavouritesChangedDelegate OnActorFavouritesChanged;
            static OnGroupStateChangedDelegate OnGroupStateChanged;
            static OnCameraTrackChangedDelegate OnCameraTrackChanged;
            static OnCameraTextureChangedDelegate OnCameraTextureChanged;
            static OnCameraRollChangedDelegate OnCameraRollChanged;
            /// <summary>
            /// Character slots report per-attribute changes, from eye and head placement through
            /// animation, dialogue and attached items.
            /// </summary>
            static OnCharacterInitialTalkingChangedDelegate OnCharacterInitialTalkingChanged;
            static OnCharacterEyePositionChangedDelegate OnCharacterEyePositionChanged;
            static OnCharacterEyeSizeChangedDelegate OnCharacterEyeSizeChanged;
            static OnCharacterHeadPositionChangedDelegate OnCharacterHeadPositionChanged;
            static OnCharacterHeadSpeedChangedDelegate OnCharacterHeadSpeedChanged;
            static OnCharacterHeadIsLockedChangedDelegate OnCharacterHeadIsLockedChanged;
            static OnCharacterAnimationStateChangedDelegate OnCharacterAnimationStateChanged;
            static OnCharacterActionStateChangedDelegate OnCharacterActionStateChanged;
            static OnCharacterDialogueChangedDelegate OnCharacterDialogueChanged;
            static OnCharacterLocomotionChangedDelegate OnCharacterLocomotionChanged;
            static OnCharacterAnimSetChangedDelegate OnCharacterAnimSetChanged;
            static OnCharacterItemAttachedDelegate OnCharacterItemAttached;
            /// <summary>
            /// Sound tracks have their own state and sound add and remove slots, separate from the
            /// general track slots.
            /// </summary>
            static OnTrackSpawnedDelegate OnTrackSpawned;
            static OnTrackDeletedDelegate OnTrackDeleted;
            static OnTrackStateChangedDelegate OnTrackStateChanged;
            static OnSoundTrackStateChangedDelegate OnSoundTrackStateChanged;
            static OnSoundTrackSoundAddedDelegate OnSoundTrackSoundAdded;
            static OnSoundTrackSoundRemovedDelegate OnSoundTrackSoundRemoved;
            static OnBlockSpawnedDelegate OnBlockSpawned;
            static OnBlockDeletedDelegate OnBlockDeleted;
            static OnBlockTimeChangedDelegate OnBlockTimeChanged;
            static OnBlockStateChangedDelegate OnBlockStateChanged;
            /// <summary>
            /// One spawn slot exists for each of eleven property value kinds. Void appears only
            /// here and has no matching value-changed slot.
            /// </summary>
            static OnBoolPropertySpawnedDelegate OnBoolPropertySpawned;
            static OnChoicePropertySpawnedDelegate OnChoicePropertySpawned;
            static OnColourPropertySpawnedDelegate OnColourPropertySpawned;
            static OnFloatPropertySpawnedDelegate OnFloatPropertySpawned;
            static OnRenderLayerPropertySpawnedDelegate OnRenderLayerPropertySpawned;
            static OnSoundPropertySpawnedDelegate OnSoundPropertySpawned;
            static OnStringPropertySpawnedDelegate OnStringPropertySpawned;
            static OnTexturePropertySpawnedDelegate OnTexturePropertySpawned;
            static OnTimePropertySpawnedDelegate OnTimePropertySpawned;
            static OnVectorPropertySpawnedDelegate OnVectorPropertySpawned;
            static OnVoidPropertySpawnedDelegate OnVoidPropertySpawned;
            /// <summary>
            /// Deletion, state and animation changes use one slot each, shared across all property
            /// kinds.
            /// </summary>
            static OnPropertyDeletedDelegate OnPropertyDeleted;
            static OnPropertyStateChangedDelegate OnPropertyStateChanged;
            static OnPropertyAnimationChangedDelegate OnPropertyAnimationChanged;
            /// <summary>
            /// Value-changed slots mirror the spawn slots kind for kind, ten in all.
            /// </summary>
            static OnBoolPropertyChangedDelegate OnBoolPropertyChanged;
            static OnChoicePropertyChangedDelegate OnChoicePropertyChanged;
            static OnColourPropertyChangedDelegate OnColourPropertyChanged;
            static OnFloatPropertyChangedDelegate OnFloatPropertyChanged;
            static OnRenderLayerPropertyChangedDelegate OnRenderLayerPropertyChanged;
            static OnSoundPropertyChangedDelegate OnSoundPropertyChanged;
            static OnStringPropertyChangedDelegate OnStringPropertyChanged;
            static OnTexturePropertyChangedDelegate OnTexturePropertyChanged;
            static OnTimePropertyChangedDelegate OnTimePropertyChanged;
            static OnVectorPropertyChangedDelegate OnVectorPropertyChanged;
            /// <summary>
            /// Scene, direct colour and direct texture palettes each have a distinct slot.
            /// </summary>
            static OnScenePaletteChangedDelegate OnScenePaletteChanged;
            static OnDirectColourPaletteChangedDelegate OnDirectColourPaletteChanged;
            static OnDirectTexturePaletteChangedDelegate OnDirectTexturePaletteChanged;
            static OnFavouritesChangedDelegate OnFavouritesChanged;
            /// <summary>
            /// Sound playback and sound recording each have their own start and stop slots.
            /// </summary>
            static OnSoundStartedDelegate OnSoundStarted;
            static OnSoundStoppedDelegate OnSoundStopped;
            static OnPlayingSoundChangedDelegate OnPlayingSoundChanged;
            static SetSoundWaveDataDelegate SetSoundWaveData;
            static OnSoundRecordingStartedDelegate OnSoundRecordingStarted;
            /// <summary>
            /// Recording progress has a slot of its own, between the recording start and stop
            /// slots.
            /// </summary>
            static OnSoundRecordingProgressDelegate OnSoundRecordingProgress;
            static OnSoundRecordingStoppedDelegate OnSoundRecordingStopped;
            static OnClipboardChangedDelegate OnClipboardChanged;
            static OnUndoBufferChangedDelegate OnUndoBufferChanged;
            /// <summary>
            /// Edit requests, right clicks and double clicks on actors arrive through three
            /// separate slots.
            /// </summary>
            static OnEditActorRequestDelegate OnEditActorRequest;
            static OnActorRightClickedDelegate OnActorRightClicked;
            static OnActorDoubleClickedDelegate OnActorDoubleClicked;
            static OnFoleySoundChangedDelegate OnFoleySoundChanged;
            /// <summary>
            /// Progress start and stop, and countdown ticks, are separate slots.
            /// </summary>
            static OnProgressStartedDelegate OnProgressStarted;
            static OnProgressStoppedDelegate OnProgressStopped;
            static OnCountdownTickDelegate OnCountdownTick;
            /// <summary>
            /// Video capture changes and upload completion each have a slot.
            /// </summary>
            static OnVideoCaptureChangedDelegate OnVideoCaptureChanged;
            static OnVideoUploadCompletedDelegate OnVideoUploadCompleted;
            /// <summary>
            /// DeclareContentPack is named as an action, while content pack state changes come
            /// through the following On-prefixed slot.
            /// </summary>
            static DeclareContentPackDelegate DeclareContentPack;
            static OnContentPackStateChangedDelegate OnContentPackStateChanged;
            static OnLicenceChangedDelegate OnLicenceChanged;
        }
    }
}
