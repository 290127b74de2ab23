/*
 * Backs the audio-preparation dialog. It builds the dialog through the view model's dialog factory
 * and exposes a command that asks the API to create a sound track. While the dialog is open, it
 * refreshes the actor list whenever any sound track reports an effects change. OnDialogCreated
 * hooks IsEffectsChanged on every existing sound track and listens for spawned and deleted tracks
 * to hook or unhook later ones. OnDialogClosed undoes all of these subscriptions.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs.Direct
{
    public class DirectAudioDialogData : BaseDirectDialogData
    {
        // Constructors  ...................................................

        public DirectAudioDialogData()
            : base(UIModes.PrepareAudio, UIModes.None)
        {
            NewCommand = new DelegateCommand(New);
        }

        public override DirectedActorTypeID DirectedActorType
        {
            get { return DirectedActorTypeID.Audio; }
        }

        public ICommand NewCommand { get; private set; }

        // Private  ........................................................

        private void New()
        {
            // The request is dropped silently when the API is not initialised.
            if (Garvelix.Services.Api.ApiManager.IsInitialised)
            {
                Garvelix.Services.Api.ApiManager.CreateSoundTrack();
            }
        }

        private void Tracks_TrackSpawned(object sender, Garvelix.UI.Library.EventArgs<Actors.Tracks.Track> e)
        {
            // Only sound tracks raise the effects event; other track types pass through with no
            // subscription.
            var ffTrack = e.Value as Actors.Tracks.SoundTrack;
            if (ffTrack != null)
            {
                ffTrack.IsEffectsChanged += SoundTrack_IsEffectsChanged;
            }
        }

        private void Tracks_TrackDeleted(
            object sender, Garvelix.UI.Library.EventArgs<Actors.Tracks.Track> e)
        {
            var ffTrack = e.Value as Actors.Tracks.SoundTrack;
            if (ffTrack != null)
            {
                // Unhooking here stops a deleted track from holding a reference to this object and
                // triggering RefreshActors.
                ffTrack.IsEffectsChanged -= SoundTrack_IsEffectsChanged;
            }
        }

        private void SoundTrack_IsEffectsChanged(object sender, EventArgs e)
        {
            // Any effects change on any hooked track refreshes the whole actor list rather than a
            // single entry.
            RefreshActors();
        }

        // Overrides  ......................................................

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreatePrepareAudioDialog(this);
        }

        protected override void OnDialogCreated()
        {
            base.OnDialogCreated();

            // Tracks that already exist when the dialog opens are hooked here, and later ones are
            // hooked by Tracks_TrackSpawned, so both steps are needed to cover every sound track.
            foreach (var track in GetVM().Tracks.AllTracks.OfType<Actors.Tracks.SoundTrack>())
            {
                track.IsEffectsChanged += SoundTrack_IsEffectsChanged;
            }
            GetVM().Tracks.TrackSpawned += Tracks_TrackSpawned;
            GetVM().Tracks.TrackDeleted += Tracks_TrackDeleted;
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();

            // This mirrors OnDialogCreated. A track handler left attached would keep calling
            // RefreshActors after the dialog is gone.
            GetVM().Tracks.TrackSpawned -= Tracks_TrackSpawned;
            GetVM().Tracks.TrackDeleted -= Tracks_TrackDeleted;

            foreach (var track in GetVM().Tracks.AllTracks.OfType<Actors.Tracks.SoundTrack>())
            {
                track.IsEffectsChanged -= SoundTrack_IsEffectsChanged;
            }
        }
    }
}
