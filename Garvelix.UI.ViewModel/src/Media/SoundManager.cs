/*
 * Bridges the API's sound callbacks to view-model Sound objects and to events. Loading and caching
 * ask the API to cache a sound, then find or create the matching Sound when the API reports its
 * ID, duration and volume. Static API events for playback, wave data, recording and foley slots
 * are routed by sound ID to the Sound found in Sound.AllSounds. They then update its state and
 * re-raise the change as this class's own events. Recording state is tracked in IsRecording.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Garvelix.Services.Api;
using Garvelix.UI.Library;

namespace Garvelix.UI.ViewModel.Media
{
    public class SoundManager : Garvelix.UI.Library.BaseNotify
    {
        // Constructors  ...................................................

        public SoundManager()
        {
            FoleySounds = new ObservableCollection<Sound>();
            // IsRecording is backed by a NotifyMember, so change notification for "IsRecording"
            // comes from setting its Value.
            m_IsRecording = new Garvelix.UI.Library.NotifyMember<bool>(
                this, "IsRecording", false);

            // The handlers are attached to static ApiManager events, so every instance created
            // receives every callback.
            ApiManager.SetSoundWaveData += Api_SetSoundWaveData;
            ApiManager.OnSoundStarted += Api_OnSoundStarted;
            ApiManager.OnSoundStopped += Api_OnSoundStopped;
            ApiManager.OnPlayingSoundChanged += Api_OnPlayingSoundChanged;
            ApiManager.OnFoleySoundChanged += Api_OnFoleySoundChanged;
            ApiManager.OnSoundRecordingStarted += Api_OnSoundRecordingStarted;
            ApiManager.OnSoundRecordingProgress += Api_OnSoundRecordingProgress;
            ApiManager.OnSoundRecordingStopped += Api_OnSoundRecordingStopped;
        }

        // Public  .........................................................

        public void LoadFromFile(
            string filename, Action<Sound> callback = null)
        {
            var label = System.IO.Path.GetFileName(filename);
            // The result arrives by callback, with duration in milliseconds (for example, 2500
            // becomes 2.5 seconds). A sound whose ID is already known is updated in place rather
            // than duplicated.
            ApiManager.CacheSoundByFileName(filename, label,
                (string id, int duration, double volume) =>
                {
                    var sound = GetSound(id);
                    if (sound == null)
                    {
                        sound = new Sound(
                            id, label, filename,
                            TimeSpan.FromMilliseconds(duration),
                            volume);
                    }
                    else
                    {
                        sound.Duration = TimeSpan.FromMilliseconds(duration);
                        sound.Volume = volume;
                    }
                    if (callback != null)
                        callback(sound);
                }
            );
        }

        public void LoadFromPackage(
            string location, string label, Action<Sound> callback = null)
        {
            // This follows the same flow as LoadFromFile, but it is keyed by a package location
            // and a caller-supplied label instead of a file path.
            ApiManager.CacheSoundByLocation(location, label, true,
                (string id, int duration, double volume) =>
                {
                    var sound = GetSound(id);
                    if (sound == null)
                    {
                        sound = new Sound(
                            id, label, location,
                            TimeSpan.FromMilliseconds(duration),
                            volume);
                    }
                    else
                    {
                        sound.Duration = TimeSpan.FromMilliseconds(duration);
                        sound.Volume = volume;
                    }
                    if (callback != null)
                        callback(sound);
                }
            );
        }

        public ObservableCollection<Sound> FoleySounds { get; private set; }

        public bool IsRecording
        {
            get { return m_IsRecording.Value; }
            private set { m_IsRecording.Value = value; }
        }

        /// <summary>
        /// Each event starts with an empty delegate, so the handlers below raise it without a null
        /// check.
        /// </summary>
        public event EventHandler<EventArgs<Sound>> SoundPlaybackStarted =
            delegate { };

        public event EventHandler<EventArgs<Sound>> SoundPlaybackUpdated =
            delegate { };

        public event EventHandler<EventArgs<Sound>> SoundPlaybackStopped =
            delegate { };

        public event EventHandler SoundRecordingStarted =
            delegate { };

        public event EventHandler<EventArgs<float>> SoundRecordingVolumeChanged =
            delegate { };

        public event EventHandler<EventArgs<TimeSpan>> SoundRecordingDurationChanged =
            delegate { };

        public event EventHandler SoundRecordingStopped =
            delegate { };

        public Sound GetSound(string soundID)
        {
            // Linear search by ID that skips null entries and returns null when nothing matches.
            return Sound.AllSounds.FirstOrDefault(s =>
            {
                return ((s != null) && (s.ID == soundID));
            });
        }

        public void CacheSound(string soundID, Action<Sound> callback)
        {
            // A known sound reaches the callback at once with no API call. Otherwise, the callback
            // fires once the API reports the cached sound, which is built with an empty label and
            // the ID as its location.
            var sound = GetSound(soundID);
            if (sound != null)
            {
                if (callback != null) callback(sound);
                return;
            }

            ApiManager.CacheSoundByLocation(soundID, "", false,
               (string id, int duration, double volume) =>
               {
                   sound = new Sound(
                       id, "", soundID,
                       TimeSpan.FromMilliseconds(duration),
                       volume);

                   if (callback != null)
                       callback(sound);
               }
           );
        }

        // Private  ........................................................

        private void Api_SetSoundWaveData(string soundID, int numChannels, int sampleRate, IntPtr pData, int dataSize)
        {
            // Wave data for an ID with no matching Sound is ignored.
            var sound = GetSound(soundID);
            if (sound != null)
            {
                sound.SetWaveData(numChannels, sampleRate, pData, dataSize);
            }
        }

        private void Api_OnSoundStarted(string soundID)
        {
            var sound = GetSound(soundID);
            if (sound != null)
            {
                sound.IsPlaying = true;
                // The position is reset to zero both when playback starts and when it stops.
                sound.CurrentTime = TimeSpan.Zero;

                SoundPlaybackStarted(this, new EventArgs<Sound>(sound));
            }
        }

        private void Api_OnSoundStopped(string soundID)
        {
            var sound = GetSound(soundID);
            if (sound != null)
            {
                sound.IsPlaying = false;
                sound.CurrentTime = TimeSpan.Zero;

                SoundPlaybackStopped(this, new EventArgs<Sound>(sound));
            }
        }

        private void Api_OnPlayingSoundChanged(string soundID, int time, float volume)
        {
            var sound = GetSound(soundID);
            if (sound != null)
            {
                // The API reports time in milliseconds, so 1500 becomes 1.5 seconds.
                sound.CurrentTime =
                    TimeSpan.FromMilliseconds(time);
                sound.Volume = volume;

                SoundPlaybackUpdated(this, new EventArgs<Sound>(sound));
            }
        }

        private void Api_OnSoundRecordingStarted()
        {
            IsRecording = true;
            SoundRecordingStarted(this, EventArgs.Empty);
        }

        private void Api_OnSoundRecordingProgress(
            bool isRecording, float volume, int duration)
        {
            // The isRecording flag is not read. Each progress report raises the volume event
            // first, then the duration event.
            SoundRecordingVolumeChanged(this, new EventArgs<float>(volume));

            SoundRecordingDurationChanged(this,
                new EventArgs<TimeSpan>(TimeSpan.FromMilliseconds(duration)));
        }

        private void Api_OnSoundRecordingStopped()
        {
            IsRecording = false;
            SoundRecordingStopped(this, EventArgs.Empty);
        }

        private void Api_OnFoleySoundChanged(
            int index, string soundID, string label, float volume, int duration)
        {
            // A sound not yet known is created with its ID as its location. An existing one gets a
            // new label and duration but keeps its volume.
            var sound = GetSound(soundID);
            if (sound == null)
            {
                sound = new Sound(
                    soundID, label, soundID,
                    TimeSpan.FromMilliseconds(duration),
                    volume);
            }
            else
            {
                sound.Label = label;
                sound.Duration = TimeSpan.FromMilliseconds(duration);
            }

            // The list is padded with nulls until the index exists. With 2 items and index 4,
            // three nulls are added, then slot 4 is set, leaving slots 2 and 3 null. A negative
            // index throws on assignment.
            while (FoleySounds.Count <= index)
                FoleySounds.Add(null);

            FoleySounds[index] = sound;
        }

        // Privates  .......................................................

        private Garvelix.UI.Library.NotifyMember<bool> m_IsRecording;
    }
}
