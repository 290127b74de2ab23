/*
 * Holds the shared static state of the ApiManager partial class: one delegate field per kind of
 * callback, a counter, one FromGarvelix and one ToGarvelix instance, and a queue of deferred
 * actions. Each delegate field starts as an empty anonymous method, so it can be invoked straight
 * away and does nothing until a real handler is attached. All fields here are private and static,
 * so every part of ApiManager reads and writes the same single copy for as long as the type stays
 * loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Garvelix.Services.Api
{
	/// <summary>
	/// Public API manager.
	/// </summary>
	public static partial class ApiManager
	{
		/// <summary>
		/// An anonymous method written as delegate { }, with no parameter list, converts to any
		/// delegate type without out parameters, and because its body returns nothing, each
		/// delegate type used below must return void. Starting every field from this no-op means
		/// invoking it never throws NullReferenceException, as long as nothing later assigns null
		/// to it.
		/// </summary>
		static OnInitialiseDelegate					ms_OnInitialise = delegate { };
		/// <summary>
		/// Handlers added with += run after the empty method, in the order they were combined.
		/// Assigning with = replaces the whole invocation list, including the empty method. If one
		/// handler throws, the handlers after it in the list are not called.
		/// </summary>
		static OnPostInitialiseDelegate			ms_OnPostInitialise = delegate { };
		static OnExitDelegate						ms_OnExit = delegate { };
		static OnTickDelegate						ms_OnTick = delegate { };
		static OnTickDispatcherDelegate			ms_OnTickDispatcher = delegate { };
		static OnRequestExitDelegate				ms_OnRequestExit = delegate { };
		static OnInputDelegate						ms_OnInput = delegate { };
		/// <summary>
		/// Fields named Set..., Show... or Declare... get the same empty default as the On... ones,
		/// so a call through them before a handler is attached is silently dropped rather than
		/// failing.
		/// </summary>
		static SetEmptyTextureIDDelegate			ms_SetEmptyTextureID = delegate { };
		static SetTextureDataDelegate				ms_SetTextureData = delegate { };
		static OnErrorDelegate						ms_OnError = delegate { };
		static OnMemoryChangedDelegate			ms_OnMemoryChanged = delegate { };
		static OnVideoFormatChangedDelegate		ms_OnVideoFormatChanged = delegate { };
		static OnTestModeChangedDelegate			ms_OnTestModeChanged = delegate { };
		static OnIsValidatingChangedDelegate		ms_OnIsValidatingChanged = delegate { };
		static OnPosedChangedDelegate				ms_OnPosedChanged = delegate { };
		static OnSnappingChangedDelegate			ms_OnSnappingChanged = delegate { };
		static OnLitModeChangedDelegate			ms_OnLitModeChanged = delegate { };
		static OnVisibilityChangedDelegate			ms_OnVisibilityChanged = delegate { };
		static OnDirectorDrivingChangedDelegate	ms_OnDirectorDrivingChanged = delegate { };
		static OnSetChangedDelegate				ms_OnSetChanged = delegate { };
		static OnSetSavingDelegate					ms_OnSetSaving = delegate { };
		static OnSetSavedDelegate					ms_OnSetSaved = delegate { };
		static OnSetLoadingDelegate				ms_OnSetLoading = delegate { };
		static OnSetLoadedExDelegate				ms_OnSetLoadedEx = delegate { };
		static ShowMessageBoxExDelegate			ms_ShowMessageBoxEx = delegate { };
		static ShowImportObjectDialogDelegate		ms_ShowImportObjectDialog = delegate { };
		static OnTransportStateChangedDelegate	ms_OnTransportStateChanged = delegate { };
		static OnTransportTimeChangedDelegate		ms_OnTransportTimeChanged = delegate { };
		static OnTransportStartTimeChangedDelegate	ms_OnTransportStartTimeChanged = delegate { };
		static OnTransportEndTimeChangedDelegate	ms_OnTransportEndTimeChanged = delegate { };
		static OnRenderLayerAddedDelegate			ms_OnRenderLayerAdded = delegate { };
		static OnRenderLayerRemovedDelegate		ms_OnRenderLayerRemoved = delegate { };
		static OnRenderLayerLabelChangedDelegate	ms_OnRenderLayerLabelChanged = delegate { };
		static OnRenderLayerVisibleChangedDelegate ms_OnRenderLayerVisibleChanged = delegate { };
		static OnRenderLayerRenderedChangedDelegate	ms_OnRenderLayerRenderedChanged = delegate { };
		static OnRenderLayerSeparateShadowsChangedDelegate ms_OnRenderLayerSeparateShadowsChanged = delegate { };
		/// <summary>
		/// Actor, character, track, block and property callbacks follow the same pattern. Each kind
		/// of change has its own field and its own delegate type, so attaching a handler to one
		/// field does not subscribe it to any other.
		/// </summary>
		static OnActorSpawnedDelegate					ms_OnActorSpawned = delegate { };
		static OnActorInitialisedDelegate				ms_OnActorInitialised = delegate { };
		static OnActorDeletedDelegate					ms_OnActorDeleted = delegate { };
		static OnActorLabelChangedDelegate				ms_OnActorLabelChanged = delegate { };
		static OnActorChoosableStateChangedDelegate	ms_OnActorChoosableStateChanged = delegate { };
		static OnActorClipboardStateChangedDelegate	ms_OnActorClipboardStateChanged = delegate { };
		static OnActorGroupStateChangedDelegate		ms_OnActorGroupStateChanged = delegate { };
		static OnActorLockStateChangedDelegate			ms_OnActorLockStateChanged = delegate { };
		static OnActorRenderLayerChangedDelegate		ms_OnActorRenderLayerChanged = delegate { };
		static OnActorCanResetChangedDelegate			ms_OnActorCanResetChanged = delegate { };
		static OnChosenActorChangedDelegate			ms_OnChosenActorChanged = delegate { };
		static OnChosenActorsChangedExDelegate			ms_OnChosenActorsChangedEx = delegate { };
		static OnActorDrivingChangedDelegate			ms_OnActorDrivingChanged = delegate { };
		static OnActorFavouritesChangedDelegate		ms_OnActorFavouritesChanged = delegate { };
		static OnGroupStateChangedExDelegate			ms_OnGroupStateChangedEx = delegate { };
		static OnCameraTrackChangedDelegate			ms_OnCameraTrackChanged = delegate { };
		static OnCameraTextureChangedDelegate			ms_OnCameraTextureChanged = delegate { };
		static OnCameraRollChangedDelegate				ms_OnCameraRollChanged = delegate { };
		static OnCharacterInitialTalkingChangedDelegate		ms_OnCharacterInitialTalkingChanged = delegate { };
		static OnCharacterEyePositionChangedDelegate			ms_OnCharacterEyePositionChanged = delegate { };
		static OnCharacterEyeSizeChangedDelegate				ms_OnCharacterEyeSizeChanged = delegate { };
		static OnCharacterHeadPositionChangedDelegate			ms_OnCharacterHeadPositionChanged = delegate { };
		static OnCharacterHeadSpeedChangedDelegate				ms_OnCharacterHeadSpeedChanged = delegate { };
		static OnCharacterHeadIsLockedChangedDelegate			ms_OnCharacterHeadIsLockedChanged = delegate { };
		static OnCharacterAnimationStateChangedDelegate		ms_OnCharacterAnimationStateChanged = delegate { };
		static OnCharacterActionStateChangedDelegate			ms_OnCharacterActionStateChanged = delegate { };
		static OnCharacterDialogueChangedDelegate				ms_OnCharacterDialogueChanged = delegate { };
		static OnCharacterLocomotionChangedDelegate			ms_OnCharacterLocomotionChanged = delegate { };
		static OnCharacterAnimSetChangedExDelegate				ms_OnCharacterAnimSetChangedEx = delegate { };
		static OnCharacterItemAttachedDelegate					ms_OnCharacterItemAttached = delegate { };
		static OnTrackSpawnedDelegate								ms_OnTrackSpawned = delegate { };
		static OnTrackDeletedDelegate								ms_OnTrackDeleted = delegate { };
		static OnTrackStateChangedDelegate							ms_OnTrackStateChanged = delegate { };
		static OnSoundTrackStateChangedDelegate					ms_OnSoundTrackStateChanged = delegate { };
		static OnSoundTrackSoundAddedDelegate						ms_OnSoundTrackSoundAdded = delegate { };
		static OnSoundTrackSoundRemovedDelegate					ms_OnSoundTrackSoundRemoved = delegate { };
		static OnBlockSpawnedDelegate									ms_OnBlockSpawned = delegate { };
		static OnBlockDeletedDelegate									ms_OnBlockDeleted = delegate { };
		static OnBlockTimeChangedDelegate								ms_OnBlockTimeChanged = delegate { };
		static OnBlockStateChangedDelegate								ms_OnBlockStateChanged = delegate { };
		/// <summary>
		/// The property ...Spawned fields come one per value type: bool, choice, colour, float,
		/// render layer, sound, string, texture, time, vector and void, eleven in all. The
		/// ...Changed fields further down repeat the same set without void, ten in all. Deletion,
		/// state and animation changes have one field each, shared by every property type.
		/// </summary>
		static OnBoolPropertySpawnedDelegate							ms_OnBoolPropertySpawned = delegate { };
		static OnChoicePropertySpawnedExDelegate						ms_OnChoicePropertySpawnedEx = delegate { };
		static OnColourPropertySpawnedDelegate						ms_OnColourPropertySpawned = delegate { };
		static OnFloatPropertySpawnedDelegate							ms_OnFloatPropertySpawned = delegate { };
		static OnRenderLayerPropertySpawnedDelegate					ms_OnRenderLayerPropertySpawned = delegate { };
		static OnSoundPropertySpawnedDelegate							ms_OnSoundPropertySpawned = delegate { };
		static OnStringPropertySpawnedDelegate							ms_OnStringPropertySpawned = delegate { };
		static OnTexturePropertySpawnedDelegate						ms_OnTexturePropertySpawned = delegate { };
		static OnTimePropertySpawnedDelegate							ms_OnTimePropertySpawned = delegate { };
		static OnVectorPropertySpawnedDelegate							ms_OnVectorPropertySpawned = delegate { };
		static OnVoidPropertySpawnedDelegate							ms_OnVoidPropertySpawned = delegate { };
		static OnPropertyDeletedDelegate								ms_OnPropertyDeleted = delegate { };
		static OnPropertyStateChangedDelegate							ms_OnPropertyStateChanged = delegate { };
		static OnPropertyAnimationChangedDelegate						ms_OnPropertyAnimationChanged = delegate { };
		static OnBoolPropertyChangedDelegate							ms_OnBoolPropertyChanged = delegate { };
		static OnChoicePropertyChangedDelegate							ms_OnChoicePropertyChanged = delegate { };
		static OnColourPropertyChangedDelegate							ms_OnColourPropertyChanged = delegate { };
		static OnFloatPropertyChangedDelegate							ms_OnFloatPropertyChanged = delegate { };
		static OnRenderLayerPropertyChangedDelegate					ms_OnRenderLayerPropertyChanged = delegate { };
		static OnSoundPropertyChangedDelegate							ms_OnSoundPropertyChanged = delegate { };
		static OnStringPropertyChangedDelegate							ms_OnStringPropertyChanged = delegate { };
		static OnTexturePropertyChangedDelegate						ms_OnTexturePropertyChanged = delegate { };
		static OnTimePropertyChangedDelegate							ms_OnTimePropertyChanged = delegate { };
		static OnVectorPropertyChangedDelegate							ms_OnVectorPropertyChanged = delegate { };
		static OnScenePaletteChangedDelegate							ms_OnScenePaletteChanged = delegate { };
		static OnDirectColourPaletteChangedDelegate					ms_OnDirectColourPaletteChanged = delegate { };
		static OnDirectTexturePaletteChangedDelegate					ms_OnDirectTexturePaletteChanged = delegate { };
		static OnFavouritesChangedDelegate								ms_OnFavouritesChanged = delegate { };
		static OnSoundStartedDelegate										ms_OnSoundStarted = delegate { };
		static OnSoundStoppedDelegate										ms_OnSoundStopped = delegate { };
		static OnPlayingSoundChangedDelegate							ms_OnPlayingSoundChanged = delegate { };
		static SetSoundWaveDataDelegate									ms_SetSoundWaveData = delegate { };
		static OnSoundRecordingStartedDelegate							ms_OnSoundRecordingStarted = delegate { };
		static OnSoundRecordingProgressDelegate						ms_OnSoundRecordingProgress = delegate { };
		static OnSoundRecordingStoppedDelegate							ms_OnSoundRecordingStopped = delegate { };
		static OnClipboardChangedDelegate								ms_OnClipboardChanged = delegate { };
		static OnUndoBufferChangedDelegate								ms_OnUndoBufferChanged = delegate { };
		static OnEditActorRequestDelegate								ms_OnEditActorRequest = delegate { };
		static OnActorRightClickedDelegate								ms_OnActorRightClicked = delegate { };
		static OnActorDoubleClickedDelegate							ms_OnActorDoubleClicked = delegate { };
		static OnFoleySoundChangedDelegate								ms_OnFoleySoundChanged = delegate { };
		static OnProgressStartedDelegate									ms_OnProgressStarted = delegate { };
		static OnProgressStoppedDelegate									ms_OnProgressStopped = delegate { };
		static OnCountdownTickDelegate									ms_OnCountdownTick = delegate { };
		static OnVideoCaptureChangedDelegate							ms_OnVideoCaptureChanged = delegate { };
		static OnVideoUploadCompletedDelegate							ms_OnVideoUploadCompleted = delegate { };
		static DeclareContentPackDelegate								ms_DeclareContentPack = delegate { };
		static OnContentPackStateChangedDelegate						ms_OnContentPackStateChanged = delegate { };
		static OnLicenceChangedDelegate									ms_OnLicenceChanged = delegate { };

		/// <summary>
		/// Uses the m_ prefix, unlike the ms_ fields around it, but is static like them, so there
		/// is one shared count starting at zero.
		/// </summary>
		static int m_gcCounter = 0;
		/// <summary>
		/// Created by a static field initialiser, which runs no later than the first use of a
		/// static field of ApiManager. Within one file, static initialisers run in textual order,
		/// so the delegate fields above already hold their empty methods when this constructor
		/// runs. The language does not define the order relative to static fields declared in other
		/// partial files of ApiManager.
		/// </summary>
		static FromGarvelix ms_FromGarvelix = new FromGarvelix();
		/// <summary>
		/// Created once alongside ms_FromGarvelix. Neither field is readonly, so other parts of
		/// ApiManager can replace either instance.
		/// </summary>
		static ToGarvelix ms_ToGarvelix = new ToGarvelix();
		/// <summary>
		/// Queue&lt;T&gt; returns items in first-in, first-out order, so the actions come back out
		/// in the order they were enqueued. Dequeue on an empty queue throws
		/// InvalidOperationException, so a drain loop has to check Count first. The queue does no
		/// locking of its own, so enqueuing from one thread while another thread drains it needs
		/// outside synchronisation.
		/// </summary>
		static Queue<Action> ms_EventQueue = new Queue<Action>();
	}
}
