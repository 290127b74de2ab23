/*
 * Exposes a set of static events, each backed one-to-one by a static delegate field of ApiManager
 * with the same name plus an ms_ prefix. Each add or remove accessor only combines the handler
 * into, or detaches it from, that field, so the field is both the subscriber list and what gets
 * invoked to raise the event. Because the accessors are explicit, the event names themselves
 * cannot be invoked, so raising has to go through the ms_ field.
 */
namespace Garvelix.Services.Api
{
    public static partial class ApiManager
    {
        /// <summary>
        /// Handlers run in the order they were subscribed when the field is invoked, and
        /// subscribing the same handler twice makes it run twice per raise.
        /// </summary>
        public static event OnBoolPropertyChangedDelegate OnBoolPropertyChanged
        {
            // Combining onto a field whose value is null simply yields the new handler, so the
            // first subscription needs no setup.
            add { ms_OnBoolPropertyChanged += value; }
            // Removing a handler that was never added leaves the field unchanged and throws
            // nothing; removing the last one leaves the field's empty default.
            remove { ms_OnBoolPropertyChanged -= value; }
        }

        /// <summary>
        /// Because the event is static, the field keeps each subscribed handler's target object
        /// reachable until that handler is removed, so a shorter-lived subscriber stays alive until
        /// it unsubscribes.
        /// </summary>
        public static event OnChoicePropertyChangedDelegate OnChoicePropertyChanged
        {
            add { ms_OnChoicePropertyChanged += value; }
            // Removal takes out the last matching occurrence: with handlers added as A, B, A, one
            // remove of A leaves A, B, so A still runs once.
            remove { ms_OnChoicePropertyChanged -= value; }
        }

        public static event OnColourPropertyChangedDelegate OnColourPropertyChanged
        {
            add { ms_OnColourPropertyChanged += value; }
            remove { ms_OnColourPropertyChanged -= value; }
        }

        public static event OnFloatPropertyChangedDelegate OnFloatPropertyChanged
        {
            add { ms_OnFloatPropertyChanged += value; }
            remove { ms_OnFloatPropertyChanged -= value; }
        }

        public static event OnRenderLayerPropertyChangedDelegate OnRenderLayerPropertyChanged
        {
            add { ms_OnRenderLayerPropertyChanged += value; }
            remove { ms_OnRenderLayerPropertyChanged -= value; }
        }

        public static event OnSoundPropertyChangedDelegate OnSoundPropertyChanged
        {
            add { ms_OnSoundPropertyChanged += value; }
            remove { ms_OnSoundPropertyChanged -= value; }
        }

        public static event OnStringPropertyChangedDelegate OnStringPropertyChanged
        {
            add { ms_OnStringPropertyChanged += value; }
            remove { ms_OnStringPropertyChanged -= value; }
        }

        public static event OnTexturePropertyChangedDelegate OnTexturePropertyChanged
        {
            add { ms_OnTexturePropertyChanged += value; }
            remove { ms_OnTexturePropertyChanged -= value; }
        }

        public static event OnTimePropertyChangedDelegate OnTimePropertyChanged
        {
            add { ms_OnTimePropertyChanged += value; }
            remove { ms_OnTimePropertyChanged -= value; }
        }

        public static event OnVectorPropertyChangedDelegate OnVectorPropertyChanged
        {
            add { ms_OnVectorPropertyChanged += value; }
            remove { ms_OnVectorPropertyChanged -= value; }
        }

        /// <summary>
        /// A null value passed to add or remove leaves the field exactly as it was, here and in
        /// every other accessor pair.
        /// </summary>
        public static event OnScenePaletteChangedDelegate OnScenePaletteChanged
        {
            add { ms_OnScenePaletteChanged += value; }
            remove { ms_OnScenePaletteChanged -= value; }
        }

        public static event OnDirectColourPaletteChangedDelegate OnDirectColourPaletteChanged
        {
            add { ms_OnDirectColourPaletteChanged += value; }
            remove { ms_OnDirectColourPaletteChanged -= value; }
        }

        public static event OnDirectTexturePaletteChangedDelegate OnDirectTexturePaletteChanged
        {
            add { ms_OnDirectTexturePaletteChanged += value; }
            remove { ms_OnDirectTexturePaletteChanged -= value; }
        }

        public static event OnFavouritesChangedDelegate OnFavouritesChanged
        {
            add { ms_OnFavouritesChanged += value; }
            remove { ms_OnFavouritesChanged -= value; }
        }

        public static event OnSoundStartedDelegate OnSoundStarted
        {
            add { ms_OnSoundStarted += value; }
            remove { ms_OnSoundStarted -= value; }
        }

        public static event OnSoundStoppedDelegate OnSoundStopped
        {
            add { ms_OnSoundStopped += value; }
            remove { ms_OnSoundStopped -= value; }
        }

        public static event OnPlayingSoundChangedDelegate OnPlayingSoundChanged
        {
            add { ms_OnPlayingSoundChanged += value; }
            remove { ms_OnPlayingSoundChanged -= value; }
        }

        /// <summary>
        /// Despite the setter-like name, this is an event like the rest: subscribing adds a handler
        /// rather than replacing the current one, so several handlers can receive the same call.
        /// </summary>
        public static event SetSoundWaveDataDelegate SetSoundWaveData
        {
            add { ms_SetSoundWaveData += value; }
            remove { ms_SetSoundWaveData -= value; }
        }

        public static event OnSoundRecordingStartedDelegate OnSoundRecordingStarted
        {
            add { ms_OnSoundRecordingStarted += value; }
            remove { ms_OnSoundRecordingStarted -= value; }
        }

        public static event OnSoundRecordingProgressDelegate OnSoundRecordingProgress
        {
            // The field holds an immutable delegate that add and remove replace with a new
            // combined instance, so an invocation already under way keeps running over the handler
            // list it started with.
            add { ms_OnSoundRecordingProgress += value; }
            remove { ms_OnSoundRecordingProgress -= value; }
        }

        public static event OnSoundRecordingStoppedDelegate OnSoundRecordingStopped
        {
            add { ms_OnSoundRecordingStopped += value; }
            remove { ms_OnSoundRecordingStopped -= value; }
        }

        public static event OnClipboardChangedDelegate OnClipboardChanged
        {
            add { ms_OnClipboardChanged += value; }
            remove { ms_OnClipboardChanged -= value; }
        }

        public static event OnUndoBufferChangedDelegate OnUndoBufferChanged
        {
            add { ms_OnUndoBufferChanged += value; }
            remove { ms_OnUndoBufferChanged -= value; }
        }

        public static event OnEditActorRequestDelegate OnEditActorRequest
        {
            // If a handler throws while the field is being invoked, the handlers after it in the
            // list do not run for that raise.
            add { ms_OnEditActorRequest += value; }
            remove { ms_OnEditActorRequest -= value; }
        }

        public static event OnActorRightClickedDelegate OnActorRightClicked
        {
            add { ms_OnActorRightClicked += value; }
            remove { ms_OnActorRightClicked -= value; }
        }

        public static event OnActorDoubleClickedDelegate OnActorDoubleClicked
        {
            add { ms_OnActorDoubleClicked += value; }
            // Two separately written lambdas with the same body are different delegate instances,
            // so removing the second does not detach the first; keep the subscribed delegate in a
            // variable to remove it later.
            remove { ms_OnActorDoubleClicked -= value; }
        }
    }
}
