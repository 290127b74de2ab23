/*
 * Mirrors the track and block state reported by the static ApiManager events into view-model
 * objects. Its handlers create, update and remove Track and Block objects, and keep each one both
 * in the flat AllTracks or AllBlocks list and in its owner's own collection. They then raise this
 * class's spawn and delete events. The camera and cue point tracks are remembered separately as
 * they spawn. Whether a track is armed depends on the UI mode and on the directed actor, so it is
 * computed when a track spawns and recomputed for every track whenever either of those changes.
 */
namespace Garvelix.UI.ViewModel.Actors.Tracks
{
    using Garvelix.Services.Api;
    using Garvelix.UI.Library;
    using Garvelix.UI.ViewModel.Actors;
    using Garvelix.UI.ViewModel.Interfaces;
    using Garvelix.UI.ViewModel.Media;
    using Garvelix.UI.ViewModel.State;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class TrackManager : BaseNotify
    {
        /// <summary>
        /// Each of these starts with a no-op handler, so raising it never needs a null check.
        /// </summary>
        public EventHandler<EventArgs<Track>> TrackSpawned = (_, __) => { };
        public EventHandler<EventArgs<Track>> TrackDeleted = (_, __) => { };
        public EventHandler<EventArgs<Block>> BlockSpawned = (_, __) => { };
        public EventHandler<EventArgs<Block>> BlockDeleted = (_, __) => { };

        /// <summary>
        /// Both collections and both NotifyMember fields are built before any event is subscribed,
        /// so the handlers can rely on them existing.
        /// </summary>
        public TrackManager(ActorManager actors, UIMode mode)
        {
            m_ActorManager = actors;
            m_Mode = mode;

            m_CameraCutTrack = new NotifyMember<Track>(this, "CameraCutTrack", null);
            m_CuePointTrack = new NotifyMember<Track>(this, "CuePointTrack", null);

            AllTracks = new TrulyObservableCollection<Track>();
            AllBlocks = new ObservableCollection<Block>();

            m_Mode.UIModeChanged += new EventHandler<ChangedEventArgs<UIModes>>(Mode_UIModeChanged);

            // These are static ApiManager events, so this instance handles every track and block
            // event the API raises.
            ApiManager.OnTrackSpawned += new ApiManager.OnTrackSpawnedDelegate(Api_OnTrackSpawned);
            ApiManager.OnTrackDeleted += new ApiManager.OnTrackDeletedDelegate(Api_OnTrackDeleted);
            ApiManager.OnTrackStateChanged += new ApiManager.OnTrackStateChangedDelegate(Api_OnTrackStateChanged);
            ApiManager.OnSoundTrackStateChanged += new ApiManager.OnSoundTrackStateChangedDelegate(Api_OnSoundTrackStateChanged);
            ApiManager.OnSoundTrackSoundAdded += new ApiManager.OnSoundTrackSoundAddedDelegate(Api_OnSoundTrackSoundAdded);
            ApiManager.OnSoundTrackSoundRemoved += new ApiManager.OnSoundTrackSoundRemovedDelegate(Api_OnSoundTrackSoundRemoved);
            ApiManager.OnBlockSpawned += new ApiManager.OnBlockSpawnedDelegate(Api_OnBlockSpawned);
            ApiManager.OnBlockDeleted += new ApiManager.OnBlockDeletedDelegate(Api_OnBlockDeleted);
            ApiManager.OnBlockTimeChanged += new ApiManager.OnBlockTimeChangedDelegate(Api_OnBlockTimeChanged);
            ApiManager.OnBlockStateChanged += new ApiManager.OnBlockStateChangedDelegate(Api_OnBlockStateChanged);
        }

        private ActorManager m_ActorManager;

        //AllTracks
        public TrulyObservableCollection<Track> AllTracks { get; private set; }

        public Track GetTrack(string trackID)
        {
            // Linear search by ID that returns null for an unknown ID; each handler that looks a
            // track up checks for null before using it.
            return AllTracks.FirstOrDefault(t => t.ID == trackID);
        }

        //CameraCutTrack
        private NotifyMember<Track> m_CameraCutTrack;

        /// <summary>
        /// Set only in Api_OnTrackSpawned when a Camera track appears; a later Camera track
        /// replaces the earlier one.
        /// </summary>
        public Track CameraCutTrack
        {
            get
            {
                return m_CameraCutTrack.Value;
            }
            private set
            {
                m_CameraCutTrack.Value = value;
            }
        }

        //CuePointTrack
        private NotifyMember<Track> m_CuePointTrack;

        /// <summary>
        /// Set only in Api_OnTrackSpawned when a CuePoint track appears; a later CuePoint track
        /// replaces the earlier one.
        /// </summary>
        public Track CuePointTrack
        {
            get
            {
                return m_CuePointTrack.Value;
            }
            private set
            {
                m_CuePointTrack.Value = value;
            }
        }

        public ObservableCollection<Block> AllBlocks { get; private set; }

        public Block GetBlock(string blockID)
        {
            return AllBlocks.FirstOrDefault(b => b.ID == blockID);
        }

        /// <summary>
        /// Maps a track type to its icon resource path; types with no case, such as CuePoint, get
        /// an empty string.
        /// </summary>
        public static string GetTrackIcon(TrackTypeID typeID)
        {
            switch(typeID)
			{
                case TrackTypeID.Camera: return "/Resources/TrackTypes/Camera.png";
                case TrackTypeID.CharacterAction: return "/Resources/TrackTypes/CharacterAction.png";
                case TrackTypeID.CharacterMove: return "/Resources/TrackTypes/CharacterMove.png";
                case TrackTypeID.EyeDirection: return "/Resources/TrackTypes/EyeDirection.png";
                case TrackTypeID.EyeSize: return "/Resources/TrackTypes/EyeSize.png";
                case TrackTypeID.HeadDirection: return "/Resources/TrackTypes/HeadDirection.png";
                case TrackTypeID.ObjectMove: return "/Resources/TrackTypes/ObjectMove.png";
                case TrackTypeID.Property: return "/Resources/TrackTypes/Property.png";
                case TrackTypeID.Sound: return "/Resources/TrackTypes/Sound.png";
                case TrackTypeID.Speech: return "/Resources/TrackTypes/Speech.png";
			}

            return string.Empty;
        }

        /// <summary>
        /// Keyed by block type but returns the same image paths as GetTrackIcon; unmatched types
        /// also yield an empty string.
        /// </summary>
        public static string GetBlockIcon(BlockTypeID typeID)
        {
            switch (typeID)
            {
                case BlockTypeID.Camera: return "/Resources/TrackTypes/Camera.png";
                case BlockTypeID.CharacterAction: return "/Resources/TrackTypes/CharacterAction.png";
                case BlockTypeID.CharacterMove: return "/Resources/TrackTypes/CharacterMove.png";
                case BlockTypeID.EyeDirection: return "/Resources/TrackTypes/EyeDirection.png";
                case BlockTypeID.EyeSize: return "/Resources/TrackTypes/EyeSize.png";
                case BlockTypeID.HeadDirection: return "/Resources/TrackTypes/HeadDirection.png";
                case BlockTypeID.ObjectMove: return "/Resources/TrackTypes/ObjectMove.png";
                case BlockTypeID.Property: return "/Resources/TrackTypes/Property.png";
                case BlockTypeID.Sound: return "/Resources/TrackTypes/Sound.png";
                case BlockTypeID.Speech: return "/Resources/TrackTypes/Speech.png";
            }

            return string.Empty;
        }

        //IsArmed
        public void RefreshIsArmed()
        {
            // Recomputes IsArmed for every track against the current mode; it runs when the UI
            // mode changes and when DirectedActorChanged is called.
            UIModes mode = m_Mode.Mode;

            foreach (Track track in AllTracks)
            {
                // The directed actor for the mode is fetched again from the shared view-model
                // instance for each track.
                track.IsArmed = IsArmed(track, mode, GarvelixViewModel.Instance.DirectedActor.GetDirectedActor(mode));
            }
        }

        private UIMode m_Mode;

        private void Mode_UIModeChanged(object sender, ChangedEventArgs<UIModes> e)
        {
            RefreshIsArmed();
        }

        /// <summary>
        /// Sound types become SoundTrack so that the sound handlers' as-casts succeed; every other
        /// type, Camera and CuePoint included, becomes a plain Track.
        /// </summary>
        private void Api_OnTrackSpawned(string actorID, string trackID, TrackTypeID typeID, string groupLabel, bool isDurational, bool isReorderable, bool isOverlapping)
        {
            // The actor lookup can give null; the track is then still added to AllTracks but joins
            // no actor's Tracks.
            Actor actor = m_ActorManager.GetActor(actorID);
            Track track = null;

            if (typeID == TrackTypeID.Sound)
            {
                track = new SoundTrack(actor, trackID, typeID, groupLabel, isDurational, isReorderable, isOverlapping);
            }
            else
            {
                track = new Track(actor, trackID, typeID, groupLabel, isDurational, isReorderable, isOverlapping);
            }

            AllTracks.Add(track);

            if (actor != null)
            {
                actor.Tracks.Add(track);
            }

            // A newer Camera or CuePoint track replaces whichever one was stored before.
            switch (track.TypeID)
            {
                case TrackTypeID.Camera:
                    CameraCutTrack = track;
                    break;

                case TrackTypeID.CuePoint:
                    CuePointTrack = track;
                    break;
            }

            // Armed state is set before TrackSpawned fires, so listeners already see the final
            // value.
            track.IsArmed = IsArmed(track, m_Mode.Mode, GarvelixViewModel.Instance.DirectedActor.GetDirectedActor(m_Mode.Mode));
            TrackSpawned(this, new EventArgs<Track>(track));
        }

        /// <summary>
        /// Detaches the track from its owner's Tracks first and then from AllTracks.
        /// </summary>
        private void Api_OnTrackDeleted(string trackID)
        {
            Track track = GetTrack(trackID);

            if (track != null)
            {
                Actor actor = track.Owner;

                if (actor != null)
                {
                    actor.Tracks.Remove(track);
                }

                AllTracks.Remove(track);
            }

            TrackDeleted(this, new EventArgs<Track>(track));
        }

        private void Api_OnTrackStateChanged(string trackID, string label, bool isVisible, uint colour, bool isDefault)
        {
            Track track = GetTrack(trackID);

            if (track != null)
            {
                // Blank or whitespace-only labels are stored as null rather than as empty text.
                track.DefaultLabel = string.IsNullOrWhiteSpace(label) ? null : label;
                track.IsVisible = isVisible;
                // The colour is written into the existing Colour object's Rgb instead of replacing
                // that object.
                track.Colour.Rgb = colour;
                track.IsDefault = isDefault;
            }
        }

        /// <summary>
        /// Ignored when the ID is unknown or names a non-sound track, because the as-cast then
        /// gives null.
        /// </summary>
        private void Api_OnSoundTrackStateChanged(string trackID, bool isEffect)
        {
            SoundTrack track = GetTrack(trackID) as SoundTrack;

            if (track != null)
            {
                track.IsEffects = isEffect;
            }
        }

        private void Api_OnSoundTrackSoundAdded(string trackID, string soundID)
        {
            SoundTrack track = GetTrack(trackID) as SoundTrack;
            // The sound is looked up in the shared sound list before the track is checked.
            Sound sound = GarvelixViewModel.Instance.Sounds.GetSound(soundID);

            if (track != null)
            {
                // An uncached sound is loaded from the package, and the callback assigns it to
                // this track when it is supplied; a cached sound is assigned at once.
                if (sound == null)
                {
                    GarvelixViewModel.Instance.Sounds.LoadFromPackage(soundID, null, s => { track.Sound = s; });
                }
                else
                {
                    track.Sound = sound;
                }
            }
        }

        /// <summary>
        /// The soundID argument is not consulted, so whatever sound the track holds is cleared.
        /// </summary>
        private void Api_OnSoundTrackSoundRemoved(string trackID, string soundID)
        {
            SoundTrack track = GetTrack(trackID) as SoundTrack;

            if (track != null)
            {
                track.Sound = null;
            }
        }

        /// <summary>
        /// A block whose track is unknown is dropped without raising BlockSpawned.
        /// </summary>
        private void Api_OnBlockSpawned(string trackID, string blockID)
        {
            Track track = GetTrack(trackID);

            if (track != null)
            {
                // Like tracks, each block is held both in the global list and in its owning
                // track's list.
                Block block = new Block(track, blockID);
                AllBlocks.Add(block);
                track.AllBlocks.Add(block);

                BlockSpawned(this, new EventArgs<Block>(block));
            }
        }

        /// <summary>
        /// BlockDeleted fires only when the block was found, and only after it has left both lists.
        /// </summary>
        private void Api_OnBlockDeleted(string blockID)
        {
            Block block = GetBlock(blockID);

            if (block != null)
            {
                Track track = block.Owner;

                if (track != null)
                {
                    track.AllBlocks.Remove(block);
                }

                AllBlocks.Remove(block);

                BlockDeleted(this, new EventArgs<Block>(block));
            }
        }

        /// <summary>
        /// Times arrive as whole milliseconds; for example, time 1500 becomes a StartTime of 1.5
        /// seconds.
        /// </summary>
        private void Api_OnBlockTimeChanged(string blockID, int time, int duration, int desiredDuration)
        {
            Block block = GetBlock(blockID);

            if (block != null)
            {
                block.StartTime = TimeSpan.FromMilliseconds(time);
                block.Duration = TimeSpan.FromMilliseconds(duration);
                block.DesiredDuration = TimeSpan.FromMilliseconds(desiredDuration);
            }
        }

        private void Api_OnBlockStateChanged(string blockID, BlockTypeID typeID, string label, bool isVisible, uint colour, bool isFixAvailable)
        {
            Block block = GetBlock(blockID);

            if (block != null)
            {
                // The block type can change after spawn, so TypeID is overwritten together with
                // the rest of the state.
                block.TypeID = typeID;
                block.Label = string.IsNullOrWhiteSpace(label) ? null : label;
                block.IsVisible = isVisible;
                block.Colour.Rgb = colour;
                block.IsFixAvailable = isFixAvailable;
            }
        }

        /// <summary>
        /// Lets callers report a change of directed actor; it only re-runs RefreshIsArmed.
        /// </summary>
        public void DirectedActorChanged()
        {
            RefreshIsArmed();
        }

        /// <summary>
        /// A track is armed when it is the directed item itself, or when its owner is the directed
        /// item and its type matches the mode. For example, in DirectCharacterEyesAndHead an owned
        /// EyeSize track is armed, but an owned Speech track leaves the inner switch and returns
        /// false. Modes with no case also return false.
        /// </summary>
        private static bool IsArmed(Track track, UIModes mode, IDirectable directedActor)
        {
            if (directedActor == null)
            {
                return false;
            }

            // The directable is replaced by what GetFudgedActualDirectable returns, and that
            // result may itself be null.
            directedActor = directedActor.GetFudgedActualDirectable();

            if (directedActor == null)
            {
                return false;
            }

            // Reference comparison: a track that is directed directly is armed in every mode.
            if (directedActor == track)
            {
                return true;
            }

            if (track.Owner == directedActor)
            {
                switch (mode)
                {
                    case UIModes.PrepareDialogue:
                    case UIModes.DirectDialogue:
                        return (track.TypeID == TrackTypeID.Speech);

                    case UIModes.PrepareSoundEffects:
                    case UIModes.DirectSoundEffects:
                        return (track.TypeID == TrackTypeID.Sound);

                    case UIModes.DirectCharacterEyesAndHead:
                        switch (track.TypeID)
                        {
                            case TrackTypeID.EyeDirection:
                            case TrackTypeID.EyeSize:
                            case TrackTypeID.HeadDirection:
                                return true;
                        }
                        break;

                    case UIModes.PrepareCharacterActions:
                    case UIModes.DirectCharacterActions:
                        return (track.TypeID == TrackTypeID.CharacterAction);

                    case UIModes.DirectCharacterMovement:
                        return (track.TypeID == TrackTypeID.CharacterMove);

                    case UIModes.PrepareCharacterProperties:
                    case UIModes.DirectCharacterProperties:
                        return (track.TypeID == TrackTypeID.Property);

                    case UIModes.DirectCameraCuts:
                        return (track.TypeID == TrackTypeID.Camera);

                    // Camera movement modes arm ObjectMove tracks, the same type the object
                    // movement modes use.
                    case UIModes.PrepareCameraMovement:
                    case UIModes.DirectCameraMovement:
                        return (track.TypeID == TrackTypeID.ObjectMove);

                    case UIModes.PrepareObjectMovement:
                    case UIModes.DirectObjectMovement:
                        return (track.TypeID == TrackTypeID.ObjectMove);

                    case UIModes.PrepareObjectProperties:
                    case UIModes.DirectObjectProperties:
                        return (track.TypeID == TrackTypeID.Property);
                }
            }

            return false;
        }
    }
}
