/*
 * A property that holds a Sound reference, from which SoundID and IsEmpty are derived.
 */
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.Media;

namespace Garvelix.UI.ViewModel.Props
{
    [System.Diagnostics.DebuggerDisplay("Label = {Label}, SoundID = {SoundID}")]
    public class SoundProperty : BaseProperty
    {
        public SoundProperty(
            IProperties owner,
            string propertyID,
            PropertyTypeID typeID,
            string label,
            PropertyGroup group,
            int sortOrder,
            bool hasValue,
            Sound sound)
            : base(owner, propertyID, typeID, label, group, sortOrder, hasValue, true)
        {
            m_Sound = new NotifyMember<Sound>(this, "Sound", null);
            // The initial assignment is wrapped in SuspendEngineSync and ResumeEngineSync, so the
            // constructor sets the starting value with engine syncing suspended.
            SuspendEngineSync();
            Sound = sound;
            ResumeEngineSync();
        }

        public string SoundID
        {
            // Sound is read once into a local, and null is returned when no sound is set.
            get { var s = Sound; return s == null ? null : s.ID; }
        }

        public Sound Sound
        {
            get { return m_Sound.Value; }
            set { m_Sound.Value = value; }
        }

        public bool IsEmpty
        {
            get { return Sound == null; }
        }

        // Privates  .......................................................

        private NotifyMember<Sound> m_Sound;
    }
}
