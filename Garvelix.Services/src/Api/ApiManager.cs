/*
 * Bridges managed code and a native library. It declares the native entry point
 * RegisterApiService, which takes two structures by reference, keeps a large set of static
 * delegate fields, and publishes static events for initialisation, exit, ticks, input, textures,
 * errors, memory and video format. Every event's add and remove accessor goes through one generic
 * helper, UpdateHandler. That helper swaps the backing delegate field with a compare-and-exchange
 * loop, so subscriptions made from several threads do not overwrite each other. All state is
 * static and shared across the whole process, and anything stored in these fields stays reachable
 * until it is replaced or removed.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Garvelix.Services.Api
{
    public static partial class ApiManager
    {
        const int MaxTimesBeforeGC = 5;

        static int ms_InFromCount;
        static bool ms_IsInInput;

        #region Interop

        /// <summary>
        /// Cdecl means the caller removes the arguments from the stack, so it has to match the
        /// calling convention of the exported native function. Both structures go by reference, so
        /// the native side receives their addresses and can read and fill in their fields.
        /// Garvelix.dll is loaded on the first call, so if it or the entry point cannot be found,
        /// the failure appears as an exception at that call, not when the class is first used.
        /// </summary>
        [DllImport("Garvelix.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]

        static extern void RegisterApiService(
            ref FromGarvelix fromGarvelix,
            ref ToGarvelix toGarvelix);

        #endregion

        #region Delegates

        #region ToGarvelix

        /// <summary>
        /// Nineteen parameterless callbacks. As static fields they keep any delegate stored in them
        /// reachable, so the garbage collector will not reclaim it while the field refers to it.
        /// This matters for any delegate whose function pointer has been handed to native code,
        /// since the collector cannot see references held outside managed memory.
        /// </summary>
        static Action ms_ActionCallback01;
        static Action ms_ActionCallback02;
        static Action ms_ActionCallback03;
        static Action ms_ActionCallback04;
        static Action ms_ActionCallback05;
        static Action ms_ActionCallback06;
        static Action ms_ActionCallback07;
        static Action ms_ActionCallback08;
        static Action ms_ActionCallback09;
        static Action ms_ActionCallback10;
        static Action ms_ActionCallback11;
        static Action ms_ActionCallback12;
        static Action ms_ActionCallback13;
        static Action ms_ActionCallback14;
        static Action ms_ActionCallback15;
        static Action ms_ActionCallback16;
        static Action ms_ActionCallback17;
        static Action ms_ActionCallback18;
        static Action ms_ActionCallback19;

        /// <summary>
        /// One field per typed callback, where each field's delegate type fixes the signature a
        /// call through it must use. As with the Action fields above, a delegate held here is not
        /// collected while the field refers to it, and setting the field to null drops that
        /// reference.
        /// </summary>
        static OnInitialiseDelegate ms_OnInitialiseCallback;
        static OnPostInitialiseDelegate ms_OnPostInitialiseCallback;
        static OnExitDelegate ms_OnExitCallback;
        static OnTickDelegate ms_OnTickCallback;
        static OnTickDispatcherDelegate ms_OnTickDispatcherCallback;
        static OnRequestExitDelegate ms_OnRequestExitCallback;
        static OnInputDelegate ms_OnInputCallback;
        static SetEmptyTextureIDDelegate ms_SetEmptyTextureIDCallback;
        static SetTextureDataDelegate ms_SetTextureDataCallback;
        static OnErrorDelegate ms_OnErrorCallback;
        static OnMemoryChangedDelegate ms_OnMemoryChangedCallback;
        static OnVideoFormatChangedDelegate ms_OnVideoFormatChangedCallback;
        static OnTestModeChangedDelegate ms_OnTestModeChangedCallback;
        static OnIsValidatingChangedDelegate ms_OnIsValidatingChangedCallback;
        static OnPosedChangedDelegate ms_OnPosedChangedCallback;
        static OnSnappingChangedDelegate ms_OnSnappingChangedCallback;
        static OnLitModeChangedDelegate ms_OnLitModeChangedCallback;
        static OnVisibilityChangedDelegate ms_OnVisibilityChangedCallback;
        static OnDirectorDrivingChangedDelegate ms_OnDirectorDrivingChangedCallback;
        static OnSetChangedDelegate ms_OnSetChangedCallback;
        static OnSetSavingDelegate ms_OnSetSavingCallback;
        static OnSetSavedDelegate ms_OnSetSavedCallback;
        static OnSetLoadingDelegate ms_OnSetLoadingCallback;
        static OnSetLoadedExDelegate ms_OnSetLoadedExCallback;
        static ShowMessageBoxExDelegate ms_ShowMessageBoxExCallback;
        static ShowImportObjectDialogDelegate ms_ShowImportObjectDialogCallback;
        static OnTransportStateChangedDelegate ms_OnTransportStateChangedCallback;
        static OnTransportTimeChangedDelegate ms_OnTransportTimeChangedCallback;
        static OnTransportStartTimeChangedDelegate ms_OnTransportStartTimeChangedCallback;
        static OnTransportEndTimeChangedDelegate ms_OnTransportEndTimeChangedCallback;
        static OnRenderLayerAddedDelegate ms_OnRenderLayerAddedCallback;
        static OnRenderLayerRemovedDelegate ms_OnRenderLayerRemovedCallback;
        static OnRenderLayerLabelChangedDelegate ms_OnRenderLayerLabelChangedCallback;
        static OnRenderLayerVisibleChangedDelegate ms_OnRenderLayerVisibleChangedCallback;
        static OnRenderLayerRenderedChangedDelegate ms_OnRenderLayerRenderedChangedCallback;
        static OnRenderLayerSeparateShadowsChangedDelegate ms_OnRenderLayerSeparateShadowsChangedCallback;
        static OnActorSpawnedDelegate ms_OnActorSpawnedCallback;
        static OnActorInitialisedDelegate ms_OnActorInitialisedCallback;
        static OnActorDeletedDelegate ms_OnActorDeletedCallback;
        static OnActorLabelChangedDelegate ms_OnActorLabelChangedCallback;
        static OnActorChoosableStateChangedDelegate ms_OnActorChoosableStateChangedCallback;
        static OnActorClipboardStateChangedDelegate ms_OnActorClipboardStateChangedCallback;
        static OnActorGroupStateChangedDelegate ms_OnActorGroupStateChangedCallback;
        static OnActorLockStateChangedDelegate ms_OnActorLockStateChangedCallback;
        static OnActorRenderLayerChangedDelegate ms_OnActorRenderLayerChangedCallback;
        static OnActorCanResetChangedDelegate ms_OnActorCanResetChangedCallback;
        static OnChosenActorChangedDelegate ms_OnChosenActorChangedCallback;
        static OnChosenActorsChangedExDelegate ms_OnChosenActorsChangedExCallback;
        static OnActorDrivingChangedDelegate ms_OnActorDrivingChangedCallback;
        static OnActorFavouritesChangedDelegate ms_OnActorFavouritesChangedCallback;
        static OnGroupStateChangedExDelegate ms_OnGroupStateChangedExCallback;
        static OnCameraTrackChangedDelegate ms_OnCameraTrackChangedCallback;
        static OnCameraTextureChangedDelegate ms_OnCameraTextureChangedCallback;
        static OnCameraRollChangedDelegate ms_OnCameraRollChangedCallback;
        static OnCharacterInitialTalkingChangedDelegate ms_OnCharacterInitialTalkingChangedCallback;
        static OnCharacterEyePositionChangedDelegate ms_OnCharacterEyePositionChangedCallback;
        static OnCharacterEyeSizeChangedDelegate ms_OnCharacterEyeSizeChangedCallback;
        static OnCharacterHeadPositionChangedDelegate ms_OnCharacterHeadPositionChangedCallback;
        static OnCharacterHeadSpeedChangedDelegate ms_OnCharacterHeadSpeedChangedCallback;
        static OnCharacterHeadIsLockedChangedDelegate ms_OnCharacterHeadIsLockedChangedCallback;
        static OnCharacterAnimationStateChangedDelegate ms_OnCharacterAnimationStateChangedCallback;
        static OnCharacterActionStateChangedDelegate ms_OnCharacterActionStateChangedCallback;
        static OnCharacterDialogueChangedDelegate ms_OnCharacterDialogueChangedCallback;
        static OnCharacterLocomotionChangedDelegate ms_OnCharacterLocomotionChangedCallback;
        static OnCharacterAnimSetChangedExDelegate ms_OnCharacterAnimSetChangedExCallback;
        static OnCharacterItemAttachedDelegate ms_OnCharacterItemAttachedCallback;
        static OnTrackSpawnedDelegate ms_OnTrackSpawnedCallback;
        static OnTrackDeletedDelegate ms_OnTrackDeletedCallback;
        static OnTrackStateChangedDelegate ms_OnTrackStateChangedCallback;
        static OnSoundTrackStateChangedDelegate ms_OnSoundTrackStateChangedCallback;
        static OnSoundTrackSoundAddedDelegate ms_OnSoundTrackSoundAddedCallback;
        static OnSoundTrackSoundRemovedDelegate ms_OnSoundTrackSoundRemovedCallback;
        static OnBlockSpawnedDelegate ms_OnBlockSpawnedCallback;
        static OnBlockDeletedDelegate ms_OnBlockDeletedCallback;
        static OnBlockTimeChangedDelegate ms_OnBlockTimeChangedCallback;
        static OnBlockStateChangedDelegate ms_OnBlockStateChangedCallback;
        static OnBoolPropertySpawnedDelegate ms_OnBoolPropertySpawnedCallback;
        static OnChoicePropertySpawnedExDelegate ms_OnChoicePropertySpawnedExCallback;
        static OnColourPropertySpawnedDelegate ms_OnColourPropertySpawnedCallback;
        static OnFloatPropertySpawnedDelegate ms_OnFloatPropertySpawnedCallback;
        static OnRenderLayerPropertySpawnedDelegate ms_OnRenderLayerPropertySpawnedCallback;
        static OnSoundPropertySpawnedDelegate ms_OnSoundPropertySpawnedCallback;
        static OnStringPropertySpawnedDelegate ms_OnStringPropertySpawnedCallback;
        static OnTexturePropertySpawnedDelegate ms_OnTexturePropertySpawnedCallback;
        static OnTimePropertySpawnedDelegate ms_OnTimePropertySpawnedCallback;
        static OnVectorPropertySpawnedDelegate ms_OnVectorPropertySpawnedCallback;
        static OnVoidPropertySpawnedDelegate ms_OnVoidPropertySpawnedCallback;
        static OnPropertyDeletedDelegate ms_OnPropertyDeletedCallback;
        static OnPropertyStateChangedDelegate ms_OnPropertyStateChangedCallback;
        static OnPropertyAnimationChangedDelegate ms_OnPropertyAnimationChangedCallback;
        static OnBoolPropertyChangedDelegate ms_OnBoolPropertyChangedCallback;
        static OnChoicePropertyChangedDelegate ms_OnChoicePropertyChangedCallback;
        static OnColourPropertyChangedDelegate ms_OnColourPropertyChangedCallback;
        static OnFloatPropertyChangedDelegate ms_OnFloatPropertyChangedCallback;
        static OnRenderLayerPropertyChangedDelegate ms_OnRenderLayerPropertyChangedCallback;
        static OnSoundPropertyChangedDelegate ms_OnSoundPropertyChangedCallback;
        static OnStringPropertyChangedDelegate ms_OnStringPropertyChangedCallback;
        static OnTexturePropertyChangedDelegate ms_OnTexturePropertyChangedCallback;
        static OnTimePropertyChangedDelegate ms_OnTimePropertyChangedCallback;
        static OnVectorPropertyChangedDelegate ms_OnVectorPropertyChangedCallback;
        static OnScenePaletteChangedDelegate ms_OnScenePaletteChangedCallback;
        static OnDirectColourPaletteChangedDelegate ms_OnDirectColourPaletteChangedCallback;
        static OnDirectTexturePaletteChangedDelegate ms_OnDirectTexturePaletteChangedCallback;
        static OnFavouritesChangedDelegate ms_OnFavouritesChangedCallback;
        static OnSoundStartedDelegate ms_OnSoundStartedCallback;
        static OnSoundStoppedDelegate ms_OnSoundStoppedCallback;
        static OnPlayingSoundChangedDelegate ms_OnPlayingSoundChangedCallback;
        static SetSoundWaveDataDelegate ms_SetSoundWaveDataCallback;
        static OnSoundRecordingStartedDelegate ms_OnSoundRecordingStartedCallback;
        static OnSoundRecordingProgressDelegate ms_OnSoundRecordingProgressCallback;
        static OnSoundRecordingStoppedDelegate ms_OnSoundRecordingStoppedCallback;
        static OnClipboardChangedDelegate ms_OnClipboardChangedCallback;
        static OnUndoBufferChangedDelegate ms_OnUndoBufferChangedCallback;
        static OnEditActorRequestDelegate ms_OnEditActorRequestCallback;
        static OnActorRightClickedDelegate ms_OnActorRightClickedCallback;
        static OnActorDoubleClickedDelegate ms_OnActorDoubleClickedCallback;
        static OnFoleySoundChangedDelegate ms_OnFoleySoundChangedCallback;
        static OnProgressStartedDelegate ms_OnProgressStartedCallback;
        static OnProgressStoppedDelegate ms_OnProgressStoppedCallback;
        static OnCountdownTickDelegate ms_OnCountdownTickCallback;
        static OnVideoCaptureChangedDelegate ms_OnVideoCaptureChangedCallback;
        static OnVideoUploadCompletedDelegate ms_OnVideoUploadCompletedCallback;
        static DeclareContentPackDelegate ms_DeclareContentPackCallback;
        static OnContentPackStateChangedDelegate ms_OnContentPackStateChangedCallback;
        static OnLicenceChangedDelegate ms_OnLicenceChangedCallback;

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Adds value to, or removes it from, the delegate list held in handler without taking a
        /// lock. The where T : class constraint is what allows the generic
        /// Interlocked.CompareExchange call and the as casts below. Delegate.Combine and
        /// Delegate.Remove work on the invocation list of the field.
        /// </summary>
        static void UpdateHandler<T>(ref T handler, T value, bool add) where T : class
        {
            // Snapshot of the field. Each pass builds the new list from this snapshot rather than
            // rereading handler, so the value computed from and the value compared against come
            // from the same read.
            T current = handler;
            T previous;
            do
            {
                previous = current;
                // Remove of a handler that is not in the list returns the list unchanged. Removing
                // the last handler leaves the field's empty default, so the event has no
                // subscribers. Example: starting from A, adding B gives A+B, and removing A from
                // that leaves B.
                Delegate updated = add
                    ? Delegate.Combine(previous as Delegate, value as Delegate)
                    : Delegate.Remove(previous as Delegate, value as Delegate);
                // CompareExchange writes updated only if handler still equals previous, and it
                // returns the value it found there either way. Example: threads X and Y both start
                // from A. Y stores A+Y first, so X's exchange finds A+Y and returns it. The loop
                // condition sees that this differs from A, and X retries, combining with A+Y to
                // store A+Y+X. Neither subscription is lost.
                current = Interlocked.CompareExchange(ref handler, updated as T, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Every event below follows one pattern: += calls add and -= calls remove, each forwarding
        /// to UpdateHandler with the matching flag. Because the events are static, a handler's
        /// target object stays reachable until the handler is removed again.
        /// </summary>
        public static event OnInitialiseDelegate OnInitialise
        {
            // Adding the same handler twice puts it in the list twice, so it is invoked twice per
            // raise. A single remove then takes out only its last occurrence.
            add { UpdateHandler(ref ms_OnInitialise, value, true); }
            remove { UpdateHandler(ref ms_OnInitialise, value, false); }
        }

        public static event OnPostInitialiseDelegate OnPostInitialise
        {
            add { UpdateHandler(ref ms_OnPostInitialise, value, true); }
            remove { UpdateHandler(ref ms_OnPostInitialise, value, false); }
        }

        public static event OnExitDelegate OnExit
        {
            add { UpdateHandler(ref ms_OnExit, value, true); }
            remove { UpdateHandler(ref ms_OnExit, value, false); }
        }

        public static event OnTickDelegate OnTick
        {
            add { UpdateHandler(ref ms_OnTick, value, true); }
            remove { UpdateHandler(ref ms_OnTick, value, false); }
        }

        public static event OnTickDispatcherDelegate OnTickDispatcher
        {
            add { UpdateHandler(ref ms_OnTickDispatcher, value, true); }
            remove { UpdateHandler(ref ms_OnTickDispatcher, value, false); }
        }

        public static event OnRequestExitDelegate OnRequestExit
        {
            add { UpdateHandler(ref ms_OnRequestExit, value, true); }
            remove { UpdateHandler(ref ms_OnRequestExit, value, false); }
        }

        /// <summary>
        /// Delegate lists are immutable, so a remove stores a new list rather than editing the old
        /// one. Code that already read the old list still holds the removed handler.
        /// </summary>
        public static event OnInputDelegate OnInput
        {
            add { UpdateHandler(ref ms_OnInput, value, true); }
            remove { UpdateHandler(ref ms_OnInput, value, false); }
        }

        public static event SetEmptyTextureIDDelegate SetEmptyTextureID
        {
            add { UpdateHandler(ref ms_SetEmptyTextureID, value, true); }
            remove { UpdateHandler(ref ms_SetEmptyTextureID, value, false); }
        }

        public static event SetTextureDataDelegate SetTextureData
        {
            add { UpdateHandler(ref ms_SetTextureData, value, true); }
            remove { UpdateHandler(ref ms_SetTextureData, value, false); }
        }

        /// <summary>
        /// Passing null to add or remove changes nothing, since Delegate.Combine and
        /// Delegate.Remove return the other argument unchanged when one side is null.
        /// </summary>
        public static event OnErrorDelegate OnError
        {
            add { UpdateHandler(ref ms_OnError, value, true); }
            remove { UpdateHandler(ref ms_OnError, value, false); }
        }

        public static event OnMemoryChangedDelegate OnMemoryChanged
        {
            add { UpdateHandler(ref ms_OnMemoryChanged, value, true); }
            remove { UpdateHandler(ref ms_OnMemoryChanged, value, false); }
        }

        /// <summary>
        /// Each accessor pair has its own backing field and its own compare-and-exchange loop, so
        /// updating one event's subscribers never touches another event's field.
        /// </summary>
        public static event OnVideoFormatChangedDelegate OnVideoFormatChanged
        {
            add { UpdateHandler(ref ms_OnVideoFormatChanged, value, true); }
            remove { UpdateHandler(ref ms_OnVideoFormatChanged, value, false); }
        }

        #endregion
    }
}
