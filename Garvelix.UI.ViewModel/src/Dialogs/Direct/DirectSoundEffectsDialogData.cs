/*
 * Drives the sound-effects panel of direct mode, which lists the view model's foley sounds and
 * handles a click or a numpad index on one of them. What a click does depends on the state. While
 * preparing, it opens an audio editor, and that editor's result reassigns the sound's foley slot
 * through ApiManager. While recording, it adds the sound to the directed sound track. Otherwise it
 * plays the sound. The base class receives the PrepareSoundEffects and DirectSoundEffects modes,
 * and the two matching global commands are exposed for the view.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors.Tracks;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Dialogs.Editor;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs.Direct
{
    public class DirectSoundEffectsDialogData : BaseDirectDialogData
    {
        public DirectSoundEffectsDialogData() : base(UIModes.PrepareSoundEffects, UIModes.DirectSoundEffects)
        {
            SoundClickCommand = new DelegateCommand<Sound>(OnSoundClicked);

            PrepareCommand = GlobalCommands.PrepareSoundEffects;
            DirectCommand = GlobalCommands.DirectSoundEffects;
        }

        public override DirectedActorTypeID DirectedActorType
        {
            get { return DirectedActorTypeID.SoundEffects; }
        }
        
        public ObservableCollection<Sound> SoundEffects
        {
            // Returns the view model's FoleySounds collection itself. Its order therefore sets the
            // index used by numpad input and by SetFoleySound.
            get { return GetVM().Sounds.FoleySounds; }
        }
        
        public ICommand SoundClickCommand
        {
            get;
            private set;
        }

        public ICommand PrepareCommand
        {
            get;
            private set;
        }

        public ICommand DirectCommand
        {
            get;
            private set;
        }
        
        private void OnSoundClickedByIndex(int index)
        {
            var soundEffects = SoundEffects;

            // Indices outside the list are ignored. For example, with 4 sounds, index 0 clicks the
            // first sound, while 4 or -1 do nothing.
            if ((index >= 0) && (index < soundEffects.Count))
            {
                OnSoundClicked(soundEffects[index]);
            }
        }
        
        private void OnSoundClicked(Sound sound)
        {
            if (sound != null)
            {
                // The index is taken when the click happens, and the Completed handler uses it
                // later. The engine slot written is therefore the sound's position at click time.
                int foleyIndex = SoundEffects.IndexOf(sound);

                if (IsPreparing)
                {
                    var dialog = new EditAudioDialogData(sound);
                    dialog.Completed += (sender, e) =>
                        {
                            // When the editor completes with no value, an empty ID is sent for the
                            // slot. Otherwise the chosen sound's ID is sent.
                            if (ReferenceEquals(e.Value, null))
                            {
                                Garvelix.Services.Api.ApiManager.SetFoleySound(foleyIndex, "");
                            }
                            else
                            {
                                Garvelix.Services.Api.ApiManager.SetFoleySound(foleyIndex, e.Value.ID);
                            }
                        };

                    dialog.ShowDialog(true);
                }
                else if (IsRecording)
                {
                    // In recording mode the directed actor is treated as a SoundTrack, and the
                    // clicked sound is appended to it.
                    var track = DirectedActor as SoundTrack;
                    
                    track.AddSound(sound);
                }
                else
                {
                    sound.Play();
                }
            }
        }
        
        protected override void OnNumpadInput(string input, int index)
        {
            // The base handling runs first. Only a non-negative index goes on to select a sound,
            // and OnSoundClickedByIndex checks the upper bound.
            base.OnNumpadInput(input, index);

            if (index >= 0)
            {
                OnSoundClickedByIndex(index);
            }
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateDirectSoundEffectsDialog(this);
        }
    }
}
