/*
 * Declares ApiManager's static events for character, track, sound track, block and property
 * changes; no handler or raising code is included. Because these are field-like static events,
 * each one's handler list is null until something subscribes and lasts for the whole process, so a
 * subscriber stays reachable until it unsubscribes with -=.
 */
using Garvelix.Services;

namespace Garvelix.Services.Api
{
    public static partial class ApiManager
    {
        /// <summary>
        /// Character events come first, then the events for tracks, sound tracks, blocks and
        /// properties.
        /// </summary>
        public static event OnCharacterAnimSetChangedExDelegate OnCharacterAnimSetChanged;
        public static event OnCharacterItemAttachedDelegate OnCharacterItemAttached;
        public static event OnTrackSpawnedDelegate OnTrackSpawned;
        public static event OnTrackDeletedDelegate OnTrackDeleted;
        public static event OnTrackStateChangedDelegate OnTrackStateChanged;
        public static event OnSoundTrackStateChangedDelegate OnSoundTrackStateChanged;
        public static event OnSoundTrackSoundAddedDelegate OnSoundTrackSoundAdded;
        public static event OnSoundTrackSoundRemovedDelegate OnSoundTrackSoundRemoved;
        /// <summary>
        /// Block events cover spawn, delete, time and state changes.
        /// </summary>
        public static event OnBlockSpawnedDelegate OnBlockSpawned;
        public static event OnBlockDeletedDelegate OnBlockDeleted;
        public static event OnBlockTimeChangedDelegate OnBlockTimeChanged;
        public static event OnBlockStateChangedDelegate OnBlockStateChanged;
        /// <summary>
        /// Each property kind has its own spawn event, each with its own delegate type.
        /// </summary>
        public static event OnBoolPropertySpawnedDelegate OnBoolPropertySpawned;
        public static event OnChoicePropertySpawnedExDelegate OnChoicePropertySpawned;
        public static event OnColourPropertySpawnedDelegate OnColourPropertySpawned;
        public static event OnFloatPropertySpawnedDelegate OnFloatPropertySpawned;
        public static event OnRenderLayerPropertySpawnedDelegate OnRenderLayerPropertySpawned;
        public static event OnSoundPropertySpawnedDelegate OnSoundPropertySpawned;
        public static event OnStringPropertySpawnedDelegate OnStringPropertySpawned;
        public static event OnTexturePropertySpawnedDelegate OnTexturePropertySpawned;
        public static event OnTimePropertySpawnedDelegate OnTimePropertySpawned;
        public static event OnVectorPropertySpawnedDelegate OnVectorPropertySpawned;
        public static event OnVoidPropertySpawnedDelegate OnVoidPropertySpawned;
        /// <summary>
        /// Property deletion, state change and animation change each have one event rather than one
        /// per kind.
        /// </summary>
        public static event OnPropertyDeletedDelegate OnPropertyDeleted;
        public static event OnPropertyStateChangedDelegate OnPropertyStateChanged;
        public static event OnPropertyAnimationChangedDelegate OnPropertyAnimationChanged;
    }
}
