/*
 * Holds one XML-serialised link between a StateID, a MoodID and an AnimationItemID, all starting
 * at -1, and copies them into a sequential Native struct for unmanaged code.
 */
namespace Garvelix.Services.Data.Animation
{
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public class KeepAliveState : BaseItem
    {
        public KeepAliveState()
        {
            StateID = -1;
            MoodID = -1;
            AnimationItemID = -1;
        }

        [System.Xml.Serialization.XmlAttribute]
        public int StateID { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public int MoodID { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public int AnimationItemID { get; set; }

        public override int GetHashCode()
        {
            // AnimationItemID is left out, which only adds collisions: items equal under
            // BaseItem.Equals share StateID and MoodID, so their hashes still match.
            return StateID ^ MoodID;
        }

        /// <summary>
        /// Writes into the caller's struct in place, leaving Sizeof as the caller set it.
        /// </summary>
        public void ToNative(ref Native native)
        {
            native.StateID = StateID;
            native.MoodID = MoodID;
            native.AnimationItemID = AnimationItemID;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode, Pack = 4)]
        public struct Native
        {
            public int Sizeof;
            public int StateID;
            public int MoodID;
            public int AnimationItemID;
        }
    }
}
