using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Character
{
    /// <summary>
    /// Links an item to a group with a Type, all -1 by default, and copies the three into the
    /// Native struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class ItemGroup : BaseItem
    {
        public ItemGroup()
        {
            ItemID = -1;
            GroupID = -1;
            Type = -1;
        }

        [XmlAttribute]
        public Int32 ItemID { get; set; }

        [XmlAttribute]
        public Int32 GroupID { get; set; }

        [XmlAttribute]
        public Int32 Type { get; set; }

        public override int GetHashCode()
        {
            // XOR of both IDs: ItemID 3 and GroupID 5 give 6, swapping them gives the same hash,
            // and the default -1 and -1 give 0.
            return ItemID ^ GroupID;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            /// <summary>
            /// ToNative leaves Sizeof alone, so the caller must fill it.
            /// </summary>
            public Int32	Sizeof;
            public Int32	ItemID;
            public Int32	GroupID;
            public Int32	Type;
        };

        public void ToNative(ref ItemGroup.Native native)
        {
            native.ItemID	= this.ItemID;
            native.GroupID	= this.GroupID;
            native.Type		= this.Type;
        }

    }
}
