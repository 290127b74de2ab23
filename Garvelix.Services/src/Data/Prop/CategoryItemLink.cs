using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Prop
{
    /// <summary>
    /// Ties a prop item to a category; an item may sit in several categories.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class CategoryItemLink : BaseItem
    {
        /// <summary>
        /// Both IDs default to -1 so a missing attribute reads as unset.
        /// </summary>
        public CategoryItemLink()
        {
            CategoryID = -1;
            ItemID = -1;
        }

        [XmlAttribute]
        public Int32 CategoryID { get; set; }

        [XmlAttribute]
        public Int32 ItemID { get; set; }

        /// <summary>
        /// XOR of the two IDs; swapped pairs collide.
        /// </summary>
        public override int GetHashCode()
        {
            return CategoryID ^ ItemID;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            /// <summary>
            /// Sizeof is not set by ToNative; the caller must fill it.
            /// </summary>
            public Int32	Sizeof;
            public Int32	CategoryID;
            public Int32	ItemID;
        };

        public void ToNative(ref CategoryItemLink.Native native)
        {
            native.CategoryID	= this.CategoryID;
            native.ItemID		= this.ItemID;
        }
    }
}
