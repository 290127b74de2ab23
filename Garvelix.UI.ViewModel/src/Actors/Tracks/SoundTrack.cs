/*
 * Timeline track view model for sound. It adds an effects flag, a current Sound, and commands to
 * delete the track or edit its sound. Deleting and editing do not change local state directly:
 * each goes to the services API by track ID, and every API call is skipped while ApiManager is not
 * initialised. When the edit dialog completes, it either sets the track's sound or, if it returns
 * no sound, deletes the track. Changes to IsEffects are re-raised as the plain IsEffectsChanged
 * event.
 */
using System;
using System.Windows.Input;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Dialogs.Editor;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.State;

namespace Garvelix.UI.ViewModel.Actors.Tracks
{
    public class SoundTrack : Track
    {
        /// <summary>
        /// Placeholder track with no owner, ID or group label, marked IsNull and given a localised
        /// default label. It is a static field, so all users share this one instance.
        /// </summary>
        public static SoundTrack NullSoundTrack = new SoundTrack(null, null, TrackTypeID.Sound, null, true, true, true) { IsNull=true, DefaultLabel=Services.Api.ApiManager.Localise("SoundTrack", "SOUND_TRACK_NONE") };


        public SoundTrack(Actor owner, String trackID, TrackTypeID typeID, string groupLabel, bool isDurational, bool isReorderable, bool isOverlapping)
            :
            base(owner, trackID, typeID, groupLabel, isDurational, isReorderable, isOverlapping)
        {
            m_IsEffects = new NotifyMember<bool>(this, "IsEffects", false);
            m_Sound = new NotifyMember<Sound>(this, "Sound", null);

            // The can-execute check reads CanDelete, which this class overrides to true, so the
            // command is always enabled.
            DeleteCommand = new DelegateCommand(Delete, () => CanDelete);
            ShowEditDialogCommand = new DelegateCommand(ShowEditDialog);

            // The handler is attached after m_IsEffects exists, so every later change to IsEffects
            // is forwarded through IsEffectsChanged.
            m_IsEffects.Changed += new EventHandler<ChangedEventArgs<bool>>(IsEffects_Changed);
        }

        public override bool CanDelete
        {
            get { return true; }
        }

        private NotifyMember<bool> m_IsEffects;
        public bool IsEffects
        {
            get { return m_IsEffects.Value; }
            set { m_IsEffects.Value = value; }
        }

        private NotifyMember<Sound> m_Sound;
        public Sound Sound
        {
            get { return m_Sound.Value; }
            set { m_Sound.Value = value; }
        }

        /// <summary>
        /// This override replaces the base rule, so camera cuts return false here. Audio direction
        /// is allowed only for non-effects tracks, SoundEffects direction is allowed for any sound
        /// track, and every other type is refused.
        /// </summary>
        public override bool IsDirectable(DirectedActorTypeID typeID)
        {
            switch (typeID)
            {
                case DirectedActorTypeID.Audio:
                    return !IsEffects;
                case DirectedActorTypeID.SoundEffects:
                    return true;
            }
            return false;
        }

        public void Delete()
        {
            if (Services.Api.ApiManager.IsInitialised)
            {
                Services.Api.ApiManager.DeleteSoundTrack(ID);
            }
        }

        public void AddSound(Sound sound)
        {
            if (Services.Api.ApiManager.IsInitialised && sound != null)
            {
                Services.Api.ApiManager.AddSoundEvent(ID, sound.ID);
            }
        }

        public void ShowEditDialog()
        {
            EditAudioDialogData dlg = new EditAudioDialogData(Sound);
            // A non-null result sets the track's sound at offset 0 with the sound's volume, but
            // only while the API is initialised and not inside a handler. A null result deletes
            // the track instead.
            dlg.Completed += delegate(object sender, EventArgs<Sound> e)
            {
                if (e.Value != null)
                {
                    if (Services.Api.ApiManager.IsInitialised && !Services.Api.ApiManager.IsInHandler)
                    {
                        Sound newSound = e.Value;

                        Services.Api.ApiManager.SetSoundTrack(ID, newSound != null ? newSound.ID : null, 0, newSound != null ? (float)newSound.Volume : 0f);
                    }
                }
                else
                {
                    Delete();
                }
            };
            dlg.ShowDialog(true);
        }

        /// <summary>
        /// Starts with an empty delegate, so raising it never needs a null check.
        /// </summary>
        public event EventHandler IsEffectsChanged = delegate { };

        private void IsEffects_Changed(object sender, EventArgs e)
        {
            IsEffectsChanged(this, EventArgs.Empty);
        }

        public ICommand DeleteCommand
        {
            get;
            private set;
        }

        public ICommand ShowEditDialogCommand
        {
            get;
            private set;
        }
    }
}
