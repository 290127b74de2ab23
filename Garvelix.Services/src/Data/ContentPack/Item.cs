/*
 * Links an ID to an owner and a pack in XML, and copies those three numbers into a Native struct
 * for unmanaged code. OwnerID and PackID default to -1, and the ShouldSerialize methods drop
 * either attribute while it holds -1.
 */
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.ContentPack
{
    public class Item : BaseItem
    {
        public Item()
        {
            ID = -1;
            OwnerID = -1;
            PackID = -1;
        }

        // ---------------------------------------------------------------------
        //
        //  Public Properties
        // 
        // ---------------------------------------------------------------------

        [XmlAttribute]
        public int ID { get; set; }

        [XmlAttribute]
        public int OwnerID { get; set; }

        [XmlAttribute]
        public int PackID { get; set; }

        // ---------------------------------------------------------------------
        //
        //  Public Methods
        // 
        // ---------------------------------------------------------------------

        public bool ShouldSerializeOwnerID()
        {
            // An OwnerID of -1 is left out of the XML, and on reading the constructor puts -1
            // back, so a missing attribute and -1 come out the same.
            return this.OwnerID != -1;
        }

        public bool ShouldSerializePackID()
        {
            return this.PackID != -1;
        }
        
        public override int GetHashCode()
        {
            // Hashing by ID alone means items with equal IDs share a hash whatever their owner or
            // pack.
            return this.ID;
        }

        //---------------------------------------------------------------------

        public void ToNative(ref Native native)
        {
            native.ID = this.ID;
            native.OwnerID = this.OwnerID;
            native.PackID = this.PackID;
        }


        // ---------------------------------------------------------------------
        //
        //  Native Structure
        // 
        // ---------------------------------------------------------------------

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            /// <summary>
            /// Sizeof comes first and ToNative never sets it, so it holds what the caller stored.
            /// </summary>
            public int Sizeof;

            public int ID;

            public int OwnerID;

            public int PackID;
        }
    }
}
