/*
 * Keeps, for each DirectedActorTypeID, which actor or track is being directed, and exposes the one
 * for the current UI mode as DirectedActor. SetDirectedActor writes to m_DirectedActors and raises
 * DirectedActorChanged. SyncDirectedActor then recomputes DirectedActor from the mode. Actor,
 * track and mode-change events run SyncDirectedActors before SyncDirectedActor. This keeps each
 * type's entry while it still qualifies, or fills an empty entry with the first eligible
 * directable in AllDirectables. DirectedActor changes and entering or leaving prepare and direct
 * modes reach ApiManager.SetDirect.
 */
using System;
using System.Collections.Generic;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Interfaces;
using Garvelix.UI.ViewModel.Actors.Tracks;
using Garvelix.UI.Library;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.State
{
    #region directed actor manager
    public class DirectedActorManager : BaseNotify
    {
        private ActorManager m_ActorManager;
        private TrackManager m_TrackManager;
        private UIMode m_Mode;

        private NotifyMember<DirectedActorTypeID> m_DirectedActorTypeID;
        private NotifyMember<IDirectable> m_DirectedActor;
        /// <summary>
        /// A missing key and a null value both mean that nothing is directed for that type.
        /// </summary>
        private Dictionary<DirectedActorTypeID, IDirectable> m_DirectedActors = new Dictionary<DirectedActorTypeID, IDirectable>();

        public DirectedActorManager(ActorManager actors, TrackManager tracks, UIMode mode)
        {
            m_ActorManager = actors;
            m_TrackManager = tracks;
            m_Mode = mode;

            // create a collection of all possible directables.
            AllDirectables = new CompositeObservableCollection<IDirectable>(
                m_ActorManager.AllActors,
                m_TrackManager.AllTracks
                );

            // create and initialize properties.
            m_DirectedActorTypeID = new NotifyMember<DirectedActorTypeID>(this, "DirectedActorTypeID", DirectedActorTypeID.None);
            // Starts null and stays so until an event triggers SyncDirectedActor.
            m_DirectedActor = new NotifyMember<IDirectable>(this, "DirectedActor", null);

            // add events on properties
            m_DirectedActorTypeID.Changed += new EventHandler<ChangedEventArgs<DirectedActorTypeID>>(DirectedActorTypeID_Changed);
            // DirectedActor_Changed is where TrackManager and ApiManager are told, so any change
            // of DirectedActor leads to those calls.
            m_DirectedActor.Changed += new EventHandler<ChangedEventArgs<IDirectable>>(DirectedActor_Changed);

            // cross-link the event handlers.
            m_ActorManager.ChosenActorChanged += new EventHandler<EventArgs<PhysicalActor>>(Actors_ChosenActorChanged);
            m_ActorManager.ActorSpawned += new EventHandler<EventArgs<Actor>>(Actors_ActorSpawned);
            m_ActorManager.ActorDeleted += new EventHandler<EventArgs<Actor>>(Actors_ActorDeleted);

            m_TrackManager.TrackSpawned += new EventHandler<EventArgs<Track>>(Tracks_TrackSpawned);
            m_TrackManager.TrackDeleted += new EventHandler<EventArgs<Track>>(Tracks_TrackDeleted);

            // UIModeChanged resyncs everything, while the entering and exiting events only call
            // SetDirect for the directable of the mode concerned.
            m_Mode.UIModeChanged += new EventHandler<ChangedEventArgs<UIModes>>(Mode_UIModeChanged);
            m_Mode.EnteringPrepareMode += new EventHandler<EventArgs<UIModes>>(Mode_EnteringPrepareMode);
            m_Mode.ExitingPrepareMode += new EventHandler<EventArgs<UIModes>>(Mode_ExitingPrepareMode);
            m_Mode.EnteringDirectMode += new EventHandler<EventArgs<UIModes>>(Mode_EnteringDirectMode);
            m_Mode.ExitingDirectMode += new EventHandler<EventArgs<UIModes>>(Mode_ExitingDirectMode);
        }

        /// <summary>
        /// SyncDirectedActors takes the first eligible entry in this collection's enumeration
        /// order, so that order decides which actor or track fills an empty slot.
        /// </summary>
        public CompositeObservableCollection<IDirectable> AllDirectables { get; private set; }

        public void SetDirectedActor(DirectedActorTypeID typeID, IDirectable directable)
        {
            // Uses reference comparison; storing the current value again, or null for a type with
            // no entry, raises no event and does not resync.
            if (GetDirectedActor(typeID) != directable)
            {
                m_DirectedActors[typeID] = directable;
                m_DirectedActorChanged(this, new EventArgs<DirectedActorTypeID>(typeID));
                // DirectedActorChanged handlers run before DirectedActor is recomputed here.
                SyncDirectedActor();
            }
        }

        public IDirectable GetDirectedActor(DirectedActorTypeID typeID)
        {
            IDirectable directable = null;
            // TryGetValue leaves directable null when the type has no entry.
            m_DirectedActors.TryGetValue(typeID, out directable);
            return directable;
        }

        public IDirectable GetDirectedActor(UIModes mode)
        {
            return GetDirectedActor(GetDirectedActorTypeID(mode));
        }

        public IDirectable DirectedActor
        {
            get { return m_DirectedActor.Value; }
            private set { m_DirectedActor.Value = value; }
        }

        public DirectedActorTypeID DirectedActorTypeID
        {
            // Computed from the current mode on each read, not from m_DirectedActorTypeID.
            get { return GetDirectedActorTypeID(m_Mode.Mode); }
        }

        public static DirectedActorTypeID GetDirectedActorTypeID(UIModes mode)
        {
            // Prepare and direct variants share a type; for example PrepareDialogue and
            // DirectCharacterEyesAndHead both give Character. Modes not listed give None.
            switch (mode)
            {
                case UIModes.PrepareCameraCuts:
                case UIModes.DirectCameraCuts:
                    return DirectedActorTypeID.CameraCuts;

                case UIModes.PrepareCameraMovement:
                case UIModes.DirectCameraMovement:
                    return DirectedActorTypeID.Camera;

                case UIModes.PrepareDialogue:
                case UIModes.PrepareCharacterProperties:
                case UIModes.DirectDialogue:
                case UIModes.DirectCharacterMovement:
                case UIModes.DirectCharacterProperties:
                case UIModes.DirectCharacterEyesAndHead:
                    return DirectedActorTypeID.Character;

                case UIModes.PrepareCharacterActions:
                case UIModes.DirectCharacterActions:
                    return DirectedActorTypeID.CharacterActions;

                case UIModes.PrepareObjectMovement:
                case UIModes.DirectObjectMovement:
                    return DirectedActorTypeID.ObjectMovement;

                case UIModes.PrepareObjectProperties:
                case UIModes.DirectObjectProperties:
                    return DirectedActorTypeID.ObjectProperties;

                case UIModes.PrepareSoundEffects:
                case UIModes.DirectSoundEffects:
                    return DirectedActorTypeID.SoundEffects;

                default:
                    return DirectedActorTypeID.None;
            }
        }

        private EventHandler<EventArgs<DirectedActorTypeID>> m_DirectedActorChanged = delegate { };
        public event EventHandler<EventArgs<DirectedActorTypeID>> DirectedActorChanged
        {
            add { m_DirectedActorChanged += value; }
            remove { m_DirectedActorChanged -= value; }
        }

        private void Actors_ChosenActorChanged(object sender, EventArgs<PhysicalActor> e)
        {
            // The chosen actor becomes the entry for every type it qualifies for, replacing
            // earlier choices, before the sync passes run.
            AttemptToDirect(e.Value);
            SyncDirectedActors();
            SyncDirectedActor();
        }

        private void Actors_ActorSpawned(object sender, EventArgs<Actor> e)
        {
            AttemptToDirect(e.Value);
            SyncDirectedActors();
            SyncDirectedActor();
        }

        private void Actors_ActorDeleted(object sender, EventArgs<Actor> e)
        {
            OnDirectableDeleted(e.Value);
            SyncDirectedActors();
            SyncDirectedActor();
        }

        private void Tracks_TrackSpawned(object sender, EventArgs<Track> e)
        {
            // A new track is not directed outright; it is only picked when some type's entry is
            // empty.
            SyncDirectedActors();
            SyncDirectedActor();
        }

        private void Tracks_TrackDeleted(object sender, EventArgs<Track> e)
        {
            OnDirectableDeleted(e.Value);
            SyncDirectedActors();
            SyncDirectedActor();
        }

        private void Mode_UIModeChanged(object sender, ChangedEventArgs<UIModes> e)
        {
            SyncDirectedActors();
            SyncDirectedActor();
        }

        private void Mode_EnteringPrepareMode(object sender, EventArgs<UIModes> e)
        {
            // The directable stored for the entered mode's type may be null, in which case
            // SetDirect sends an empty ID.
            SetDirect(GetDirectedActor(e.Value), e.Value);
        }

        private void Mode_ExitingPrepareMode(object sender, EventArgs<UIModes> e)
        {
            SetDirect(GetDirectedActor(e.Value), UIModes.None);
        }

        private void Mode_EnteringDirectMode(object sender, EventArgs<UIModes> e)
        {
            SetDirect(GetDirectedActor(e.Value), e.Value);
        }

        private void Mode_ExitingDirectMode(object sender, EventArgs<UIModes> e)
        {
            SetDirect(GetDirectedActor(e.Value), UIModes.None);
        }

        private void DirectedActorTypeID_Changed(object sender, EventArgs e)
        {
            SyncDirectedActors();
        }

        private void DirectedActor_Changed(object sender, ChangedEventArgs<IDirectable> e)
        {
            // TrackManager is told before any ApiManager call.
            m_TrackManager.DirectedActorChanged();

            // The previous directable is sent with UIModes.None before the new one is sent with
            // the current mode.
            SetDirect(e.OldValue, UIModes.None);
            SetDirect(e.Value, m_Mode.Mode);
        }

        private void AttemptToDirect(IDirectable directable)
        {
            if (directable != null)
            {
                // Enum.GetValues includes every member, None too, so a directable is stored under
                // each type for which IsDirectable is true.
                foreach (DirectedActorTypeID typeID in Enum.GetValues(typeof(DirectedActorTypeID)))
                {
                    if (directable.IsDirectable(typeID))
                    {
                        SetDirectedActor(typeID, directable);
                    }
                }
            }
        }

        private void SyncDirectedActors()
        {
            // For each type, the entry is cleared if it no longer qualifies, and an empty entry is
            // filled from AllDirectables. If the Camera entry stops qualifying and a track
            // qualifies, the track takes over; if nothing qualifies, the entry stays null.
            foreach (DirectedActorTypeID typeID in Enum.GetValues(typeof(DirectedActorTypeID)))
            {
                IDirectable directedActor = GetDirectedActor(typeID);

                if (directedActor != null && !directedActor.IsDirectable(typeID))
                {
                    SetDirectedActor(typeID, null);
                    directedActor = null;
                }

                if (directedActor == null)
                {
                    foreach (IDirectable directable in AllDirectables)
                    {
                        if (directable.IsDirectable(typeID))
                        {
                            SetDirectedActor(typeID, directable);
                            // Stops at the first match so only one directable is chosen per type.
                            break;
                        }
                    }
                }
            }
        }

        private void SyncDirectedActor()
        {
            // Picks the entry for the type that the current mode maps to, which for unmapped modes
            // is the None entry.
            DirectedActor = GetDirectedActor(DirectedActorTypeID);
        }

        private void OnDirectableDeleted(IDirectable directable)
        {
            foreach (DirectedActorTypeID typeID in Enum.GetValues(typeof(DirectedActorTypeID)))
            {
                // Clears every type the deleted directable held, such as a character stored under
                // both Character and CharacterActions.
                if (GetDirectedActor(typeID) == directable)
                {
                    SetDirectedActor(typeID, null);
                }
            }
        }

        private void SetDirect(IDirectable directable, UIModes mode)
        {
            // A null directable is sent as an empty ID.
            string id = directable != null ? directable.ID : string.Empty;

            // this event can safely occur when there is no actor.
            // this is the case most notably when Keys.Enter is pressed but no actors have been loaded yet.
            if (ApiManager.IsInitialised)
            {
                ApiManager.SetDirect(id, UIMode.GetDirectLevel(mode), UIMode.GetDirectAction(mode));
            }
        }
    }
    #endregion
}
