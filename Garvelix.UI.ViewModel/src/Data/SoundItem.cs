/*
 * Database item for a sound, shown with the audio icon, whose duration is fetched from the engine
 * by its location the first time it is read.
 */
using System;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Data
{
    public class SoundItem : BaseDatabaseItem
    {
        private TimeSpan? m_Duration;

        public SoundItem()
        {
            Icon = "/Resources/ActorTypes/Audio.png";
        }

        public String Location { get; set; }

        public TimeSpan Duration
        {
            get
            {
                // The engine is asked only once it is initialised; until then the getter returns
                // zero and tries again on the next read.
                if (!m_Duration.HasValue && ApiManager.IsInitialised)
                {
                    m_Duration = TimeSpan.FromMilliseconds(ApiManager.GetSoundDurationByLocation(Location));
                }

                if (m_Duration.HasValue)
                {
                    return m_Duration.Value;
                }

                return TimeSpan.Zero;
            }
        }
    }
}
