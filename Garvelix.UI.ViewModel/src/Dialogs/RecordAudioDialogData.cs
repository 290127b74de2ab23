/*
 * Dialog data for recording a sound, playing it back and handing it to a listener. Record and Stop
 * call the API manager to start and stop recording, and after a stop the recorded package is
 * loaded through the sounds manager and becomes Sound. IsRecording, IsPlaying, CurrentTime, Volume
 * and Duration are not set by the commands themselves but by sound manager event handlers, which
 * are attached in OnDialogCreated and detached in OnDialogClosed. Each change to Sound,
 * IsRecording or IsPlaying refreshes the can-execute state of all four commands.
 */
using System;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.View;
namespace Garvelix.UI.ViewModel.Dialogs
{
    public class RecordAudioDialogData : BaseDialogData
    {
        #region Constructor

        /// <summary>
        /// The notifying members start with no sound, both flags false, zero times and zero volume.
        /// </summary>
        public RecordAudioDialogData()
        {
            m_Sound = new NotifyMember<Sound>(this, "Sound", null);
            m_IsRecording = new NotifyMember<bool>(this, "IsRecording", false);
            m_IsPlaying = new NotifyMember<bool>(this, "IsPlaying", false);
            m_Duration = new NotifyMember<TimeSpan>(this, "Duration", default(TimeSpan));
            m_CurrentTime = new NotifyMember<TimeSpan>(this, "CurrentTime", default(TimeSpan));
            m_Volume = new NotifyMember<float>(this, "Volume", 0f);

            // Only these three values affect command availability, so only they trigger
            // RefreshCommands.
            m_Sound.Changed += Sound_Changed;

            m_IsRecording.Changed += IsRecording_Changed;

            m_IsPlaying.Changed += IsPlaying_Changed;

            RecordCommand = new DelegateCommand(Record, CanRecord);

            PlayCommand = new DelegateCommand(Play, CanPlay);

            StopCommand = new DelegateCommand(Stop, CanStop);

            // CanChoose is a property, so a lambda wraps it to fit the can-execute delegate.
            OKCommand = new DelegateCommand(Choose, () => CanChoose);

            // Cancel is built without a can-execute check.
            CancelCommand = new DelegateCommand(Cancel);
        }

        #endregion

        #region Properties

        public Sound Sound
        {
            get
            {
                return m_Sound.Value;

            }
            private set
            {
                m_Sound.Value = value;
            }

        }

        /// <summary>
        /// Recording is allowed only while neither recording nor playing. An existing Sound does
        /// not block it, and the new recording replaces that sound once it is stopped.
        /// </summary>
        public bool CanRecord()
        {
            return IsStopped;
        }

        public bool IsRecording
        {
            get
            {
                return m_IsRecording.Value;

            }
            private set
            {
                m_IsRecording.Value = value;
            }

        }

        /// <summary>
        /// Playback needs a loaded sound and neither recording nor playback in progress.
        /// </summary>
        public bool CanPlay()
        {
            return Sound != null && IsStopped;
        }


        public bool IsPlaying
        {
            get
            {
                return m_IsPlaying.Value;

            }
            private set
            {
                m_IsPlaying.Value = value;
            }

        }

        /// <summary>
        /// Stop is enabled while either recording or playing.
        /// </summary>
        public bool CanStop()
        {
            return !IsStopped;
        }

        /// <summary>
        /// This value is derived and has no NotifyMember, so no change notification is raised for
        /// it.
        /// </summary>
        public bool IsStopped
        {
            get
            {
                return !IsRecording && !IsPlaying;
            }
        }


        /// <summary>
        /// Updated from the sound manager's recording-duration events.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                return m_Duration.Value;

            }
            private set
            {
                m_Duration.Value = value;
            }

        }


        /// <summary>
        /// Playback position of Sound, taken from playback events and reset to zero when that sound
        /// stops.
        /// </summary>
        public TimeSpan CurrentTime
        {
            get
            {
                return m_CurrentTime.Value;

            }
            private set
            {
                m_CurrentTime.Value = value;
            }

        }


        /// <summary>
        /// Latest recording volume reported by the sound manager.
        /// </summary>
        public float Volume
        {
            get
            {
                return m_Volume.Value;

            }
            private set
            {
                m_Volume.Value = value;
            }

        }

        #endregion

        #region RecordCommand

        /// <summary>
        /// Only asks the API to start. IsRecording becomes true later, when SoundRecordingStarted
        /// arrives, and the commands refresh only then.
        /// </summary>
        public void Record()
        {
            Services.Api.ApiManager.StartSoundRecording();
        }

        public DelegateCommand RecordCommand
        {
            get;
            private set;
        }

        #endregion

        #region PlayCommand

        /// <summary>
        /// Play sets no state itself; IsPlaying is set by the playback-started event for this
        /// sound.
        /// </summary>
        public void Play()
        {
            var sound = Sound;

            if (sound != null)
            {
                sound.Play();
            }
        }

        public DelegateCommand PlayCommand
        {
            get;
            private set;
        }

        #endregion

        #region StopCommand

        /// <summary>
        /// Stops playback first, then recording if the sounds manager reports one in progress. The
        /// recording stop completes through a callback: it receives the package, loads it as a
        /// sound labelled "Recorded sound", and only then assigns Sound, which refreshes the
        /// commands.
        /// </summary>
        public void Stop()
        {
            var sound = Sound;

            if (sound != null)
            {
                if (sound.IsPlaying)
                {
                    sound.Stop();
                }
            }

            if (GetVM().Sounds.IsRecording)
            {
                Services.Api.ApiManager.StopSoundRecording(s =>
                {
                    GarvelixViewModel.Instance.Sounds.LoadFromPackage(s, "Recorded sound", t =>
                    {
                        Sound = t;
                    });
                });
            }
        }

        public DelegateCommand StopCommand
        {
            get;
            private set;
        }

        #endregion

        #region OKCommand

        public ICommand OKCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Starts with an empty handler, so raising it with no subscribers does nothing.
        /// </summary>
        public event EventHandler<EventArgs<Sound>> Picked = delegate { };

        /// <summary>
        /// OK needs a sound and no recording in progress. Playing is allowed, because Choose stops
        /// playback first.
        /// </summary>
        private bool CanChoose
        {
            get
            {
                if (Sound != null && !IsRecording)
                {
                    return true;
                }

                return false;
            }
        }


        /// <summary>
        /// The dialog closes even when no sound passes the check and Picked is not raised.
        /// </summary>
        private void Choose()
        {
            Stop();

            if (Sound != null && !IsRecording)
            {
                if (Picked != null)
                {
                    Picked(this, new EventArgs<Sound>(Sound));
                }
            }

            CloseDialog();
        }

        #endregion

        #region CancelCommand

        public ICommand CancelCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Stops any playback or recording and closes without raising Picked.
        /// </summary>
        private void Cancel()
        {
            Stop();

            CloseDialog();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// OKCommand is typed as ICommand, so it is cast back to DelegateCommand to raise its
        /// notification.
        /// </summary>
        private void RefreshCommands()
        {
            RecordCommand.RaiseCanExecuteChanged();
            PlayCommand.RaiseCanExecuteChanged();
            StopCommand.RaiseCanExecuteChanged();
            ((DelegateCommand)OKCommand).RaiseCanExecuteChanged();
        }

        private void Sound_Changed(object sender, ChangedEventArgs<Sound> e)
        {
            RefreshCommands();
        }

        private void IsRecording_Changed(object sender, ChangedEventArgs<bool> e)
        {
            RefreshCommands();
        }

        private void IsPlaying_Changed(object sender, ChangedEventArgs<bool> e)
        {
            RefreshCommands();
        }


        /// <summary>
        /// Playback events arrive for any sound the manager plays. Each playback handler ignores
        /// events for sounds other than this dialog's Sound.
        /// </summary>
        private void SoundManager_SoundPlaybackStarted(object sender, EventArgs<Sound> e)
        {
            if (Sound == e.Value)
            {
                IsPlaying = true;
                CurrentTime = e.Value.CurrentTime;
            }
        }

        private void SoundManager_SoundPlaybackUpdated(object sender, EventArgs<Sound> e)
        {
            if (Sound == e.Value)
            {
                CurrentTime = e.Value.CurrentTime;
            }
        }

        private void SoundManager_SoundPlaybackStopped(object sender, EventArgs<Sound> e)
        {
            if (Sound == e.Value)
            {
                IsPlaying = false;
                CurrentTime = TimeSpan.Zero;
            }
        }


        /// <summary>
        /// Recording events carry no sound, so the recording handlers update state without any
        /// ownership check.
        /// </summary>
        private void SoundManager_SoundRecordingStarted(object sender, System.EventArgs e)
        {
            IsRecording = true;
        }

        private void SoundManager_SoundRecordingVolumeChanged(object sender, EventArgs<float> e)
        {
            Volume = e.Value;
        }

        private void SoundManager_SoundRecordingDurationChanged(object sender, EventArgs<TimeSpan> e)
        {
            Duration = e.Value;
        }

        private void SoundManager_SoundRecordingStopped(object sender, System.EventArgs e)
        {
            IsRecording = false;
        }

        #endregion

        #region Base methods

        protected override Garvelix.UI.ViewModel.View.IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateRecordAudioDialog(this);
        }

        protected override void OnDialogCreated()
        {
            base.OnDialogCreated();

            GetVM().Sounds.SoundPlaybackStarted += SoundManager_SoundPlaybackStarted;
            GetVM().Sounds.SoundPlaybackUpdated += SoundManager_SoundPlaybackUpdated;
            GetVM().Sounds.SoundPlaybackStopped += SoundManager_SoundPlaybackStopped;

            GetVM().Sounds.SoundRecordingStarted += SoundManager_SoundRecordingStarted;
            GetVM().Sounds.SoundRecordingVolumeChanged += SoundManager_SoundRecordingVolumeChanged;
            GetVM().Sounds.SoundRecordingDurationChanged += SoundManager_SoundRecordingDurationChanged;
            GetVM().Sounds.SoundRecordingStopped += SoundManager_SoundRecordingStopped;

        }

        /// <summary>
        /// Hiding stops playback and recording but keeps the event subscriptions; those are removed
        /// only on close.
        /// </summary>
        protected override void OnDialogHidden()
        {
            base.OnDialogHidden();

            Stop();
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();

            // Stop runs before the handlers are detached, so stop events raised during the call
            // can still update this dialog's flags.
            Stop();

            GetVM().Sounds.SoundPlaybackStarted -= SoundManager_SoundPlaybackStarted;
            GetVM().Sounds.SoundPlaybackUpdated -= SoundManager_SoundPlaybackUpdated;
            GetVM().Sounds.SoundPlaybackStopped -= SoundManager_SoundPlaybackStopped;

            GetVM().Sounds.SoundRecordingStarted -= SoundManager_SoundRecordingStarted;
            GetVM().Sounds.SoundRecordingVolumeChanged -= SoundManager_SoundRecordingVolumeChanged;
            GetVM().Sounds.SoundRecordingDurationChanged -= SoundManager_SoundRecordingDurationChanged;
            GetVM().Sounds.SoundRecordingStopped -= SoundManager_SoundRecordingStopped;

        }
        #endregion

        #region Internal members

        /// <summary>
        /// Backing stores for the notifying properties; each member is registered under its
        /// property's name in the constructor.
        /// </summary>
        private NotifyMember<Sound> m_Sound;

        private NotifyMember<bool> m_IsRecording;

        private NotifyMember<bool> m_IsPlaying;


        private NotifyMember<TimeSpan> m_Duration;


        private NotifyMember<TimeSpan> m_CurrentTime;


        private NotifyMember<float> m_Volume;

        #endregion
    }
}
